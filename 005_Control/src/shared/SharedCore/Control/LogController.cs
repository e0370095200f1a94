/*
 * Sets up the process-wide default event log as an XML file in an Eventlog folder under the
 * application's base directory, and can open that folder. Every folder lookup creates the folder
 * first if it is missing.
 */
using System.IO;

namespace ServerComponent.Shared.Control
{
    public class LogController
    {
        public static void CreateDefaultLog()
        {
            // Replaces any earlier default log; the file lands at base directory, Eventlog,
            // Eventlog.xml.
            Elderix.Logging.Log.DefaultLog = new Elderix.Logging.Log(string.Format("EventLog : {0}", "B1Connector Server"), string.Format("{0}{1}Eventlog.xml", LogFolder(), Path.DirectorySeparatorChar), "B1Connector Server", false);
        }


        public static void OpenLogPath()
        {
            // The folder is created first, so the start call never gets a missing path.
            System.Diagnostics.Process.Start(LogFolder());
        }
        private static string LogFolder()
        {
            return CreatePathIfNotExist(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Eventlog"));
        }
        private static string CreatePathIfNotExist(string path)
        {
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
