/*
 * Tells a local server process to reload its settings by writing one command string to a named
 * pipe. The work runs on a new thread, so the calling GUI never waits for the pipe.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace B1Connector.Gui.Control
{
    public class PipeController
    {
        public static void ReloadServerSettings()
        {
            var t = new Thread(SendReloadSettings);
            t.Start();
        }

        private static void SendReloadSettings()
        {
            try
            {
                using (var pipeClient = new NamedPipeClientStream(".", "BOY_B1CONNECTOR_NAMED_PIPE", PipeDirection.Out))
                {
                    //Wait 3 seconds for named pipe to appear
                    try
                    {
                        // Waits at most 3000 ms for the pipe server. If it is not listening,
                        // Connect throws and the catch drops the request silently.
                        pipeClient.Connect((int) TimeSpan.FromSeconds(3).TotalMilliseconds);

                        using (var sw = new StreamWriter(pipeClient))
                        {
                            // Disposing the writer flushes the text and closes the pipe, which
                            // ends the message for the reader.
                            sw.Write("RELOAD_SETTINGS");
                        }
                    }
// ReSharper disable once EmptyGeneralCatchClause

                    catch
                    {
                    }
                }
            }
// ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }
        }
    }
}
