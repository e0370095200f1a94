/*
 * Represents a running timed trace: it keeps the message, id, start time and trace source.
 * Disposing it writes a matching stop entry to the same source, so a using block around the timed
 * code traces the stop when the block ends.
 */
namespace Elderix.Utilities.v45.Diagnostics
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// A timed trace that was started with TraceInformationTimeStartWithToken; disposing it traces the stop.
    /// </summary>
    public class TraceToken : IDisposable
    {
        public TraceToken(string id, string message, DateTime start, TraceSource traceSource)
        {
            Id = id;
            Message = message;
            Start = start;
            TraceSource = traceSource;
        }

        public string Id { get; }
        public string Message { get; }
        public DateTime Start { get; }
        public TraceSource TraceSource { get; }

        public void Dispose()
        {
            var end = DateTime.Now;
            // Traces an information event with id 0. The text is the message followed by the stop
            // time, the time elapsed since Start and the Id. A token disposed 2.5 seconds after
            // Start shows 00:00:02.5000000 as the elapsed part.
            TraceSource.TraceEvent(TraceEventType.Information, default(int),
                string.Format("{0} (Stop {1}/{2} [{3}])", Message, TraceSourceExtensions.DateTimeToString(end), end.Subtract(Start), Id));
        }
    }
}
