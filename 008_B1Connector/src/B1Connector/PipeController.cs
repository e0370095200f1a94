/*
 * Listens on a local named pipe on a background worker. When a client sends text beginning with
 * RELOAD_SETTINGS (compared case-insensitively), it ends the whole process with exit code 10,
 * after which the recovery set by ServerRecoveryController can restart the service. Each loop pass
 * creates a fresh inbound pipe instance, serves one client and then disposes it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Elderix.Logging;

namespace B1Connector
{
    internal class PipeController
    {
        private readonly ConnectorService _connectorService;
        public PipeController(ConnectorService connectorService)
        {
            _connectorService = connectorService;
        }

        public void SetupNamedPipesEventHandlers()
        {
            // The worker runs an endless loop and never completes, so it lives until the process
            // ends.
            var namedPipeListener = new BackgroundWorker();
            namedPipeListener.DoWork += NamedPipeListenerDoWork;
            namedPipeListener.RunWorkerAsync();
        }

        private void NamedPipeListenerDoWork(object sender, DoWorkEventArgs e)
        {
            var pipeName = $"BOY_B1CONNECTOR_NAMED_PIPE";

            while (true)
            {
                try
                {
                    using (var pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.In))
                    {
                        try
                        {
                            pipeServer.WaitForConnection();

                            using (StreamReader sr = new StreamReader(pipeServer))
                            {
                                // Blocks until the client closes its end. A message such as
                                // "reload_settings" matches after upper-casing, and any other
                                // content is discarded.
                                var data = sr.ReadToEnd();
                                if (data.ToUpperInvariant().StartsWith("RELOAD_SETTINGS"))
                                {
                                    Log.WriteDefaultLogEntry("Pipe got data. Stopping service!");
                                    Environment.Exit(10);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.WriteDefaultLogEntry($"Error in Named pipes: {ex}", LogEntryType.Error);
                        }
                    }
                }
                catch
                {
                    // Reached when the pipe instance cannot be created, for example when the name
                    // is already in use; the loop waits 10 seconds before trying again.
                    Thread.Sleep((int)TimeSpan.FromSeconds(10).TotalMilliseconds);
                }
            }
        }
    }
}
