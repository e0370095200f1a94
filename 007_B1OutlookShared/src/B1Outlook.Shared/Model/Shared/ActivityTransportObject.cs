/*
 * Carries one activity between layers: the ITransportObject fields shared with the other transport
 * objects, the activity's schedule, reminder, recurrence and linked document, and its content.
 * Content is kept internally with bare CR line breaks and handed back with CRLF.
 * GetAsAppointmentModel combines the stored fields with three caller-supplied text pieces into an
 * AppointmentModel, merging the separate date and time fields and converting the reminder to
 * minutes.
 */
using B1Outlook.Shared.Model.Request.Objects;
using System.Collections.Generic;
using B1Outlook.Shared.Model.Response.Objects;
using System;

namespace B1Outlook.Shared.Model.Shared
{
    public class ActivityTransportObject : ITransportObject
    {
        /// <summary>
        /// Backing store for Content; holds the text with every CRLF collapsed to CR, or null.
        /// </summary>
        private string _content = null;

		public string DataBase { get; set; }
		public string CardCode { get; set; }
		public string CardName { get; set; }
		public int ContactCode { get; set; }
		public List<UdfUpdateRequest> UdfUpdateRequests { get; set; }
		public List<UdfValue> UdfValues { get; set; }

		public int ActivityCode { get; set; }
        public Activity Activity { get; set; }
        public int Type { get; set; }
        public int Subject { get; set; }
        public string Remarks { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string LinkedDocType { get; set; }
		public string LinkedDocEntry { get; set; }
        public string LinkedDocNum { get; set; }

        /// <summary>
        /// Setting "a\r\nb" stores "a\rb", and reading gives "a\r\nb" back. A lone CR in the stored
        /// text also reads as CRLF, and a lone LF is left alone in both directions. Null passes
        /// through as null.
        /// </summary>
        public string Content
        {
            get
            {
                return _content?.Replace("\r", "\r\n");
            }
            set
            {
                _content = value?.Replace("\r\n", "\r");
            }
        }
        
		public SelectedActivityUserTypeAndId SelectedActivityUserTypeAndId { get; set; }
        public bool Reminder { get; set; }
        public ReminderType ReminderType { get; set; }
        public double ReminderTime { get; set; }
        public bool Closed { get; set; }
        public RecurrencePattern RecurrencePattern { get; set; }
        public int PreviousActivityNumber { get; set; }

		/// <summary>
		/// Content is assigned through its property, so the CRLF to CR conversion applies here as
		/// well.
		/// </summary>
		public ActivityTransportObject(string database, int activityCode, string cardName, string cardCode, int contactCode, Activity activity, int type, int subject, string remarks, DateTime startDate, DateTime endDate, DateTime startTime, DateTime endTime, string content, SelectedActivityUserTypeAndId selectedActivityUserTypeAndId, bool reminder, ReminderType reminderType, double reminderTime, bool closed, RecurrencePattern recurrencePattern, int previousActivityNumber, List<UdfUpdateRequest> udfUpdateRequests, List<UdfValue> udfValues, string linkedDocType, string linkedDocEntry, string linkedDocNum)
		{
			DataBase = database;
			ActivityCode = activityCode;
			CardName = cardName;
			CardCode = cardCode;
			ContactCode = contactCode;
			Activity = activity;
			Type = type;
			Subject = subject;
			Remarks = remarks;
			StartDate = startDate;
			EndDate = endDate;
			StartTime = startTime;
			EndTime = endTime;
			Content = content;
			SelectedActivityUserTypeAndId = selectedActivityUserTypeAndId;
			Reminder = reminder;
			ReminderType = reminderType;
			ReminderTime = reminderTime;
			Closed = closed;
			RecurrencePattern = recurrencePattern;
			PreviousActivityNumber = previousActivityNumber;
			UdfUpdateRequests = udfUpdateRequests;
			UdfValues = udfValues;
			LinkedDocType = linkedDocType;
			LinkedDocEntry = linkedDocEntry;
			LinkedDocNum = linkedDocNum;
		}
		
		public ActivityTransportObject()
		{
		}
		
		/// <summary>
		/// activitySubjectTypeDescription is used as a composite format string: {0} receives
		/// activitySubjectText, {1} a newline and {2} activityTypeText, and Content is appended
		/// after the formatted text.
		/// </summary>
		public AppointmentModel GetAsAppointmentModel(string activitySubjectTypeDescription, string activitySubjectText, string activityTypeText)
		{
			var subject = $"{CardName}: {Remarks}";
			var body = string.Format(activitySubjectTypeDescription, activitySubjectText, System.Environment.NewLine, activityTypeText);
			body = body + Content;
			// Only the calendar day of StartDate and the hour and minute of StartTime are used,
			// and seconds are dropped; for example, a StartTime of 14:45:30 gives 14:45 on
			// StartDate's day. The end time is built the same way.
			var startTime = StartDate.Date.AddHours(StartTime.Hour).AddMinutes(StartTime.Minute);
			var endTime = EndDate.Date.AddHours(EndTime.Hour).AddMinutes(EndTime.Minute);

			// Stays null when Reminder is false. Convert.ToInt32 rounds to the nearest integer,
			// with halves going to even, so 1.5 hours gives 90, 2 days gives 2880 and 0.5 minutes
			// gives 0.
			int? reminderTimeInMinutes = null;
			if (Reminder)
			{
				switch (ReminderType)
				{
					case ReminderType.Minutes:
						reminderTimeInMinutes = System.Convert.ToInt32(ReminderTime);
						break;
					case ReminderType.Hours:
						reminderTimeInMinutes = System.Convert.ToInt32(ReminderTime * 60);
						break;
					case ReminderType.Days:
						reminderTimeInMinutes = System.Convert.ToInt32(ReminderTime * 24 * 60);
						break;
					// Any ReminderType other than the three handled values throws, but only when
					// Reminder is set.
					default:
						throw new System.ArgumentOutOfRangeException();
				}
			}

			return new AppointmentModel(subject, body, startTime, endTime, reminderTimeInMinutes);
		}
    }
}
