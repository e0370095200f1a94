/*
 * Provides a base for trace listeners that render each trace event as a TraceLog XML element.
 * GetElement builds that element from the event cache and the arguments, and adds each optional
 * attribute only when its value is present. The message is embedded as XML when it parses and as
 * plain text otherwise. ExecuteActionAndIgnoreAnyExceptions lets derived listeners run output code
 * without letting its failures escape.
 */
namespace Elderix.Utilities.v45.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.Xml.Linq;

    /// <summary>
    /// Base of the Elderix trace listeners: turns a trace event into a TraceLog element.
    /// </summary>
    public abstract class ElderixTraceListener : TraceListener
    {
        protected ElderixTraceListener(string name)
            : base(name)
        {
        }

        protected static void ExecuteActionAndIgnoreAnyExceptions(Action action)
        {
            try
            {
                action();
            }
            catch
            {
                // A trace listener never throws.
            }
        }

        protected static XElement GetElement(TraceEventCache eventCache, string source, string type, int id, string message, Guid relatedActivityId)
        {
            var element = new XElement("TraceLog",
                new XAttribute("Date", (eventCache?.DateTime.ToLocalTime() ?? DateTime.Now).ToString("o")),
                new XAttribute("Id", id));
            if (source != null)
            {
                element.Add(new XAttribute("Source", source));
            }
            if (type != null)
            {
                element.Add(new XAttribute("Type", type));
            }
            if (eventCache != null)
            {
                // Thread and process ids come only from the event cache, so both attributes are
                // missing when it is null.
                element.Add(new XAttribute("ThreadId", eventCache.ThreadId), new XAttribute("ProcessId", eventCache.ProcessId));
            }
            // An empty activity id means there is no related activity, so the attribute is left
            // out.
            if (relatedActivityId != Guid.Empty)
            {
                element.Add(new XAttribute("RelatedActivityId", relatedActivityId));
            }
            element.Add(GetMessageElement(message));
            return element;
        }

        private static XElement GetMessageElement(string message)
        {
            try
            {
                // Wrapping the message in a Message tag and parsing the result turns a message
                // that is itself XML into child elements instead of escaped text. For example,
                // <Order Id="1"/> becomes a child element.
                return XElement.Parse("<Message>" + message + "</Message>");
            }
            catch (System.Xml.XmlException)
            {
                // The message is not well-formed XML, for example because it holds a bare '<' or
                // '&'. It is kept as text, and XElement escapes it on output.
                return new XElement("Message", message);
            }
        }

        public override void Write(string message)
        {
            // Both single-argument writes forward to the two-argument WriteLine with a null
            // category, so Write adds no separate no-newline behaviour.
            WriteLine(message, null);
        }

        public override void WriteLine(string message)
        {
            WriteLine(message, null);
        }
    }
}
