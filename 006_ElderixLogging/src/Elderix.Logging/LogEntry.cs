/*
 * Holds one parsed log entry and defines its sort order for the collection returned by
 * Log.GetEntries. Id is the entry's position in the file, used to order entries stamped with the
 * same minute.
 */
using System;


namespace Elderix.Logging
{
	public class LogEntry : IComparable<LogEntry>
	{
		internal LogEntry(int id, DateTime dateTime, string source, string message, LogEntryType type, int eventId, int category, string user, string database)
		{
			Id = id;
			Source = source;
			Message = message;
			Type = type;
			EventId = eventId;
			Category = category;
			DateTime = dateTime;
			Database = database;
			User = user;
		}


		public int Id { get; set; }
		public string User { get; set; }
		public string Database { get; set; }
		public string Source { get; set; }
		public string Message { get; private set; }
		public LogEntryType Type { get; private set; }
		public int EventId { get; private set; }
		public int Category { get; private set; }
		public DateTime DateTime { get; private set; }

		public override string ToString()
		{
			return DateTime.ToString("yyyy-MM-dd | HH:mm") + " | " + Type + " | " + Message;
		}

		/// <summary>
		/// Both comparisons are negated, giving descending order: an entry at 10:05 sorts before
		/// one at 10:04, and at equal times Id 7 sorts before Id 3.
		/// </summary>
		public int CompareTo(LogEntry other)
		{
			return DateTime == other.DateTime ? -Id.CompareTo(other.Id) : -DateTime.CompareTo(other.DateTime);
		}
	}
}
