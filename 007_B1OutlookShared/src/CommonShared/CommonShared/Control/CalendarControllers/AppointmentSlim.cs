/*
 * Carries a read-only appointment snapshot: its version, which pairs an ID with a DateTime, plus
 * optional start and end and a subject.
 */
using System;
using Common.Interfaces.Control.CalendarControllers;

namespace Common.Control.CalendarControllers
{
    public class AppointmentSlim : IAppointmentSlim
    {
        public AppointmentSlim(EntityVersion<IAppointmentId, DateTime> version, DateTime? start, DateTime? end, string subject)
        {
            // A null version throws ArgumentNullException; start, end and subject may be null.
            Version = version ?? throw new ArgumentNullException(nameof(version));
            Start             = start;
            End               = end;
            Subject           = subject;
        }

        public IEntityVersion<IAppointmentId, DateTime> Version { get; }
        public DateTime? Start       { get; }
        public DateTime? End         { get; }
        public string    Subject     { get; }
    }
}
