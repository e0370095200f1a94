/*
 * Names the elements and attributes of the log file: a root Events element with a LogName
 * attribute, holding Event elements whose attributes carry date, time, type, source, event id,
 * category, user and database, each with a Message child containing the text.
 */
using System;


namespace Elderix.Logging
{
	public struct LogXmlStructure
	{
		public struct Events
		{
			public const string Uid = "Events";
			public const string AttLogName = "LogName";

			public struct Event
			{
				public const string Uid = "Event";
				public const string AttDate = "Date";
				public const string AttTime = "Time";
				public const string AttType = "Type";
				public const string AttSource = "Source";
				public const string AttEventId = "EventId";
				public const string AttCategory = "Category";
				public const string AttUser = "User";
				public const string AttDatabase = "Database";

				public struct Message
				{
					public const string Uid = "Message";
				}
			}
		}
	}

}
