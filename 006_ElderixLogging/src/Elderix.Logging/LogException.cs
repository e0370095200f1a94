/*
 * Exception raised by the log for an invalid archive limit, failed file initialization and
 * unparsable log files, with the standard constructors including the serialization one.
 */
using System;
using System.Runtime.Serialization;


namespace Elderix.Logging
{
	public class LogException : Exception
	{
		public LogException() { }
		public LogException(string message) : base(message) { }
		public LogException(string message, Exception inner) : base(message, inner) { }

		protected LogException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
