/*
 * Collects an error's id, its message, the type of the object it came from and its exception into
 * an ElderixErrorDetails. The ToString of that class renders them as an Error XML element followed
 * by the serialized exception.
 */
namespace Elderix.Utilities.v45.ErrorHandling
{
    using System;
    using System.Xml.Linq;
    using Elderix.Utilities.v45.Diagnostics;

    /// <summary>
    /// Gives an error an id and describes it, with its exception, as XML for the trace log.
    /// </summary>
    public static class ElderixErrorHandler
    {
        public static ElderixErrorDetails GetDetails(string errorId, string message, Exception exception, object instance)
        {
            // Missing values are filled in: a null id gets a new GUID, and a null message takes
            // the exception's message. The instance is stored only as its full type name, or null
            // when no instance is given.
            return new ElderixErrorDetails
            {
                ErrorId = errorId ?? Guid.NewGuid().ToString(),
                Message = message ?? exception?.Message,
                Instance = instance?.GetType().FullName,
                Exception = exception
            };
        }
    }

    public class ElderixErrorDetails
    {
        public string ErrorId { get; set; }
        public string Message { get; set; }
        public string Instance { get; set; }
        public Exception Exception { get; set; }

        public override string ToString()
        {
            // The ErrorId and Message elements are always written, and each is empty when its
            // value is null.
            var error = new XElement("Error", new XElement("ErrorId", ErrorId), new XElement("Message", Message));
            if (Instance != null)
            {
                error.Add(new XElement("Instance", Instance));
            }
            // Concatenating an XElement with a string produces its XML text. The exception XML is
            // appended after the Error element rather than inside it.
            return error + (Exception == null ? string.Empty : SerializableException.SerializeExceptionToXml(Exception));
        }
    }
}
