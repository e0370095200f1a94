/*
 * Runs worker startup in the background: for each subscription it reads the SAP server version,
 * sets the DI strategy and opens a DI connection to every database, trying each up to ten times. A
 * database that still fails ends startup with a log entry and an email, and IsReadyForDiCalls
 * stays false. Once all databases connect, metadata is verified, the daily exit timer starts, the
 * working set is trimmed and the ready flag is set.
 */
namespace ServerComponent.Worker.DiApi.Control
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Common.Logging;

    using Microsoft.Practices.ServiceLocation;

    using ServerComponent.Shared.Control;
    using ServerComponent.Shared.Model;

    internal static class DiSetupController
    {
        /// <summary>
        /// A plain static flag, set to true once at the end of a successful startup and never reset
        /// here.
        /// </summary>
        internal static bool IsReadyForDiCalls;

        public static void TestDiConnections()
        {
            // Returns at once without waiting for the connections; faults are reported only
            // through the OnlyOnFaulted continuation, which logs them.
            Task.Run(() =>
                {
                    Console.WriteLine("Worker client starting. Testing SAP Connections.");
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Worker client starting. Testing SAP Connections.");

                    var subscriptions = SubscriptionController.GetSubscriptionCollection().Values;
                    foreach (var subscription in subscriptions)
                    {
                        var databaseVersion = SapServerVersionController.GetSapServerVersion(subscription.ApiKey);
                        // Each subscription overwrites the shared DI version before its databases
                        // are opened, so those connections use that subscription's strategy.
                        DiInstanceController.SetDiVersion(databaseVersion);
                        foreach (var database in subscription.SapDatabases)
                        {
                            var connected = TryConnection(subscription, database);
                            if (!connected)
                            {
                                var message = "Could not connect to one or more databases during startup. <br/> Please verify that the server is setup correctly. <br/> Server has now been terminated for subscription: " + subscription.Name;
                                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(message);
                                Console.WriteLine(message);

                                EmailController.SendExceptionEmail(message);
                                // Leaves the whole task, not just the loop: later subscriptions
                                // are not tried and the ready flag is never set.
                                return;
                            }
                        }
                    }

                    Console.WriteLine("SAP connection OK");
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage("SAP connection OK");

                    // Runs only after every database of every subscription has connected.
                    foreach (var subscription in subscriptions)
                    {
                        MetadataController.VerifyDatabaseMetadata(subscription);
                    }

                    Console.WriteLine("All done. Lets start handling requests.");
                    DiInstanceController.StartTimer();
                    DiInstanceController.SetProcessSize();
                    IsReadyForDiCalls = true;
                }).ContinueWith(t => ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Worker client startup failed - Error: " + t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Success means GetInstance returned, which also leaves the connection cached for later
        /// requests. Exceptions are unwrapped up to two InnerException levels, so the log shows the
        /// deepest of those; every path that does not return false loops for another try.
        /// </summary>
        private static bool TryConnection(Subscription subscription, SapDatabaseModel database)
        {
            const int MaxTries = 10;
            var counter = 0;
            while (true)
            {
                try
                {
                    counter++;
                    var connectionInformation = SubscriptionController.GetConnectionInformationFromApiKeyAndDatabase(subscription.ApiKey, database.Database);
                    DiInstanceController.GetInstance(connectionInformation);
                    return true;
                }
                catch (Exception exception)
                {
                    if (exception.InnerException != null)
                    {
                        if (exception.InnerException.InnerException != null)
                        {
                            if (HandleStartupException(database, counter, MaxTries, exception.InnerException.InnerException))
                            {
                                continue;
                            }

                            return false;
                        }

                        if (HandleStartupException(database, counter, MaxTries, exception.InnerException))
                        {
                            continue;
                        }

                        return false;
                    }

                    if (!HandleStartupException(database, counter, MaxTries, exception))
                    {
                        return false;
                    }
                }
                
            }
        }

        /// <summary>
        /// Example with maxTries 10: failures 1 through 9 each log and sleep three minutes, about
        /// 27 minutes in all; the tenth failure logs, emails and returns false without sleeping.
        /// The sleep blocks the startup task's thread.
        /// </summary>
        private static bool HandleStartupException(SapDatabaseModel database, int counter, int maxTries, Exception innerException)
        {
            if (counter >= maxTries)
            {
                var message = "Startup: Could not connect to SAP database: " + database.Company + " - Error: " + innerException;
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(message);
                EmailController.SendExceptionEmail(message);
                return false;
            }

            ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Startup:  Could not connect to SAP database: " + database.Company + " - Error: " + innerException + ". Retrying in 3 min.");
            Thread.Sleep(TimeSpan.FromMinutes(3));
            return true;
        }
    }
}
