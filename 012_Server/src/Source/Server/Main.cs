/*
 * Runs the server side of the product. Start checks the stored subscriptions for one whose Product
 * equals ProductName, sets DI interop from the SAP server version, reports version and license
 * activity in background tasks, prunes vanished databases, pings the DI worker and then opens a
 * SignalR connection to the cloud. Once connected, it sends one subscribe message per matching
 * subscription and starts a local self-host listener. Incoming data goes to ServerDataController,
 * whose results return through HandleResult over the same connection. If the connection closes
 * without Stop, a background loop retries every five seconds and exits the process after 30
 * minutes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using B1Connector.Shared.Control;
using B1Connector.Shared.Interface;
using B1Connector.Shared.Model;
using B1Outlook.Server.Control;
using B1Outlook.Server.SelfHoster;
using B1Outlook.Shared.Control;
using Elderix.Logging;
using Elderix.Utilities;
using Connector.Web.Shared.Model;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;

namespace B1Outlook.Server
{
    public class Main : IServer
    {
        /// <summary>
        /// Static and created once in ConnectServerToCloud, then reused by every reconnect attempt,
        /// so its event handlers are attached only once.
        /// </summary>
        private static Connection _connection;
        /// <summary>
        /// Set by Stop and never cleared; ConnectionOnClosed reads it to tell a requested shutdown
        /// from a lost connection.
        /// </summary>
        private static bool _closing = false;

        private SelfHostController _selfHostController;
        private ServerDataController _serverDataController;

        /// <summary>
        /// Loop condition of ReconnectServerToCloud, set true on a failed start or a close and
        /// false on a successful start.
        /// </summary>
        private bool _connectionLost;

        /// <summary>
        /// Filters subscriptions in StartServer and SubscribeAsServer and is handed to
        /// ServerDataController.
        /// </summary>
        internal const string ProductName = "SERVER_OUTLOOK";

        private static string Name()
        {
            return "CRM for Outlook Server";
        }

        public void Start()
        {
            StartServer();
        }

        private void StartServer()
        {
            // If the subscription file is missing or no subscription matches ProductName, the
            // failure is logged and written to the console, and nothing else starts.
            if (SubscriptionController.DoesSubscriptionCollectionFileExist())
            {
                if (
                    SubscriptionController.GetSubscriptionCollection().Any(x => x.Value.Product == ProductName))
                {
                    var subscription =
                        SubscriptionController.GetSubscriptionCollection()
                            .FirstOrDefault(x => x.Value.Product == ProductName);
                    // A failure to read the SAP version or set the interop files is only logged,
                    // and startup continues with the steps below.
                    if (subscription.Value != null)
                    {
                        try
                        {
                            DiController.SetInteropFilesBasedOnDiVersion(
                                SapServerVersionController.GetSapServerVersion(subscription.Value.ApiKey));
                        }
                        catch (Exception exception)
                        {
                            Log.WriteDefaultLogEntry("Could not veriy DI connection: " + exception);
                        }
                    }

                    // The version and license updates run as unawaited background tasks, while the
                    // database check, ping and connect run in order on this thread;
                    // ConnectServerToCloud blocks until the first start attempt finishes.
                    UpdateCloudServerVersion();
                    UpdateCloudSubscriptionDetails();
                    VerifyDatabaseAvailability();
                    DiApiWorkerController.Instance.PingClient();
                    ConnectServerToCloud(true);
                }
                else
                {
                    Log.WriteDefaultLogEntry("Could not start: " + Name() + " as no subscription was found");
                    Console.WriteLine("Could not start: " + Name() + " as no subscription was found");
                }
            }
            else
            {
                Log.WriteDefaultLogEntry("Could not start: " + Name() + " as no subscription was found");
                Console.WriteLine("Could not start: " + Name() + " as no subscription was found");
            }
        }

        private void UpdateCloudSubscriptionDetails()
        {
            try
            {
                var machineName = Environment.MachineName;
                var ipAddresses =
                    Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(o => o.AddressFamily == AddressFamily.InterNetwork).ToList();

                var ip192 = ipAddresses.FirstOrDefault(x => x.ToString().StartsWith("192."));
                var ip172 = ipAddresses.FirstOrDefault(x => x.ToString().StartsWith("172."));
                var ip10 = ipAddresses.FirstOrDefault(x => x.ToString().StartsWith("10."));

                string ipAddressInfo = string.Empty;

                if (ip192 != null)
                {
                    ipAddressInfo += "[" + ip192 + "]";
                }

                if (ip172 != null)
                {
                    ipAddressInfo += "[" + ip172 + "]";
                }

                if (ip10 != null)
                {
                    ipAddressInfo += "[" + ip10 + "]";
                }

                // With no address matching those prefixes, every IPv4 address is listed in
                // brackets instead.
                if (string.IsNullOrWhiteSpace(ipAddressInfo))
                {
                    ipAddressInfo = string.Join("", ipAddresses.Select(x => "[" + x.ToString() + "]"));
                }

                // The task is not awaited, so the rethrow below never reaches the outer catch; it
                // ends the loop, and later subscriptions are not reported.
                Task.Run(() =>
                {
                    foreach (Subscription subscription in SubscriptionController.GetSubscriptionCollection().Values)
                    {
                        try
                        {
                            HttpLicenseActivityController.UpdateLicenseActivity(subscription.ApiKey,
                                VersionController.VersionAsString, ipAddressInfo.ShortenString(50), machineName);
                        }
                        catch (Exception exception)
                        {
                            Log.WriteDefaultLogEntry("Could not send License Activity: " + exception.Message);
                            throw;
                        }
                    }
                });
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Could not send License Activity: " + exception.Message);
            }
        }

        private void ConnectServerToCloud(bool writeToLogOnError)
        {
            try
            {
                // Handlers are attached only when the connection is created, so repeated calls
                // from the reconnect loop do not register them again.
                if (_connection == null)
                {
                    _connection = new Connection("https://connector.example/Server");

                    _connection.Received += OnReceived;
                    _connection.Reconnected += ConnectionOnReconnected;
                    _connection.Closed += ConnectionOnClosed;
                    _connection.Reconnecting += Reconnecting;
                    _connection.Error += ConnectionOnError;
                }

                // Wait blocks the caller until the start attempt and this continuation finish. An
                // exception thrown inside the continuation, for example from SubscribeAsServer,
                // surfaces from Wait and is logged by the catch below.
                _connection.Start().ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        _connectionLost = true;

                        // The reconnect loop passes true only on its first attempt, so repeated
                        // failures during one outage are not logged again.
                        if (writeToLogOnError)
                        {
                            Log.WriteDefaultLogEntry("Error connecting to cloud server: " + task.Exception + " : " + task.Exception.StackTrace);
                        }
                    }
                    else
                    {
                        _connectionLost = false;

                        Log.WriteDefaultLogEntry("Transport used: " + _connection.Transport.Name);
                        Console.WriteLine("Transport used: " + _connection.Transport.Name);
                        Console.WriteLine("Server started and connected to cloud server");

                        SubscribeAsServer();
                    }
                }).Wait();
            }
            catch (Exception e)
            {
                var message = "Error starting server: " + e;
                Console.WriteLine(e);
                Log.WriteDefaultLogEntry(message);
            }
        }

        private void ConnectionOnError(Exception ex)
        {
            Console.WriteLine("Connection error: " + ex);
            Log.WriteDefaultLogEntry("Connection error: " + ex);
        }

        /// <summary>
        /// The cloud side needs fresh subscribe messages after a reconnect; the self host is not
        /// restarted because it is started only once.
        /// </summary>
        private void ConnectionOnReconnected()
        {
            Log.WriteDefaultLogEntry("Reconnected. Subscribe as server again");
            SubscribeAsServer();
        }

        private void Reconnecting()
        {
            Log.WriteDefaultLogEntry("Reconnecting. Internet online status: " + InternetController.DoWeHaveAValidInternetConnection());
        }

        private void ConnectionOnClosed()
        {
            // Stop sets _closing before stopping the connection, so a close it causes does not
            // start the retry loop.
            if (!_closing)
            {
                _connectionLost = true;

                // The loop runs on the thread pool so that the Closed handler returns at once.
                Task.Run(() =>
                {
                    ReconnectServerToCloud();
                });

                Log.WriteDefaultLogEntry("Lost connection to server. This can be due to internet or server problems. Internet online status: " + InternetController.DoWeHaveAValidInternetConnection());
            }
        }

        private void ReconnectServerToCloud()
        {
            var connectionLostStart = DateTime.Now;
            var writeToLogOnError = true;

            // Retries every 5 seconds plus the time each blocking connect takes. A successful
            // start clears _connectionLost and ends the loop; 30 minutes after the loop began, the
            // next pass exits the process.
            while (_connectionLost)
            {
                if (connectionLostStart.AddMinutes(30) < DateTime.Now)
                {
                    KillServiceAndRestart();
                }

                // Without a working internet connection no attempt is made, but the 30-minute
                // limit still runs.
                if (InternetController.DoWeHaveAValidInternetConnection())
                {
                    ConnectServerToCloud(writeToLogOnError);
                    writeToLogOnError = false;
                }

                Thread.Sleep(5000);
            }
        }

        private void KillServiceAndRestart()
        {
            Log.WriteDefaultLogEntry("Lost connection to server for more than 30 min. This can be due to internet or server problems. The service will now restart");

            // Stop sets _closing, so the close raised while stopping does not start another
            // reconnect loop.
            Stop();

            // Exit code 10 ends the process; nothing in this class starts it again.
            Environment.Exit(10);
        }

        /// <summary>
        /// Requires a started _connection, because it sends over it. It replaces
        /// _serverDataController on every call, so OnReceived always uses the latest instance.
        /// </summary>
        private void SubscribeAsServer()
        {
            //Arrange
            _serverDataController = new ServerDataController(HandleResult, ProductName);

            int hosterPort = AdvancedSettingsController.GetSettings().HosterPort;

            string hostName = Dns.GetHostName();
            var ipAddresses = GetIpAddresses();

            Log.WriteDefaultLogEntry("Found local hostname: " + hostName);

            //Act
            foreach (KeyValuePair<string, Subscription> sub in SubscriptionController.GetSubscriptionCollection())
            {
                if (sub.Value.Product == ProductName)
                {
                    // The message is the SERVER_SUBSCRIBE prefix followed by JSON holding the
                    // subscription key, local addresses, host name and port, formatted with the
                    // invariant culture.
                    var subscribeAsServer = new RequestSubscribeAsServer(sub.Key, ipAddresses, hostName, hosterPort.ToString(CultureInfo.InvariantCulture));
                    _connection.Send("SERVER_SUBSCRIBE" + JsonConvert.SerializeObject(subscribeAsServer));
                }
            }

            try
            {
                // The listener starts only on the first subscribe. StartListining runs on a
                // background task, so the catch below covers only the constructor.
                if (_selfHostController == null)
                {
                    _selfHostController = new SelfHostController(hosterPort);
                    Task.Run(() =>
                    {
                        _selfHostController.StartListining();
                    });
                }
            }
            catch (Exception e)
            {
                Log.WriteDefaultLogEntry("Error starting self hoster: " + e);
            }
        }

        private static void UpdateCloudServerVersion()
        {
            // Fire-and-forget: an exception for one subscription stops the remaining updates and
            // is not observed here.
            Task.Run(() =>
            {
                foreach (Subscription subscription in SubscriptionController.GetSubscriptionCollection().Values)
                {
                    HttpVersionController.UpdateServerVersion(new ApiUpdateServerVersionViewModel(subscription.ApiKey,
                        VersionController.VersionAsString));
                }
            });
        }

        /// <summary>
        /// For each subscription it asks for the live database names and drops stored entries that
        /// are missing; for example, stored A and B with live A logs, emails and removes B.
        /// </summary>
        private static void VerifyDatabaseAvailability()
        {
            foreach (Subscription subscription in SubscriptionController.GetSubscriptionCollection().Values)
            {
                List<string> liveDatabases = DatabaseInfoRequestController.GetAvaliableDatabases(subscription.ApiKey);

                //Make sure that all databases still exist
                var databasesToRemove = new List<SapDatabaseModel>();
                foreach (SapDatabaseModel sapDatabase in subscription.SapDatabases)
                {
                    if (!liveDatabases.Contains(sapDatabase.Database))
                    {
                        databasesToRemove.Add(sapDatabase);

                        var message = "The database " + sapDatabase.Database + " does not exist. Please re-setup the subscription: " + subscription.Name;
                        Console.WriteLine(message);
                        Log.WriteDefaultLogEntry(message);
                        EmailController.SendExceptionEmail(message);
                    }
                }

                // Removal waits for this second loop so the collection is not changed while it is
                // being enumerated.
                foreach (SapDatabaseModel databaseToRemove in databasesToRemove)
                {
                    subscription.SapDatabases.Remove(databaseToRemove);
                }
            }
        }

        private List<string> GetIpAddresses()
        {
            var hostAddresses = Dns.GetHostAddresses(Environment.MachineName);
            var ipAddresses = new List<string>();
            foreach (IPAddress hostAddress in hostAddresses)
            {
                try
                {
                    if (!hostAddress.IsIPv6LinkLocal || hostAddress.IsIPv4MappedToIPv6)
                    {
                        ipAddresses.Add(hostAddress.MapToIPv4().ToString());
                    }
                }
                catch
                {
                    //Pretty much an error, but we just ignore it... Should not be mapped ignore as it is not what we look for...
                }
            }

            return ipAddresses;
        }

        private void HandleResult(HeaderPacket headerPacket)
        {
            // Callback given to ServerDataController, so each result packet goes back over the
            // shared cloud connection.
            _connection.Send(headerPacket);
        }

        private void OnReceived(string data)
        {
            // Relies on SubscribeAsServer having created _serverDataController before data
            // arrives.
            _serverDataController.HandleDataReceived(data);
        }

        public void Stop()
        {
            // Set first so that the Closed event raised by _connection.Stop is ignored by
            // ConnectionOnClosed.
            _closing = true;

            try
            {
                // If the listener was never created, the resulting exception is caught and logged,
                // and the connection is still stopped below.
                _selfHostController.Stop();
                _selfHostController = null;
            }
            catch (Exception e)
            {
                Log.WriteDefaultLogEntry("Error stopping self hoster: " + e);
            }

            if (_connection != null)
            {
                Log.WriteDefaultLogEntry("Stopping connection");
                _connection.Stop();
                _connection.Dispose();

                GC.Collect();
            }
        }
    }
}
