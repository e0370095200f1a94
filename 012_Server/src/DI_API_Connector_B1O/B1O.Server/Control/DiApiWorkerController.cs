/*
 * Forwards absence, contact person, business partner, activity, service call, sales opportunity,
 * UDF and link requests to a separate DI API worker process through one service client,
 * serializing each request object to JSON first. Each request method goes through one of two
 * Execute wrappers. These ping the worker first. If a call fails with one of three recognised SDK
 * error texts, they kill the worker process, bring it back and repeat the call once. PingClient
 * starts the worker executable when its endpoint cannot be found, then polls until the worker
 * reports it is ready or the attempts run out.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using B1Connector.Interface.Model;
using B1Outlook.Server.Elderix.DiService;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Shared;
using Elderix.Logging;
using Newtonsoft.Json;

namespace B1Outlook.Server.Control
{
    internal class DiApiWorkerController
    {
        #region -------------------- Static and Readonlys

        /// <summary>
        /// Created once in the private constructor and shared by every forwarded call, the ping and
        /// the readiness polling.
        /// </summary>
        private readonly DiServiceClient _serviceClient;

        #endregion

        #region -------------------- Fields

        private static DiApiWorkerController _singleton;
        /// <summary>
        /// Process name without the .exe extension, as Process.GetProcessesByName expects; it is
        /// used both to detect a running worker and to pick the one to kill.
        /// </summary>
        private const string DiApiWorkerClientName = "B1Connector.DiApiWorkerClient";

        private DiApiWorkerController()
        {
            _serviceClient = new DiServiceClient();
        }

        public void CreateLink(SapConnectionInformation connectionInformation, BpLinkRequest request)
        {
            Execute(() =>
                        {
                            // The request crosses to the worker as a Json.NET string, so the
                            // worker side has to deserialize it into a matching shape; the methods
                            // below that take a request follow the same pattern.
                            _serviceClient.CreateLink(connectionInformation, JsonConvert.SerializeObject(request));
                        });
        }

        public void UpdateContactPerson(SapConnectionInformation connectionInformation, ContactPersonTransportObject request)
        {
            Execute(() =>
                        {
                            _serviceClient.UpdateContactPerson(connectionInformation, JsonConvert.SerializeObject(request));
                        });
        }

        public void NewContactPerson(SapConnectionInformation connectionInformation, ContactPersonTransportObject request)
        {
            Execute(() =>
                        {
                            _serviceClient.NewContactPerson(connectionInformation, JsonConvert.SerializeObject(request));
                        });
        }

        public void UpdateBusinessPartner(SapConnectionInformation connectionInformation, BusinessPartnerTransportObject request)
        {
            Execute(() =>
                        {
                            _serviceClient.UpdateBusinessPartner(connectionInformation, JsonConvert.SerializeObject(request));
                        });
        }

        /// <summary>
        /// Whatever string the worker returns is passed back through Execute&lt;T&gt; unchanged,
        /// including the result of a retried call.
        /// </summary>
        public string AddBusinessPartner(SapConnectionInformation connectionInformation, BusinessPartnerTransportObject request)
        {
            return Execute(() => _serviceClient.AddBusinessPartner(connectionInformation, JsonConvert.SerializeObject(request)));
        }

        public void UpdateUdf(SapConnectionInformation connectionInformation, UdfUpdateRequest request)
        {
            Execute(() =>
                        {
                            _serviceClient.UpdateUdf(connectionInformation, JsonConvert.SerializeObject(request));
                        });
        }

        public string AddNewServiceCall(SapConnectionInformation connectionInformation, NewServiceCallRequest request)
        {
            return Execute(() => _serviceClient.CreateNewServiceCall(connectionInformation, JsonConvert.SerializeObject(request)));
        }

        public string AddNewActivity(SapConnectionInformation connectionInformation, ActivityTransportObject request)
        {
            return Execute(() => _serviceClient.CreateActivity(connectionInformation, JsonConvert.SerializeObject(request)));
        }

        public void UpdateActivity(SapConnectionInformation connectionInformation, ActivityTransportObject request)
        {
            Execute(() =>
                        {
                            _serviceClient.UpdateActivity(connectionInformation, JsonConvert.SerializeObject(request));
                        });
        }

        public void UpdateServiceCall(SapConnectionInformation connectionInformation, ServiceCallTransportObject request)
        {
            Execute(() =>
                        {
                            _serviceClient.UpdateServiceCall(connectionInformation, JsonConvert.SerializeObject(request));
                        });
        }

        public string AddNewSalesOpportunity(SapConnectionInformation connectionInformation, HandleSalesOpportunityRequest request)
        {
            return Execute(() => _serviceClient.CreateNewSalesOpportunity(connectionInformation, JsonConvert.SerializeObject(request)));
        }

        public string NumberingSeriesForBpTypeAsValidValues(SapConnectionInformation connectionInformation)
        {
            // This call has no request object, so an empty string is sent as the payload.
            return Execute(() => _serviceClient.NumberingSeriesForBpTypeAsValidValues(connectionInformation, string.Empty));
        }

        public string UpdateSalesOpportunity(SapConnectionInformation connectionInformation, HandleSalesOpportunityRequest request)
        {
            return Execute(() => _serviceClient.UpdateSalesOpportunity(connectionInformation, JsonConvert.SerializeObject(request)));
        }

        public void AddNewAbsenceRegistration(SapConnectionInformation connectionInformation, AbsenceInformation absenceInformation)
        {
            Execute(() =>
                        {
                            _serviceClient.AddNewAbsenceRegistration(connectionInformation, JsonConvert.SerializeObject(absenceInformation));
                        });
        }

        public void UpdateAbsenceRegistration(SapConnectionInformation connectionInformation, AbsenceInformation absenceInformation)
        {
            Execute(() =>
                        {
                            _serviceClient.UpdateAbsenceRegistration(connectionInformation, JsonConvert.SerializeObject(absenceInformation));
                        });
        }

        public void TestConnection(SapConnectionInformation connectionInformation)
        {
            Execute(() =>
                        {
                            _serviceClient.TestConnection(connectionInformation);
                        });
        }

        #endregion

        #region -------------------- Methods

        /// <summary>
        /// PingClient sits inside the try here, so an exception from pinging or starting the worker
        /// is also checked against the restart texts. On a match, func runs a second time outside
        /// any handler, so a second failure propagates to the caller. Any other exception is
        /// rethrown with throw, keeping its stack trace.
        /// </summary>
        private T Execute<T>(Func<T> func)
        {
            try
            {
                PingClient();
                return func();
            }
            catch (Exception exception)
            {
                if (CheckIfShouldClientProcess(exception))
                {
                    KillClientProcessAndStartItAgain();
                    Log.WriteDefaultLogEntry("Sending client request again as the first call failed due to DI exception!");
                    return func();
                }
                throw;
            }
        }

        /// <summary>
        /// Unlike the generic overload, PingClient runs before the try, so an exception raised
        /// while pinging propagates without the restart check. Only a failure from the action
        /// itself can trigger the single retry.
        /// </summary>
        private void Execute(Action action)
        {
            PingClient();
            try
            {
                action();
            }
            catch (Exception exception)
            {
                if (CheckIfShouldClientProcess(exception))
                {
                    KillClientProcessAndStartItAgain();
                    Log.WriteDefaultLogEntry("Sending client request again as the first call failed due to DI exception!");
                    action();
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Kills only the first process found under the worker name, or none if there is none. A
        /// kill failure is logged, not thrown. PingClient then runs in either case, so a worker
        /// that no longer answers is started again before the caller retries.
        /// </summary>
        private void KillClientProcessAndStartItAgain()
        {
            try
            {
                var procs = Process.GetProcessesByName(DiApiWorkerClientName);
                if(procs.Length > 0)
                    procs[0].Kill();
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Could not kill the DI Server client process: " + exception);
            }
            PingClient();
        }

        /// <summary>
        /// Only EndpointNotFoundException leads to a start attempt; any other exception from Ping
        /// propagates to the caller.
        /// </summary>
        public void PingClient()
        {
            try
            {
                _serviceClient.Ping();
            }
            catch (EndpointNotFoundException)
            {
                StartDiServiceAndWaitForItToBeReadyIfNotOnline();
            }
        }

        void StartDiServiceAndWaitForItToBeReadyIfNotOnline()
        {
            // The static Lock serializes start attempts across threads. Because the process check
            // happens inside it, a thread that waited on the lock sees a worker another thread
            // already started and does not launch a second one.
            lock (Lock)
            {
                if (Process.GetProcessesByName(DiApiWorkerClientName).Length == 0)
                {
                    Console.WriteLine("DI Service not online. Going to start it.");
                    Log.WriteDefaultLogEntry("DI Service not online. Going to start it.");
                    var processInfo = new ProcessStartInfo("B1Connector.DiApiWorkerClient.exe")
                                          {
                                              CreateNoWindow = true,
                                              UseShellExecute = false,
                                              WindowStyle = ProcessWindowStyle.Hidden,
                                          };
                    // Process.Start runs on a pool thread, so a start failure is only logged and
                    // the polling below still runs.
                    Task.Run(() =>
                                 {
                                     try
                                     {
                                         Process.Start(processInfo);
                                     }
                                     catch (Exception exception)
                                     {
                                         Console.WriteLine("Could not start DI-Service: " + exception);
                                         Log.WriteDefaultLogEntry("Could not start DI-Service: " + exception);
                                     }
                                 });

                    // Polls readiness up to 100 times with 1500 ms pauses, about 150 seconds at
                    // most. Exceptions are swallowed because the worker may not be listening yet.
                    // If it never reports ready, the loop just ends and the caller proceeds with
                    // its call.
                    for (var i = 0; i < 100; i++)
                    {
                        try
                        {
                            if (_serviceClient.IsReadyForDiCalls())
                                break;
                        }
                        catch
                        {
                        }
                        Thread.Sleep(1500);
                    }
                }
                else
                {
                    // Reached when the endpoint was unreachable but a worker process exists; then
                    // nothing is started and no waiting is done.
                    Log.WriteDefaultLogEntry("Not going to start DI Service as it is already running");
                    Console.WriteLine("Not going to start DI Service as it is already running");
                }
            }
        }

        #endregion

        #region -------------------- Properties

        private static readonly object Lock = new object();

        public static DiApiWorkerController Instance
        {
            get
            {
                // Creates the controller on the first read of Instance and returns that same
                // object afterwards.
                if (_singleton == null)
                {
                    _singleton = new DiApiWorkerController();
                }
                return _singleton;
            }
        }

        #endregion

        /// <summary>
        /// Searches the full exception text, which includes inner exceptions and the stack trace,
        /// for any of three fixed SDK messages, and logs the whole exception on a match. Anything
        /// else returns false and is rethrown by Execute.
        /// </summary>
        private bool CheckIfShouldClientProcess(Exception exception)
        {
            if (exception.ToString().Contains("Old format or invalid type library.")
                || exception.ToString().Contains("Failed to connect or logon to SLD, please check connection parameters and configure file")
                || exception.ToString().Contains("0xFFFFFB9E"))
            {
                Log.WriteDefaultLogEntry("Got terminate exception from the SDK. Going to restart the DI API Client. Exception:" + exception);
                return true;
            }
            return false;
        }
    }
}
