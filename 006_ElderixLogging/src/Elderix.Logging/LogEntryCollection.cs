/*
 * Gives callers a read-only, indexable view of log entries, while only this assembly can create a
 * collection or add entries through InnerList.
 */
using System.Collections.Generic;


namespace Elderix.Logging
{

	public class LogEntryCollection
	{
		private readonly List<LogEntry> _innerList;


		internal LogEntryCollection()
		{
			_innerList = new List<LogEntry>();
		}


		public LogEntry this[int index]
		{
			get { return _innerList[index]; }
		}


		public int Count
		{
			get { return _innerList.Count; }
		}

		internal List<LogEntry> InnerList 
		{
			get { return _innerList; }
		}
	}
}
