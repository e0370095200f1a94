/*
 * Hosts the connector as a Windows service. The constructor requests restart-on-failure recovery,
 * starts the named-pipe listener and builds the server list. OnStart runs ServiceMain on its own
 * thread, and OnStop signals that thread through the shared MShutdownEvent and waits for it.
 * ServiceMain may pause for SQL Server, starts every server once, then idles until it is signalled
 * and stops them. ReloadSettings clears two settings caches and restarts each server.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using B1Connector.Control;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Interface;
using ServerComponent.Worker;
using Elderix.Logging;

namespace B1Connector
{
    internal partial class ConnectorService : ServiceBase
    {
        /// <summary>
        /// ServiceMain starts these once and stops them at shutdown, and ReloadSettings restarts
        /// them; each pass goes in list order.
        /// </summary>
        private readonly List<IServer> _servers = new List<IServer>();

        protected Thread MThread;
        protected ManualResetEvent MShutdownEvent;
        /// <summary>
        /// Set to 5 seconds in the constructor. ServiceMain checks for shutdown at this interval
        /// and first starts the servers after one such wait.
        /// </summary>
        protected TimeSpan MDelay;

        internal void ReloadSettings()
        {
            Log.WriteDefaultLogEntry("Reloading settings!");

            SubscriptionController.ClearCache();
            EmailSettingsController.ClearCache();

            foreach (var server in _servers)
            {
                server.Stop();
                server.Start();
            }
        }

        public ConnectorService()
        {
            // Must equal the name in WindowsServiceInstaller and in ServerRecoveryController,
            // since sc applies the recovery options to the service with this name.
            ServiceName = "B1 Connector";
            MDelay = new TimeSpan(0, 0, 0, 5, 0);

            ServerRecoveryController.SetServerRecoveryOptionAsync();

            // The pipe listener starts here at construction, before OnStart is called.
            var pipeController = new PipeController(this);
            pipeController.SetupNamedPipesEventHandlers();

            _servers.Add(new Main());
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                MShutdownEvent = new ManualResetEvent(false);
                MThread = new Thread(ServiceMain);
                MThread.Start();
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("B1 Connector: Exception OnStart: " + ex);
            }

            base.OnStart(args);
        }

        protected override void OnStop()
        {
            try
            {
                MShutdownEvent.Set();
                // Gives ServiceMain up to 30 seconds to stop the servers and return before the
                // thread is aborted.
                if (!MThread.Join(TimeSpan.FromSeconds(30)))
                {
                    MThread.Abort();
                }
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("B1 Connector: Exception OnStop: " + ex);
            }

            base.OnStop();
        }

        protected void ServiceMain()
        {
            var sqlService = GetSqlService();

            try
            {
                // A missing controller or a service not in the Running state causes one fixed
                // three-minute pause. The status is not checked again, so startup continues either
                // way.
                if (sqlService != null && sqlService.Status != ServiceControllerStatus.Running)
                {
                    Log.WriteDefaultLogEntry("SQL Server is not running, waiting for it to get online");
                    Thread.Sleep(TimeSpan.FromMinutes(3));
                }
                else if (sqlService == null)
                {
                    Log.WriteDefaultLogEntry("SQL Server is not running, waiting for it to get online");
                    Thread.Sleep(TimeSpan.FromMinutes(3));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the check, such as from reading Status, are logged and startup
                // goes on without the pause.
                Log.WriteDefaultLogEntry("B1 Connector: Exception ServiceMain (SQL Check): " + ex);
            }

            try
            {
                var hasStarted = false;

                while (true)
                {
                    // Returns true as soon as OnStop sets the event, so shutdown is noticed
                    // without waiting out the 5-second delay; it returns false after 5 seconds
                    // otherwise.
                    if (MShutdownEvent.WaitOne(MDelay, true))
                    {
                        foreach (var server in _servers)
                        {
                            server.Stop();
                        }
                        break;
                    }

                    if (!hasStarted)
                    {
                        
                        try
                        {
                            // Set before starting, so if one Start throws, the later servers in
                            // the list are skipped and no later pass retries them.
                            hasStarted = true;
                            
                            foreach (var server in _servers)
                            {
                                Log.WriteDefaultLogEntry("Starting server");
                                server.Start();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.WriteDefaultLogEntry("B1 Connector: Exception ServiceMain (loop): " + ex);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("B1 Connector: Exception ServiceMain: " + ex);
            }
        }

        private ServiceController GetSqlService()
        {
            try
            {
                return new ServiceController("SQL Server (MSSQLSERVER)");
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("B1 Connector: Exception GetSqlService: " + ex);
                return null;
            }
        }
    }
}
