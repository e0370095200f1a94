/*
 * Tells a process on the local machine to reload its settings by writing one text message into a
 * named pipe. The send runs on its own thread and swallows every failure, so the caller neither
 * waits nor learns whether it worked.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace ServerComponent.Wizard.Control
{
    public static class PipeController
    {
        #region Static methods

        public static void ReloadServerSettings()
        {
            // A separate thread keeps the caller from blocking for up to the three-second connect
            // timeout; it is a foreground thread, so it can hold the process open until it
            // finishes.
            var newThread = new Thread(SendReloadSettings);
            newThread.Start();
        }

        private static void SendReloadSettings()
        {
            NamedPipeClientStream pipeClient = null;

            try
            {
                // "." means the local machine; the direction is Out because this side only writes.
                pipeClient = new NamedPipeClientStream(".", "BOY_B1CONNECTOR_NAMED_PIPE", PipeDirection.Out);
                
                try
                {
                    // Establish if possible to connect
                    pipeClient.Connect((int)TimeSpan.FromSeconds(3).TotalMilliseconds);

                    // Disposing the writer flushes its buffered text into the pipe; without that,
                    // the message could stay in the buffer and never be sent.
                    using (var pipeWriter = new StreamWriter(pipeClient))
                    {
                        // Sent as bare text with no line terminator.
                        pipeWriter.Write("RELOAD_SETTINGS");
                    }
                }
                catch
                {
                    // Do not throw - the check will allways fail if the host is not running
                }
            }
            catch
            {
                // Fail silently
            }
            finally
            {
                // The null check covers the case where the constructor threw before the variable
                // was assigned.
                pipeClient?.Dispose();
            }
        }

        #endregion
    }
}
