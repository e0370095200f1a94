/*
 * Contract for a log that writes typed entries, reads them back in full or through a filter,
 * clears itself and archives its contents.
 */
namespace Elderix.Logging
{
	public enum LogEntryType
	{
		Error,
		Information,
		Warning,
		Unknown = 999
	}

	public interface ILog
	{
		string Archive();
		void Clear();
		LogEntryCollection GetEntries();
		LogEntryCollection GetEntries(LogFilter filter);
		void WriteEntry(string message);
		void WriteEntry(string message, LogEntryType type);
		void WriteEntry(string message, LogEntryType type, int eventId);
		void WriteEntry(string message, LogEntryType type, int eventId, int category);
	}

}
