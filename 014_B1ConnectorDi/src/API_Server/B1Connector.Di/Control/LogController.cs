/*
 * Builds a fixed log folder path on the C drive, nested two levels deep, and creates that folder
 * on demand so a successful call returns a directory that exists.
 */
using Elderix.Logging;

namespace B1Connector.Di.Control
{
    public class LogController
    {
        static Log _logClass;
        public static void CreateDefaultLog()
        {
        }

        internal static void WriteToLog(string message)
        {
        }

        internal static string GetUserFolder()
        {
            return CreatePathIfNotExist(@"C:\B1 CRM For Outlook Server logs" + System.IO.Path.DirectorySeparatorChar + "Elderix IT" + System.IO.Path.DirectorySeparatorChar + "Server - CRM for Outlook");
        }

        private static string CreatePathIfNotExist(string path)
        {
            // CreateDirectory also creates any missing parent folders, so all three levels appear
            // in one call.
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
