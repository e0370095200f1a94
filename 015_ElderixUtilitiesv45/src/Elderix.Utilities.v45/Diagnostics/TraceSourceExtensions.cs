/*
 * Extension methods on TraceSource that write Error, Warning, Information and Verbose events, all
 * with event id 0. Many overloads take an expression over a TInstance member and prefix the text
 * with the name StaticReflection.GetMemberName derives from it. Request overloads add the request
 * object serialized to XML and flattened to one line, and the exception overloads write a details
 * report from ElderixErrorHandler. Timing helpers write paired Start and Stop lines stamped by
 * DateTimeToString, either around a delegate or across separate Start and Stop calls that share
 * the returned start time.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using Elderix.Utilities.v45.ErrorHandling;
using Elderix.Utilities.Reflection;
using Elderix.Utilities.Serialization;

namespace Elderix.Utilities.v45.Diagnostics
{
    public static class TraceSourceExtensions
    {
        /// <summary>
        /// Custom format: H is the hour without a leading zero, fff the milliseconds, and ':' the
        /// current culture's time separator; 14:05:09.123 gives 14:05:09-123.
        /// </summary>
        private const string TimeFormatString = "H:mm:ss-fff";

        /// <summary>
        /// Shared by the Start and Stop messages so both timestamps read alike.
        /// </summary>
        public static string DateTimeToString(DateTime value)
        {
            return value.ToString(TimeFormatString);
        }

        /// <summary>
        /// Writes the text as is at Error level; it is not treated as a format string.
        /// </summary>
        public static void TraceError(this TraceSource traceSource, string message)
        {
            traceSource.TraceEvent(TraceEventType.Error, default(int), message);
        }

        /// <summary>
        /// Format and args go unexpanded to TraceEvent's own format overload.
        /// </summary>
        public static void TraceError(this TraceSource traceSource, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Error, default(int), format, args);
        }

        /// <summary>
        /// Writes 'name: message', with the name taken from the expression. The string is built
        /// before TraceEvent runs, so the reflection and formatting cost is paid even when the
        /// source's switch filters Error out.
        /// </summary>
        public static void TraceError<TInstance>(this TraceSource traceSource,
            Expression<Func<TInstance, object>> methodExpression, string message)
        {
            traceSource.TraceEvent(TraceEventType.Error, default(int),
                string.Format("{0}: {1}", StaticReflection.GetMemberName(methodExpression, true), message));
        }

        /// <summary>
        /// format and args are expanded here with string.Format, so a null format throws before
        /// anything is traced.
        /// </summary>
        public static void TraceError<TInstance>(this TraceSource traceSource,
            Expression<Func<TInstance, object>> methodExpression, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Error, default(int),
                string.Format("{0}: {1}", StaticReflection.GetMemberName(methodExpression, true), string.Format(format, args)));
        }

        /// <summary>
        /// Same as the Func overload, for expressions over members that return void.
        /// </summary>
        public static void TraceError<TInstance>(this TraceSource traceSource,
            Expression<Action<TInstance>> methodExpression, string message)
        {
            traceSource.TraceEvent(TraceEventType.Error, default(int),
                string.Format("{0}: {1}", StaticReflection.GetMemberName(methodExpression, true), message));
        }

        public static void TraceError<TInstance>(this TraceSource traceSource,
            Expression<Action<TInstance>> methodExpression, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Error, default(int),
                string.Format("{0}: {1}", StaticReflection.GetMemberName(methodExpression, true), string.Format(format, args)));
        }

        /// <summary>
        /// Delegates to the overload below with no instance.
        /// </summary>
        public static void TraceError(this TraceSource traceSource, Exception exception)
        {
            traceSource.TraceError(exception, null);
        }

        public static void TraceError(this TraceSource traceSource, Exception exception, object instance)
        {
            // A null exception writes nothing.
            if (exception == null)
            {
                return;
            }

            // GetDetails builds the report from the exception and instance; its ToString is
            // written as one Error event through TraceError(string).
            var details = ElderixErrorHandler.GetDetails(null, null, exception, instance);
            traceSource.TraceError(details.ToString());
        }

        public static void TraceError(this TraceSource traceSource, Exception exception, object instance, string messageOrFormat, params object[] args)
        {
            if (exception == null)
            {
                return;
            }

            // messageOrFormat is expanded with args only after the null-exception check and must
            // not be null, since String.Format throws on a null format; the result goes to
            // GetDetails with the exception.
            var message = String.Format(messageOrFormat, args);
            var details = ElderixErrorHandler.GetDetails(null, message, exception, instance);
            traceSource.TraceError(details.ToString());
        }

        /// <summary>
        /// Writes only the member name at Information level.
        /// </summary>
        public static void TraceInformation<TInstance>(this TraceSource traceSource,
            Expression<Func<TInstance, object>> methodExpression)
        {
            traceSource.TraceEvent(TraceEventType.Information, default(int),
                StaticReflection.GetMemberName(methodExpression, true));
        }

        public static void TraceInformation<TInstance>(this TraceSource traceSource,
            Expression<Func<TInstance, object>> methodExpression, string message)
        {
            traceSource.TraceEvent(TraceEventType.Information, default(int),
                string.Format("{0}: {1}", StaticReflection.GetMemberName(methodExpression, true), message));
        }

        public static void TraceInformation<TInstance>(this TraceSource traceSource,
            Expression<Func<TInstance, object>> methodExpression, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Information, default(int),
                string.Format("{0}: {1}", StaticReflection.GetMemberName(methodExpression, true), string.Format(format, args)));
        }

        public static void TraceInformation<TInstance>(this TraceSource traceSource,
            Expression<Action<TInstance>> methodExpression)
        {
            traceSource.TraceEvent(TraceEventType.Information, default(int),
                StaticReflection.GetMemberName(methodExpression, true));
        }

        public static void TraceInformation<TInstance>(this TraceSource traceSource,
            Expression<Action<TInstance>> methodExpression, string message)
        {
            traceSource.TraceEvent(TraceEventType.Information, default(int),
                string.Format("{0}: {1}", StaticReflection.GetMemberName(methodExpression, true), message));
        }

        public static void TraceInformation<TInstance>(this TraceSource traceSource,
            Expression<Action<TInstance>> methodExpression, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Information, default(int),
                string.Format("{0}: {1}", StaticReflection.GetMemberName(methodExpression, true), string.Format(format, args)));
        }

        /// <summary>
        /// Despite its name, this writes at Verbose level, so it shows only when the switch admits
        /// Verbose. Only the type's short Name is written, without namespace.
        /// </summary>
        public static void TraceInformationObjectCreated(this TraceSource traceSource, Type type)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, default(int),
                string.Format("Created: {0}", type.Name));
        }

        /// <summary>
        /// Serializes the request with XmlSerializationHelper.ToXml and flattens the XML to one
        /// line with ', ' as separator. It writes through TraceSource's own
        /// TraceInformation(string) instance method, which logs at Information level.
        /// </summary>
        public static void TraceInformationRequest<TInstance, TRequestInstance>(
            this TraceSource traceSource, Expression<Func<TInstance, object>> methodExpression,
            TRequestInstance requestInstance)
        {
            traceSource.TraceInformation(string.Format("{0}: Request: {1}",
                StaticReflection.GetMemberName(methodExpression, true),
                XmlHelper.FlattenXmlAsString(XmlSerializationHelper.ToXml(requestInstance), ", ")));
        }

        /// <summary>
        /// Same, with the message appended after '; Message: '.
        /// </summary>
        public static void TraceInformationRequest<TInstance, TRequestInstance>(
            this TraceSource traceSource, Expression<Func<TInstance, object>> methodExpression,
            TRequestInstance requestInstance, string message)
        {
            traceSource.TraceInformation(string.Format("{0}: Request: {1}; Message: {2}",
                StaticReflection.GetMemberName(methodExpression, true),
                XmlHelper.FlattenXmlAsString(XmlSerializationHelper.ToXml(requestInstance), ", "),
                message));
        }

        /// <summary>
        /// Writes a Start line, runs the action, then writes the Stop line in finally, so a Stop
        /// line with elapsed time appears even when the action throws; the exception still
        /// propagates.
        /// </summary>
        public static void TraceInformationTime(this TraceSource traceSource, string message,
            Action action)
        {
            var start = traceSource.TraceInformationTimeStart(message);
            try
            {
                action.Invoke();
            }
            finally
            {
                traceSource.TraceInformationTimeStop(start, message);
            }
        }

        /// <summary>
        /// Same pattern for a result; the value from func is returned after the Stop line is
        /// written.
        /// </summary>
        public static T TraceInformationTime<T>(this TraceSource traceSource, string message,
            Func<T> func)
        {
            var start = traceSource.TraceInformationTimeStart(message);
            try
            {
                return func.Invoke();
            }
            finally
            {
                traceSource.TraceInformationTimeStop(start, message);
            }
        }

        /// <summary>
        /// Returns the start time so the caller can pass it to TraceInformationTimeStop with the
        /// same message, pairing the two lines.
        /// </summary>
        public static DateTime TraceInformationTimeStart(this TraceSource traceSource, string message)
        {
            // DateTime.Now is local wall-clock time; the elapsed value in the Stop line is the
            // difference of two such readings.
            var start = DateTime.Now;
            traceSource.TraceEvent(TraceEventType.Information, default(int),
                string.Format("Start ({0}): {1}", DateTimeToString(start), message));
            return start;
        }

        /// <summary>
        /// Like TraceInformationTimeStart, but tags the line with a new GUID string and returns a
        /// TraceToken carrying that id, the message, the start time and the source.
        /// </summary>
        public static TraceToken TraceInformationTimeStartWithToken(this TraceSource traceSource, string message)
        {
            var start = DateTime.Now;
            var idToken = Guid.NewGuid().ToString();

            traceSource.TraceEvent(TraceEventType.Information, default(int),
                    string.Format("{0} (Start {1} [{2}])", message, DateTimeToString(start), idToken));

            return new TraceToken(idToken, message, start, traceSource);
        }

        /// <summary>
        /// Elapsed time is end minus start as a TimeSpan in its default form; starting at
        /// 9:00:00-000 and ending at 9:00:01-500 writes 'Stop (9:00:01-500/00:00:01.5000000):
        /// message'.
        /// </summary>
        public static void TraceInformationTimeStop(this TraceSource traceSource, DateTime start, string message)
        {
            var end = DateTime.Now;
            traceSource.TraceEvent(TraceEventType.Information, default(int),
                string.Format("Stop ({0}/{1}): {2}", DateTimeToString(end), end.Subtract(start), message));
        }

        /// <summary>
        /// Error-level counterpart of TraceInformationRequest, written through TraceError(string).
        /// </summary>
        public static void TraceRequestError<TInstance, TRequestInstance>(
            this TraceSource traceSource, Expression<Func<TInstance, object>> methodExpression,
            TRequestInstance requestInstance, string message)
        {
            traceSource.TraceError(string.Format(
                "{0}: Request: {1}; Message: {2}",
                StaticReflection.GetMemberName(methodExpression, true),
                XmlHelper.FlattenXmlAsString(XmlSerializationHelper.ToXml(requestInstance), ", "),
                message));
        }

        /// <summary>
        /// Verbose variants follow the Information ones: the bare member name, a prefixed message,
        /// or a prefixed message formatted here.
        /// </summary>
        public static void TraceVerbose<TInstance>(this TraceSource traceSource,
            Expression<Func<TInstance, object>> methodExpression)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, default(int),
                StaticReflection.GetMemberName(methodExpression, true));
        }

        /// <summary>
        /// Message-only overloads skip reflection and pass the text straight to TraceEvent.
        /// </summary>
        public static void TraceVerbose(this TraceSource traceSource, string message)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, default(int), message);
        }

        public static void TraceVerbose(this TraceSource traceSource, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, default(int), format, args);
        }

        public static void TraceVerbose<TInstance>(this TraceSource traceSource,
            Expression<Func<TInstance, object>> methodExpression, string message)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, default(int),
                string.Format("{0}: {1}", StaticReflection.GetMemberName(methodExpression, true), message));
        }

        public static void TraceVerbose<TInstance>(this TraceSource traceSource,
            Expression<Func<TInstance, object>> methodExpression, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, default(int),
                string.Format("{0}: {1}", StaticReflection.GetMemberName(methodExpression, true), string.Format(format, args)));
        }

        /// <summary>
        /// Warning variants mirror the Error and Verbose ones.
        /// </summary>
        public static void TraceWarning(this TraceSource traceSource, string message)
        {
            traceSource.TraceEvent(TraceEventType.Warning, default(int), message);
        }

        public static void TraceWarning(this TraceSource traceSource, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Warning, default(int), format, args);
        }

        public static void TraceWarning<TInstance>(this TraceSource traceSource,
            Expression<Func<TInstance, object>> methodExpression)
        {
            traceSource.TraceEvent(TraceEventType.Warning, default(int), StaticReflection.GetMemberName(methodExpression, true));
        }

        public static void TraceWarning<TInstance>(this TraceSource traceSource,
            Expression<Func<TInstance, object>> methodExpression, string message)
        {
            traceSource.TraceEvent(TraceEventType.Warning, default(int),
                string.Format("{0}: {1}", StaticReflection.GetMemberName(methodExpression, true), message));
        }

        public static void TraceWarning<TInstance>(this TraceSource traceSource,
            Expression<Func<TInstance, object>> methodExpression, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Warning, default(int),
                string.Format("{0}: {1}", StaticReflection.GetMemberName(methodExpression, true), string.Format(format, args)));
        }

        /// <summary>
        /// Warning-level request trace, written through TraceWarning(string).
        /// </summary>
        public static void TraceWarningRequest<TInstance, TRequestInstance>(
            this TraceSource traceSource, Expression<Func<TInstance, object>> methodExpression,
            TRequestInstance requestInstance, string message)
        {
            traceSource.TraceWarning(string.Format(
                "{0}: Request: {1}; Message: {2}",
                StaticReflection.GetMemberName(methodExpression, true),
                XmlHelper.FlattenXmlAsString(XmlSerializationHelper.ToXml(requestInstance), ", "),
                message));
        }
    }
}
