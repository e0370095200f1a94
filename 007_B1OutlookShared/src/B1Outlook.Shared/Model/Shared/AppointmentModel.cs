/*
 * Immutable appointment data, built by ActivityTransportObject.GetAsAppointmentModel, holding a
 * subject, a body, start and end date-times and an optional reminder lead time.
 */
namespace B1Outlook.Shared.Model
{
    public class AppointmentModel
    {
        public string Subject { get; }
		public string Body { get; }
        public System.DateTime StartDateTime { get; }
		public System.DateTime EndDateTime { get; }
        /// <summary>
        /// Null means no reminder; otherwise the value is the lead time in whole minutes.
        /// </summary>
        public int? ReminderTimeInMinutes { get; }

        public AppointmentModel(string subject, string body, System.DateTime startDateTime, System.DateTime endDateTime, int? reminderTimeInMinutes)
        {
            Subject = subject;
            Body = body; 
            StartDateTime = startDateTime; 
            EndDateTime = endDateTime; 
            ReminderTimeInMinutes = reminderTimeInMinutes;
        }
    }
}
