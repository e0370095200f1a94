/*
 * Describes one calendar attendee through a mail address, name, role, type, participation status,
 * reply flag and extra named parameters. Only the address can be set through a constructor, and
 * Parameters stays null until it is assigned.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class CalendarAttendee : ICalendarAttendee
    {
        public string RecipientMailUrl { get; set; }

        public CalendarAttendee()
        { }

        public CalendarAttendee(string recipientMailUrl)
        {
            RecipientMailUrl = recipientMailUrl;
        }

        public string ParticipationStatus { get; set; }
        public string CommonName { get; set; }
        public string Role { get; set; }
        public string Type { get; set; }
        public bool Rsvp { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
    }
}
