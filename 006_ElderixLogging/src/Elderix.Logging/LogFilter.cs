/*
 * Criteria for Log.GetEntries(LogFilter); the constructor sets every value to its neutral state,
 * so a new filter returns all entries.
 */
using System;


namespace Elderix.Logging
{
	public class LogFilter
	{
		public LogFilter()
		{
			IncludeEventTypeError = true;
			IncludeEventTypeInformation = true;
			IncludeEventTypeUnknown = true;
			IncludeEventTypeWarning = true;
			IncludeNoValueDatabaseEntries = true;
			IncludeNoValueSourceEntries = true;
			IncludeNoValueUserEntries = true;
			Source = string.Empty;
			User = string.Empty;
			// -1 means any event id or category; since WriteEntry writes 0 by default, setting 0
			// keeps the entries written with the default.
			EventId = -1;
			Date = DateTime.MinValue;
			Database = string.Empty;
			Category = -1;
		}

		public bool IncludeEventTypeError { get; set; }
		public bool IncludeEventTypeWarning { get; set; }
		public bool IncludeEventTypeInformation { get; set; }
		public bool IncludeEventTypeUnknown { get; set; }
		public DateTime Date { get; set; }
		public string User { get; set; }
		public string Database { get; set; }
		public string Source { get; set; }
		public int EventId { get; set; }
		public int Category { get; set; }
 		/// <summary>
 		/// When a User, Database or Source criterion is set, these decide whether entries with an
 		/// empty value for it still pass.
 		/// </summary>
 		public bool IncludeNoValueUserEntries { get; set; }
 		public bool IncludeNoValueDatabaseEntries { get; set; }
 		public bool IncludeNoValueSourceEntries { get; set; }
	}
}
