/*
 * Runs a service that checks for a matching local subscription and then keeps a SignalR connection
 * to a cloud server. Start builds the Autofac container and logger, then StartServer reports
 * version and licence activity in the background, prunes subscription databases that the database
 * server no longer lists, and blocks in ConnectServerToCloud until the connection is up. Each
 * successful connect or reconnect goes through SubscribeAsServer, which registers every matching
 * subscription and starts the local self-host once. The connection, closing flag and reconnect
 * flag are static, so a Closed event can start a background reconnect unless Stop or another
 * reconnect has already set those flags.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using Elderix.Utilities;
using Common.Interfaces;
using Common.Logging;
using Connector.Web.Shared.Model;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Infrastructure;
using Microsoft.AspNet.SignalR.Client.Transports;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Interface;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Control;
using ServerComponent.Worker.SelfHoster;
using Environment = System.Environment;
using Common.Control;

namespace ServerComponent.Worker
{
    /// <summary>
    /// IServer entry point. Start must run before anything else, because every other member uses
    /// _logController, which Start resolves.
    /// </summary>
    public class Main : IServer
    {
        /// <summary>
        /// Static, so every instance shares one connection. OnReceived and HandleResult both use
        /// it, and Stop disposes it.
        /// </summary>
        private static Connection _connection;
        /// <summary>
        /// Set only by Stop, so that the Closed event raised while shutting down does not start a
        /// reconnect.
        /// </summary>
        private static bool _closing;
        /// <summary>
        /// True while ReconnectServerToCloud runs, so a second Closed event does not start a
        /// parallel reconnect loop.
        /// </summary>
        private static bool _reconnectInProgress;
        internal const string ProductName = "SERVER_OUTLOOK";
        /// <summary>
        /// Bounds how long ConnectServerToCloud keeps retrying before the process exits.
        /// </summary>
        private const int ServiceTimeoutInMinutes = 30;
        /// <summary>
        /// Default endpoint. InitialConnectServerToCloud replaces it when the override file exists.
        /// </summary>
        private const string ServerUrl = "https://connector.example/Server";

        private SelfHostController _selfHostController;
        private ServerDataController _serverDataController;
        private IContainer _container;
        private ILogController _logController;

        private string Name()
        {
            return "CRM for Outlook Server";
        }
        
        public void Start()
        {
            // The container has to exist before the service locator is set and ILogController is
            // resolved.
            var builder = new ContainerBuilder();
            builder.RegisterModule(new ServerModule());
            _container = builder.Build();

            var csl = new AutofacServiceLocator(_container);
            ServiceLocator.SetLocatorProvider(() => csl);

            _logController = _container.Resolve<ILogController>();

            StartServer();
        }

        private void StartServer()
        {
            // The server starts only if the subscription file exists and holds at least one entry
            // whose Product equals ProductName. Every other case ends in the log message below.
            if (SubscriptionController.DoesSubscriptionCollectionFileExist())
            {
                var subscription = SubscriptionController.GetSubscriptionCollection().Any(x => x.Value.Product == ProductName);
                if (subscription)
                {
                    // These calls run in order. The version and licence updates are
                    // fire-and-forget tasks, the database check runs synchronously, and
                    // InitialConnectServerToCloud blocks until connected.
                    UpdateCloudServerVersion();
                    UpdateCloudSubscriptionDetails();
                    VerifyDatabaseAvailability();
                    DiApiWorkerController.Instance.PingClient();
                    InitialConnectServerToCloud();
                    return;
                }
            }

            _logController.LogMessage("Could not start: " + Name() + " as no subscription was found", LogEntryType.Error);
            Console.WriteLine("Could not start: " + Name() + " as no subscription was found");
        }

        private void UpdateCloudSubscriptionDetails()
        {
            try
            {
                var hostname = Environment.MachineName;

                // Only IPv4 addresses are kept.
                var ipAddress = Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(o => o.AddressFamily == AddressFamily.InterNetwork).ToList();
                var ipAddress192 = ipAddress.FirstOrDefault(x => x.ToString().StartsWith("192."));
                var ipAddress172 = ipAddress.FirstOrDefault(x => x.ToString().StartsWith("172."));
                var ipAddress10 = ipAddress.FirstOrDefault(x => x.ToString().StartsWith("10."));

                var ipAddressInfo = string.Empty;
                if (ipAddress192 != null)
                {
                    ipAddressInfo += "[" + ipAddress192 + "]";
                }
                if (ipAddress172 != null)
                {
                    ipAddressInfo += "[" + ipAddress172 + "]";
                }
                if (ipAddress10 != null)
                {
                    ipAddressInfo += "[" + ipAddress10 + "]";
                }

                if (string.IsNullOrWhiteSpace(ipAddressInfo))
                {
                    // Falls back to every IPv4 address when none starts with 192., 172. or 10. An
                    // empty address list still leaves an empty string.
                    ipAddressInfo = string.Join("", ipAddress.Select(x => "[" + x + "]"));
                }


#pragma warning disable 4014
                // The outer try only covers the address lookup and the creation of the task. A
                // failure inside the task is logged here and rethrown into this task, which nobody
                // awaits.
                Task.Run(() =>
#pragma warning restore 4014
                {
                    foreach (var subscription in SubscriptionController.GetSubscriptionCollection().Values)
                    {
                        try
                        {
                            HttpLicenseActivityController.UpdateLicenseActivity(subscription.ApiKey, VersionController.VersionAsString, ipAddressInfo.ShortenString(50), hostname);
                        }
                        catch (Exception ex)
                        {
                            var capture = ExceptionDispatchInfo.Capture(ex);
                            _logController.LogMessage("Could not send License Activity: " + ex.Message, LogEntryType.Error);
                            _logController.LogMessage(capture.SourceException, LogEntryType.ErrorDetails);
                            // Rethrowing leaves the foreach, so no subscriptions after a failing
                            // one are sent.
                            capture.Throw();
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                _logController.LogMessage("Could not send License Activity: " + ex.Message, LogEntryType.Error);
                _logController.LogMessage(ex, LogEntryType.ErrorDetails);
            }
        }

        private void InitialConnectServerToCloud()
        {
            var serverUrl = ServerUrl;

            // The whole text of this file, untrimmed, becomes the connection URL.
            var overriddenURLPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "OVERRIDDEN_CRMFO_CLOUD_URL.txt");
            if (File.Exists(overriddenURLPath))
            {
                serverUrl = File.ReadAllText(overriddenURLPath);
            }

            _connection = new Connection(serverUrl);
            // The handlers are attached before the first connect so that no Received or Closed
            // event is missed.
            _connection.Received += OnReceived;
            _connection.Reconnected += ConnectionOnReconnected;
            _connection.Closed += ConnectionOnClosed;
            _connection.Reconnecting += Reconnecting;
            _connection.Error += ConnectionOnError;

            // Blocks until the connection reaches Connected, or until the process exits.
            ConnectServerToCloud();

            Console.WriteLine("Server started and connected to cloud server");
        }

        private void ConnectServerToCloud()
        {
            // The start time of the whole retry loop, not of each attempt. Once 30 minutes have
            // passed since entering, the next iteration ends the process.
            var timeout = DateTime.Now;
            var retryAttempt = 1;
            while (_connection.State != ConnectionState.Connected)
            {
                if (timeout.AddMinutes(ServiceTimeoutInMinutes) < DateTime.Now)
                {
                    _logController.LogMessage("Connection failed. Final state: " + _connection.State + ".", LogEntryType.Error);
                    KillServiceAndRestart();
                }

                try
                {
                    // Logs on attempts 2, 7, 12 and so on, to keep the log short.
                    if (retryAttempt % 5 == 2)
                    {
                        _logController.LogMessage("Connection attempt: " + retryAttempt + ".", LogEntryType.Error);
                    }

                    // The settings are read again on every attempt, so a changed transport setting
                    // applies on the next retry. WebSockets takes priority over SSE when both are
                    // set.
                    IClientTransport transport;
                    if (AdvancedSettingsController.GetSettings().ForceWebSockets)
                    {
                        _logController.LogMessage("ConnectionType: WebSocket", LogEntryType.Error);
                        transport = new Microsoft.AspNet.SignalR.Client.Transports.WebSocketTransport();
                    }
                    else if (AdvancedSettingsController.GetSettings().ForceServerSentEvents)
                    {
                        _logController.LogMessage("ConnectionType: SSE", LogEntryType.Error);
                        transport = new Microsoft.AspNet.SignalR.Client.Transports.ServerSentEventsTransport();
                    }
                    else
                    {
                        _logController.LogMessage("ConnectionType: Auto", LogEntryType.Error);
                        transport = new Microsoft.AspNet.SignalR.Client.Transports.AutoTransport(new Microsoft.AspNet.SignalR.Client.Http.DefaultHttpClient());
                    }

                    // Start is only called from Disconnected. Because the task is not awaited, the
                    // next pass usually finds the Connecting state and goes to the 5 second wait
                    // below, so the loop polls the state until it becomes Connected.
                    if (_connection.State == ConnectionState.Disconnected)
                    {
#pragma warning disable 4014
                        _connection.Start(transport).ContinueWith(task =>
#pragma warning restore 4014
                        {
                            // The lambda captures retryAttempt itself, so this check and the
                            // logged number use the value it holds when the start task finishes.
                            // That value may already be higher than the attempt that failed.
                            if (task.IsFaulted)
                            {
                                if (retryAttempt % 5 == 1)
                                {
                                    _logController.LogMessage("Error connecting to cloud server (Attempt: " + retryAttempt + "): " + task.Exception?.GetExceptionMessageForDisplay() + " : " + task.Exception?.GetExceptionStackTraceForDisplay(), LogEntryType.Error);
                                }
                            }
                        });

                        // With no internet the loop waits 25 seconds before checking the state
                        // again.
                        if (InternetController.DoWeHaveAValidInternetConnection() == false)
                        {
                            _logController.LogMessage("No internet connection found. Sleeping.", LogEntryType.Error);
                            Thread.Sleep(25 * 1000);
                        }
                    }
                    else
                    {
                        _logController.LogMessage("Connection is in " + _connection.State + " state. Waiting to retry.", LogEntryType.Error);
                        Thread.Sleep(5 * 1000);
                    }
                }
                catch (Exception e)
                {
                    // Any exception while setting up an attempt ends the process rather than
                    // retrying.
                    var extraInformation = "Error starting server: " + e.GetExceptionMessageForDisplay();
                    Console.WriteLine(e);
                    _logController.LogMessage(extraInformation, LogEntryType.Error);
                    KillServiceAndRestart();
                }
                finally
                {
                    // Runs on every pass, including waiting passes, so retryAttempt counts loop
                    // iterations rather than calls to Start.
                    retryAttempt++;
                }
            }

            _logController.LogMessage("Transport used: " + _connection.Transport.Name, LogEntryType.Error);
            Console.WriteLine("Transport used: " + _connection.Transport.Name);

            // Reached only once Connected, so subscription messages are always sent on an open
            // connection.
            SubscribeAsServer();
        }

        private void ConnectionOnError(Exception ex)
        {
            // These two exception types are dropped without any log entry. All other errors go to
            // the console and the log.
            if (ex is WebSocketException || ex is SlowCallbackException)
            {
                return;
            }

            Console.WriteLine("Connection error: " + ex);
            _logController.LogMessage("Connection error: " + ex, LogEntryType.Error);
        }

        private void ConnectionOnReconnected()
        {
            // The client library keeps the connection, but the server subscriptions are sent again
            // and SubscribeAsServer builds a fresh ServerDataController.
            SubscribeAsServer();
        }

        private void Reconnecting()
        {
        }

        private void ConnectionOnClosed()
        {
            _logController.LogMessage("Begin: ConnectionOnClosed()", LogEntryType.Error);
            // No reconnect starts during Stop, or while one is already running. The reconnect runs
            // on a pool thread because ConnectServerToCloud blocks.
            if (_closing == false && _reconnectInProgress == false)
            {
#pragma warning disable 4014
                Task.Run(() =>
#pragma warning restore 4014
                {
                    ReconnectServerToCloud();
                });
                _logController.LogMessage("Lost connection to server. This can be due to internet or server problems. Internet online status: " + InternetController.DoWeHaveAValidInternetConnection(), LogEntryType.Error);
            }
            _logController.LogMessage("End: ConnectionOnClosed()", LogEntryType.Error);
        }

        private void ReconnectServerToCloud()
        {
            // Set inside the background task, and cleared in finally so that a later Closed event
            // can reconnect again.
            _reconnectInProgress = true;
            try
            {
                _logController.LogMessage("Begin ReconnectServerToCloud", LogEntryType.Error);
                ConnectServerToCloud();
                _logController.LogMessage("End ReconnectServerToCloud. Status: " + _connection.State, LogEntryType.Error);
            }
            catch (Exception ex)
            {
                _logController.LogMessage("Unhandled exception during ReconnectServerToCloud(): " + ex, LogEntryType.Error);
                // ConnectServerToCloud handles its own attempt errors. This catch covers anything
                // thrown outside them, such as a failing log call or SubscribeAsServer.
                KillServiceAndRestart();
            }
            finally
            {
                _reconnectInProgress = false;
            }
        }

        private void KillServiceAndRestart()
        {
            _logController.LogMessage("Lost connection to server for more than " + ServiceTimeoutInMinutes + " min. This can be due to internet or server problems. The service will now restart", LogEntryType.Error);
            // Stop sets _closing before the connection is stopped, so the Closed event it raises
            // does not start another reconnect before the process ends with exit code 10.
            Stop();
            Environment.Exit(10);
        }

        private void SubscribeAsServer()
        {
            // A new instance is created on every connect and reconnect. OnReceived always forwards
            // to the latest one, and its results return through HandleResult.
            _serverDataController = new ServerDataController(HandleResult, ProductName);
            var advancedSettings = AdvancedSettingsController.GetSettings();

            var port = advancedSettings.HosterPort;
            var hostname = System.Net.Dns.GetHostName();
            var ipAddresses = GetIpAddresses();
            _logController.LogMessage("Found local hostname: " + hostname, LogEntryType.Error);

            foreach (var subscription in SubscriptionController.GetSubscriptionCollection())
            {
                if (subscription.Value.Product == ProductName)
                {
                    // The dictionary key is used as the subscription identifier, together with
                    // every address from GetIpAddresses and the self-host port, formatted without
                    // culture.
                    var requestSubscribeAsServer = new RequestSubscribeAsServer(subscription.Key, ipAddresses, hostname, port.ToString(CultureInfo.InvariantCulture));
                    // Messages are the literal prefix followed by the JSON body, with no
                    // separator.
                    _connection.Send("SERVER_SUBSCRIBE" + JsonConvert.SerializeObject(requestSubscribeAsServer));
                }
            }

            if (advancedSettings.DisableLocalLan == false)
            {
                try
                {
                    // The self-host is created only once. Later reconnects skip it until Stop sets
                    // the field back to null.
                    if (_selfHostController == null)
                    {
                        _selfHostController = new SelfHostController(port);

                        // Dont await. We want this to run independently of the rest
#pragma warning disable 4014
                        Task.Run(() =>
#pragma warning restore 4014
                        {
                            // The listener runs on its own pool thread, so a blocking
                            // StartListining call does not hold up the subscription path.
                            _selfHostController.StartListining();
                        });
                    }
                }
                catch (Exception ex)
                {
                    _logController.LogMessage("Error starting self hoster: " + ex, LogEntryType.Error);
                }
            }
        }

        private static void UpdateCloudServerVersion()
        {
#pragma warning disable 4014
            Task.Run(() =>
#pragma warning restore 4014
            {
                // Runs in the background for every subscription, whatever its product. An
                // exception ends the loop, and nobody observes it.
                foreach (var subscription in SubscriptionController.GetSubscriptionCollection().Values)
                {
                    HttpVersionController.UpdateServerVersion(new ApiUpdateServerVersionViewModel(subscription.ApiKey, VersionController.VersionAsString));
                }
            });
        }

        private void VerifyDatabaseAvailability()
        {
            foreach (var subscription in SubscriptionController.GetSubscriptionCollection().Values)
            {
                var databaseInformation = SubscriptionController.GetDatabaseInformationFromApiKey(subscription.ApiKey);
                var languageType = subscription.GetDatabaseType();
                // Fetches the databases that actually exist for this subscription's connection
                // details and database type.
                var availableDatabases = SapDatabaseController.GetSapDatabases(databaseInformation, languageType);

                var databases = new List<SapDatabaseModel>();
                foreach (var database in subscription.SapDatabases)
                {
                    // Databases are matched by Database name only. A database is missing when no
                    // available entry has the same name.
                    if (availableDatabases.All(x => x.Database != database.Database))
                    {
                        databases.Add(database);
                        var message = "The database " + database.Database + " does not exist. Please re-setup the subscription: " + subscription.Name;
                        Console.WriteLine(message);
                        _logController.LogMessage(message, LogEntryType.Error);
                        EmailController.SendExceptionEmail(message);
                    }
                }

                // Removal happens in a second loop so that SapDatabases is not changed while the
                // first loop is enumerating it.
                foreach (var database in databases)
                {
                    subscription.SapDatabases.Remove(database);
                }
            }
        }

        private List<string> GetIpAddresses()
        {
            // Resolves the machine name rather than GetHostName, unlike the log line in
            // SubscribeAsServer.
            var ipAddresses = Dns.GetHostAddresses(Environment.MachineName);

            var result = new List<string>();
            foreach (var ipAddress in ipAddresses)
            {
                try
                {
                    // Skips IPv6 link-local addresses unless they are IPv4-mapped. Each kept
                    // address is then reported in IPv4 form.
                    if (ipAddress.IsIPv6LinkLocal == false || ipAddress.IsIPv4MappedToIPv6)
                    {
                        result.Add(ipAddress.MapToIPv4().ToString());
                    }
                }
                catch
                {
                }
            }

            return result;
        }

        private void HandleResult(HeaderPacket headerPacket)
        {
            // Callback handed to ServerDataController, so every result packet goes back over the
            // shared cloud connection.
            _connection.Send(headerPacket);
        }

        private void OnReceived(string data)
        {
            // Relies on SubscribeAsServer having already created the controller, which happens
            // right after the first successful connect.
            _serverDataController.HandleDataReceived(data);
        }

        public void Stop()
        {
            // Must come first, so the Closed event raised by the connection stopping below is
            // ignored.
            _closing = true;

            try
            {
                if (_selfHostController != null)
                {
                    _selfHostController.Stop();
                    // Clearing the field lets a later SubscribeAsServer create a new self-host.
                    _selfHostController = null;
                }
            }
            catch (Exception e)
            {
                _logController.LogMessage("Error stopping self hoster: " + e, LogEntryType.Error);
            }

            // The connection is stopped and disposed, but the static field keeps the disposed
            // object.
            if (_connection != null)
            {
                _logController.LogMessage("Stopping connection", LogEntryType.Error);
                _connection.Stop();
                _connection.Dispose();
                GC.Collect();
            }
        }
    }
}
