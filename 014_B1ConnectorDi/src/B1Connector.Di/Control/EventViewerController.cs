/*
 * Writes an error message to the Windows Application event log under the source "B1Connector.DI",
 * registering that source first if it is missing, and silently discards any exception raised along
 * the way.
 */
using System.Diagnostics;

namespace B1Connector.Di.Control
{
    public static class EventViewerController
    {
        public static void WriteToEventViewer(string error)
        {
            try
            {
                if (!EventLog.SourceExists("B1Connector.DI"))
                {
                    EventLog.CreateEventSource("B1Connector.DI", "Application");
                }
                EventLog.WriteEntry("B1Connector.DI", error, EventLogEntryType.Error);
            }
            catch
            {
                // ignored
            }
        }
    }
}
