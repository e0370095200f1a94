/*
 * Configures Windows service recovery so the service is restarted 10 seconds (restart/10000 ms)
 * after a failure. It does this by running the sc failure command in a hidden process on a
 * thread-pool task. The caller does not wait, and a nonzero exit code or any exception is only
 * logged.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Elderix.Logging;

namespace B1Connector.Control
{
    public class ServerRecoveryController
    {
        /// <summary>
        /// Must match the installed service name, because sc exits with a nonzero code if no
        /// service has this name.
        /// </summary>
        private const string ServiceName = "B1 Connector";

        public static void SetServerRecoveryOptionAsync()
        {
            //Create a thread in order so the setting does not interfer with the executed file
            Task.Run(() =>
            {
                try
                {
                    int errorCode;

                    using (Process process = new Process())
                    {
                        var processInfo = process.StartInfo;
                        processInfo.FileName = "sc";
                        processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        // sc requires the space after each equals sign in these options.
                        processInfo.Arguments = $"failure \"{ServiceName}\" reset= 0 actions= restart/10000";

                        process.Start();
                        process.WaitForExit();
                        errorCode = process.ExitCode;
                    }

                    if (errorCode != 0)
                    {
                        Log.WriteDefaultLogEntry($"Could not set server restart option. Error code: {errorCode}");
                    }
                }
                catch(System.Exception ex)
                {
                    Log.WriteDefaultLogEntry($"Could not set server restart option. Excpetion: {ex}");
                }
            });
        }
    }
}
