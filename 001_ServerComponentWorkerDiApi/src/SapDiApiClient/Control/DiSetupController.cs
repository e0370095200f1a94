/*
 * Runs the worker's startup checks on a background task and raises the flag that says DI requests
 * may now be served. For each subscription it stores the server version with DiInstanceController
 * and opens a connection to every database. Each database is retried up to ten times with
 * three-minute pauses. After all connections succeed, it verifies metadata, starts the daily exit
 * timer, trims the working set and sets IsReadyForDiCalls. Any database that still fails stops the
 * whole sequence.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Elderix.Logging;
using B1Connector.Shared.Control;
using B1Connector.Shared.Model;

namespace B1Connector.DiApiWorkerClient.Control
{
    internal static class DiSetupController
    {
        /// <summary>
        /// Set only at the end of a fully successful startup and read by
        /// DiService.IsReadyForDiCalls.
        /// </summary>
        internal static bool IsReadyForDiCalls;

        public static void TestDiConnections()
        {
            // Runs on the thread pool so Main reaches Application.Run at once, even though the
            // retries can block this task for a long time. Exceptions escaping the task are only
            // logged by the OnlyOnFaulted continuation.
            Task.Run(() =>
            {
                Console.WriteLine("Worker client starting. Testing SAP Connections.");
                Log.WriteDefaultLogEntry("Worker client starting. Testing SAP Connections.");
                ICollection<Subscription> subscriptions = SubscriptionController.GetSubscriptionCollection().Values;
                foreach (Subscription subscription in subscriptions)
                {
                    // Set before this subscription's databases are tried, so GetInstance picks the
                    // lookup path for that server.
                    DiInstanceController.SetDiVersion(SapServerVersionController.GetSapServerVersion(subscription.ApiKey));

                    foreach (SapDatabaseModel database  in subscription.SapDatabases)
                    {
                        bool connectionIsOk = TryConnection(subscription, database);
                        if(!connectionIsOk)
                        {
                            string errorMsg = $"Could not connect to one or more databases during startup. <br/> Please verify that the server is setup correctly. <br/> Server has now been terminated for subscription: {subscription.Name}";
                            Log.WriteDefaultLogEntry(errorMsg);
                            Console.WriteLine(errorMsg);
                            EmailController.SendExceptionEmail(errorMsg);
                            // Leaves the whole task, so later subscriptions are not tested,
                            // metadata is not checked and IsReadyForDiCalls stays false.
                            return;
                        }
                    }
                }
                Console.WriteLine("SAP connection OK");
                Log.WriteDefaultLogEntry("SAP connection OK");

                foreach (Subscription subscription in subscriptions)
                {
                    MetadataController.VerifyDatabaseMetadata(subscription);
                }

                Console.WriteLine("All done. Lets start handling requests.");
                DiInstanceController.StartTimer();
                DiInstanceController.SetProcessSize();
                IsReadyForDiCalls = true;
            }).ContinueWith(t => Log.WriteDefaultLogEntry($"Worker client startup failed - Error: {t.Exception}"), TaskContinuationOptions.OnlyOnFaulted);
        }

        private static bool TryConnection(Subscription subscription, SapDatabaseModel database)
        {
            // The counter rises at the start of each attempt. Failures on attempts 1 to 9 sleep
            // three minutes and the tenth failure returns false, so the worst case waits 27
            // minutes.
            const int maxTries = 10;
            int counter = 0;
            while (true)
            {
                try
                {
                    counter++;
                    DiInstanceController.GetInstance(SubscriptionController.GetConnectionInformationFromApiKeyAndDatabase(subscription.ApiKey, database.Database));
                    return true;
                }
                catch (Exception unknownException)
                {
                    // Unwraps up to two levels of InnerException so the deepest of those is the
                    // one logged and emailed.
                    var innerException = unknownException.InnerException;
                    if (innerException != null)
                    {
                        var innerInnerException = innerException.InnerException;
                        if (innerInnerException != null)
                        {
                            if (!HandleStartupException(database, counter, maxTries, innerInnerException)) return false;
                            continue;
                        }
                        if (!HandleStartupException(database, counter, maxTries, innerException)) return false;
                            continue;
                    }

                    // Without a continue the loop still repeats, because the catch block ends
                    // here.
                    if (!HandleStartupException(database, counter, maxTries, unknownException)) return false;
                }
            }
        }

        private static bool HandleStartupException(SapDatabaseModel database, int counter, int maxTries, Exception innerException)
        {
            // The counter equals maxTries on the last attempt, so this branch reports the final
            // failure by log and email.
            if (counter >= maxTries)
            {
                var logEntry = $"Startup: Could not connect to SAP database: {database.Company} - Error: {innerException}";
                Log.WriteDefaultLogEntry(logEntry);
                EmailController.SendExceptionEmail(logEntry);
                return false;
            }
            Log.WriteDefaultLogEntry($"Startup:  Could not connect to SAP database: {database.Company} - Error: {innerException}. Retrying in 3 min.");
            // Blocks the startup task's thread for the whole pause.
            Thread.Sleep(TimeSpan.FromMinutes(3));
            return true;
        }
    }
}
