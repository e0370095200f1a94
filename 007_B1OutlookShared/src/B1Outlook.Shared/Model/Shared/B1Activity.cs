/*
 * Holds an activity entry with its code, line number, action texts, details, name, added date,
 * start date and time, assigned user, recurrence pattern and content.
 */
using System;

namespace B1Outlook.Shared.Model.Shared
{
    public class B1Activity
    {
        public int ActivityCode { get; set; }
        public int LineNumber { get; set; }
        public string Action { get; set; }
        public string GetAction { get; set; }
        public string Details { get; set; }
        public string Name { get; set; }
        public DateTime ActivityAddedDate { get; set; }
        public DateTime ActivityStartDate { get; set; }
        public DateTime ActivityStartTime { get; set; }
        public SelectedActivityUserTypeAndId SelectedActivityUserTypeAndId { get; set; }
        public RecurrencePattern RecurrencePattern { get; set; }
        public string Content { get; set; }
        public int PreExisting { get; set; }

		/// <summary>
		/// Sets every property except GetAction and PreExisting, which stay null and 0 until
		/// assigned. Content is stored exactly as given, without the line-ending conversion that
		/// ActivityTransportObject applies.
		/// </summary>
		public B1Activity(int activityCode, int lineNumber, string action, string details, string name, DateTime activityAddedDate, DateTime activityStartDate, DateTime activityStartTime, SelectedActivityUserTypeAndId selectedActivityUserTypeAndId, RecurrencePattern recurrencePattern, string content)
		{
			ActivityCode = activityCode;
			LineNumber = lineNumber;
			Action = action;
			Details = details;
			Name = name;
			ActivityAddedDate = activityAddedDate;
			ActivityStartDate = activityStartDate;
			ActivityStartTime = activityStartTime;
			SelectedActivityUserTypeAndId = selectedActivityUserTypeAndId;
			RecurrencePattern = recurrencePattern;
			Content = content;
		}
		
		public B1Activity()
		{
		}
    }
}
