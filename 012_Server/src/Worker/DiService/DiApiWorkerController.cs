/*
 * Forwards business-partner, contact, activity, UDF, absence and generic DI API requests to a
 * separate worker client process through a WCF service client, sending each request as JSON. One
 * shared instance is reached through Instance. Every public call goes through Execute, which first
 * pings the service and, when the endpoint cannot be reached, starts the worker executable and
 * waits for it to report readiness. If a call fails with one of a few known error texts, Execute
 * kills the worker process, pings again so a new one can be started, and repeats the call once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Common.Interfaces.Model;
using Common.Logging;
using Common.Model;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Shared.Model.Faults;
using ServerComponent.Worker.Elderix.DiService;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Holds a single service client for its whole lifetime; all callers share it through Instance.
    /// </summary>
    internal class DiApiWorkerController
    {
        private readonly DiServiceClient _serviceClient;
        /// <summary>
        /// Created lazily by Instance on first access.
        /// </summary>
        private static DiApiWorkerController _singleton;
        /// <summary>
        /// Static lock that makes process starts run one at a time, so two threads that both find
        /// the service offline do not each launch a worker.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// Process name used when checking for, killing or starting the worker; the executable that
        /// gets started is this name plus .exe in the application base directory.
        /// </summary>
        private const string DiApiWorkerClientName = "B1Connector.DiApiWorkerClient";
        private JsonSerializerSettings _jsonSerializerSettings;

        private DiApiWorkerController()
        {
            _serviceClient = new DiServiceClient();
            // TypeNameHandling.Auto writes a $type entry when a value's runtime type differs from
            // its declared type, so requests passed as interfaces carry their concrete type name.
            // PreserveReferencesHandling.All writes $id/$ref, so an object referenced twice is
            // serialized once.
            _jsonSerializerSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                PreserveReferencesHandling = PreserveReferencesHandling.All
            };
        }

        /// <summary>
        /// The request is serialized inside the delegate, so a retry after a restart serializes it
        /// again from the same object.
        /// </summary>
        public void CreateLink(SapConnectionInformation connectionInformation, IBpLinkRequest request)
        {
            Execute(() =>
            {
                _serviceClient.CreateLink(connectionInformation, JsonConvert.SerializeObject(request, _jsonSerializerSettings));
            });
        }

        public void UpdateContactPerson(SapConnectionInformation connectionInformation, IContactPersonTransportObject request)
        {
            Execute(() =>
            {
                _serviceClient.UpdateContactPerson(connectionInformation, JsonConvert.SerializeObject(request, _jsonSerializerSettings));
            });
        }

        public void NewContactPerson(SapConnectionInformation connectionInformation, IContactPersonTransportObject request)
        {
            Execute(() =>
            {
                _serviceClient.NewContactPerson(connectionInformation, JsonConvert.SerializeObject(request, _jsonSerializerSettings));
            });
        }

        public void UpdateBusinessPartner(SapConnectionInformation connectionInformation, IBusinessPartnerTransportObject request)
        {
            Execute(() =>
            {
                _serviceClient.UpdateBusinessPartner(connectionInformation, JsonConvert.SerializeObject(request, _jsonSerializerSettings));
            });
        }

        /// <summary>
        /// Returns the string the service sends back; after a retry, the second call's result is
        /// returned.
        /// </summary>
        public string AddBusinessPartner(SapConnectionInformation connectionInformation, IBusinessPartnerTransportObject request)
        {
            return Execute(() =>
            {
                return _serviceClient.AddBusinessPartner(connectionInformation, JsonConvert.SerializeObject(request, _jsonSerializerSettings));
            });
        }

        public void UpdateUdf(SapConnectionInformation connectionInformation, IUdfUpdateRequest request)
        {
            Execute(() =>
            {
                _serviceClient.UpdateUdf(connectionInformation, JsonConvert.SerializeObject(request, _jsonSerializerSettings));
            });
        }

        public string AddNewActivity(SapConnectionInformation connectionInformation, IActivityTransportObject request)
        {
            return Execute(() =>
            {
                return _serviceClient.CreateActivity(connectionInformation, JsonConvert.SerializeObject(request, _jsonSerializerSettings));
            });
        }

        public void UpdateActivity(SapConnectionInformation connectionInformation, IActivityTransportObject request)
        {
            Execute(() =>
            {
                _serviceClient.UpdateActivity(connectionInformation, JsonConvert.SerializeObject(request, _jsonSerializerSettings));
            });
        }

        /// <summary>
        /// Passes request.TransferType as its own argument next to the JSON.
        /// </summary>
        public DiApiCallResult CallDiApi<T>(SapConnectionInformation connectionInformation, T request) where T : ISingleDatabaseRequest, IRequest
        {
            return Execute(() =>
            {
                return _serviceClient.CallDiApi(connectionInformation, request.TransferType, JsonConvert.SerializeObject(request, _jsonSerializerSettings));
            });
        }

        /// <summary>
        /// Sends a default SapConnectionInformation for requests that need no company connection;
        /// otherwise it matches CallDiApi.
        /// </summary>
        public DiApiCallResult CallDiApiWithoutDatabaseAccess<T>(T request) where T : IRequest
        {
            return Execute(() =>
            {
                return _serviceClient.CallDiApi(new SapConnectionInformation(), request.TransferType, JsonConvert.SerializeObject(request, _jsonSerializerSettings));
            });
        }

        /// <summary>
        /// Serializes the document type list itself rather than a request object, and returns the
        /// service's string reply.
        /// </summary>
        public string NumberingSeriesForBpTypeAsValidValues(SapConnectionInformation connectionInformation, List<DocumentType> documentTypes)
        {
            return Execute(() =>
            {
                return _serviceClient.NumberingSeriesForBpTypeAsValidValues(connectionInformation, JsonConvert.SerializeObject(documentTypes, _jsonSerializerSettings));
            });
        }

        public void AddNewAbsenceRegistration(SapConnectionInformation connectionInformation, IAbsenceInformation absenceInformation)
        {
            Execute(() =>
            {
                _serviceClient.AddNewAbsenceRegistration(connectionInformation, JsonConvert.SerializeObject(absenceInformation, _jsonSerializerSettings));
            });
        }

        public void UpdateAbsenceRegistration(SapConnectionInformation connectionInformation, IAbsenceInformation absenceInformation)
        {
            Execute(() =>
            {
                _serviceClient.UpdateAbsenceRegistration(connectionInformation, JsonConvert.SerializeObject(absenceInformation, _jsonSerializerSettings));
            });
        }

        /// <summary>
        /// Has no result, so success means only that the call completed without an exception.
        /// </summary>
        public void TestConnection(SapConnectionInformation connectionInformation)
        {
            Execute(() =>
            {
                _serviceClient.TestConnection(connectionInformation);
            });
        }

        public void RecreateMetadata()
        {
            Execute(() =>
            {
                _serviceClient.RecreateMetadata();
            });
        }

        /// <summary>
        /// Used for calls that return a result. The ping sits inside the try, so a ping failure
        /// whose text matches a marker also leads to a restart and retry. The retry runs outside
        /// any handler: if it fails, that exception goes straight to the caller and no third
        /// attempt is made. Exceptions that do not match are rethrown through the captured dispatch
        /// info, which keeps their original stack trace.
        /// </summary>
        private T Execute<T>(Func<T> func)
        {
            try
            {
                PingClient();
                return func();
            }
            catch (Exception e)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(e);

                if (CheckIfShouldClientProcess(e))
                {
                    KillClientProcessAndStartItAgain();
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Sending client request again as the first call failed due to DI exception!");
                    return func();
                }

                exceptionDispatchInfo.Throw();
                throw;
            }
        }

        /// <summary>
        /// Used for calls with no result. Unlike the generic overload, the ping runs before the
        /// try, so ping failures reach the caller directly. A FaultException carrying
        /// DiConnectionFault is handled first: after the restart check, a non-null Detail is turned
        /// into a ServerException holding the error text, error code and database.
        /// </summary>
        private void Execute(Action action)
        {
            PingClient();

            try
            {
                action();
            }
            catch (FaultException<DiConnectionFault> e)
            {
                if (CheckIfShouldClientProcess(e))
                {
                    KillClientProcessAndStartItAgain();
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Sending client request again as the first call failed due to DI exception!");
                    action();
                    return;
                }

                if (e.Detail != null)
                {
                    throw new ServerException(e.Detail.Error, e.Detail.ErrorCode, e.Detail.Database);
                }
            }
            catch (Exception e)
            {
                // Any other exception is rethrown unchanged, with its stack trace, unless its text
                // matches a restart marker.
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(e);

                if (CheckIfShouldClientProcess(e))
                {
                    KillClientProcessAndStartItAgain();
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Sending client request again as the first call failed due to DI exception!");
                    action();
                    return;
                }

                exceptionDispatchInfo.Throw();
            }
        }

        /// <summary>
        /// Kills only the first process found with the worker name; a failure to kill is logged and
        /// does not stop the method. The ping that follows starts a new worker if the service no
        /// longer answers.
        /// </summary>
        private void KillClientProcessAndStartItAgain()
        {
            try
            {
                var processes = MonoProcesses.GetProcessesByName(DiApiWorkerClientName);

                if (processes.Length > 0)
                {
                    processes[0].Kill();
                }
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Could not kill the DI Server client process: {e}");
            }

            PingClient();
        }

        /// <summary>
        /// Public so callers can make sure the worker is up before using it. Endpoint-not-found and
        /// other communication failures trigger a start attempt and are not rethrown. Any other
        /// failure is written to the console and the log, then rethrown with its original stack
        /// trace.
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
            catch (CommunicationException)
            {
                StartDiServiceAndWaitForItToBeReadyIfNotOnline();
            }
            catch (Exception e)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(e);
                Console.WriteLine($"Failed to ping DI Service with unknown error: {e}");
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Failed to ping DI Service with unknown error: " + e);
                exceptionDispatchInfo.Throw();
            }
        }

        /// <summary>
        /// Holds Lock for the whole check, start and wait, so a second thread blocks here until the
        /// first finishes and then only logs if the process is listed by then.
        /// </summary>
        private void StartDiServiceAndWaitForItToBeReadyIfNotOnline()
        {
            lock (Lock)
            {
                // Readiness is not checked when a process with the name already exists: the method
                // only logs, even if that process is still starting.
                var processes = MonoProcesses.GetProcessesByName(DiApiWorkerClientName);

                if (processes.Length == 0)
                {
                    Console.WriteLine($"DI Service not online. Going to start it.");
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"DI Service not online. Going to start it.");

                    var destination = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"{DiApiWorkerClientName}.exe");

                    var info = new ProcessStartInfo(destination)
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden,
                    };

                    // Process.Start runs on a pool thread, so a failed start is only logged and
                    // the wait loop below still runs.
                    Task.Run(() =>
                    {
                        try
                        {
                            Console.WriteLine($"Starting: {destination}");
                            ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Starting: {DiApiWorkerClientName}.exe");
                            Process.Start(info);
                            Console.WriteLine($"Started: {DiApiWorkerClientName}.exe");
                            ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Started: {DiApiWorkerClientName}.exe");
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine($"Could not start DI-Service: " + e);
                            ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Could not start DI-Service: " + e);
                        }
                    });


                    // Polls readiness up to 100 times with 1.5 s pauses, which is about 150 s plus
                    // call time at most. A false answer is retried silently, an exception is
                    // logged with the attempt number, and a true answer returns at once. Running
                    // out of attempts is only logged; the method returns normally and the caller's
                    // call goes ahead.
                    int attempt = 0;
                    while (attempt < 100)
                    {
                        try
                        {
                            var isReady =  _serviceClient.IsReadyForDiCalls();
                            if (isReady)
                            {
                                return;
                            }
                        }
                        catch
                        {
                            Console.WriteLine($"Waiting for DI Service to finish startup. Attempt: {attempt}");
                            ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Waiting for DI Service to finish startup. Attempt: {attempt}");
                        }

                        attempt++;
                        Thread.Sleep(1500);
                    }

                    Console.WriteLine($"Could not reach DI-Service");
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Could not reach DI-Service");
                }
                else
                {
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Not going to start DI Service as it is already running");
                    Console.WriteLine($"Not going to start DI Service as it is already running");
                }
            }
        }

        /// <summary>
        /// Creates the shared instance on first use through the null-coalescing assignment and
        /// returns that same object afterwards.
        /// </summary>
        public static DiApiWorkerController Instance
        {
            get { return _singleton ?? (_singleton = new DiApiWorkerController()); }
        }

        /// <summary>
        /// Matches against the whole ToString text, which includes inner exceptions and the stack
        /// trace, so a marker inside an inner exception also counts. A match is logged and makes
        /// Execute restart the worker and retry once.
        /// </summary>
        private bool CheckIfShouldClientProcess(Exception exception)
        {
            if (exception.ToString().Contains(@"Old format or invalid type library.") || exception.ToString().Contains("Failed to connect or logon to SLD, please check connection parameters and configure file") || exception.ToString().Contains(@"0xFFFFFB9E"))
            {
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Got terminate exception from the SDK. Going to restart the DI API Client. Exception:" + exception);
                return true;
            }

            return false;
        }
    }
}
