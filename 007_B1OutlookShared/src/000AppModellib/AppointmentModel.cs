/*
 * Holds appointment data in which the subject and body stay editable, while the times and reminder
 * settings are fixed at construction.
 */
using System;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class AppointmentModel : IAppointmentModel
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime StartDateTime { get; }
        public DateTime EndDateTime { get; }
        public double ReminderTimeInMinutes { get; }
        public bool HasReminder { get; }

        /// <summary>
        /// reminderTimeInMinutes defaults to 0 and is stored apart from hasReminder. Neither that
        /// pairing nor the start-before-end order is checked.
        /// </summary>
        public AppointmentModel(string subject, string body, DateTime startDateTime, DateTime endDateTime, bool hasReminder, double reminderTimeInMinutes = 0)
        {
            Subject = subject;
            Body = body;
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
            HasReminder = hasReminder;
            ReminderTimeInMinutes = reminderTimeInMinutes;
        }
    }
}
