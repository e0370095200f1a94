using System;
using System.Runtime.Serialization;

namespace ServerComponent.Shared.Model
{
    /// <summary>
    /// Server exception
    /// </summary>
    public class ServerException : Exception
    {
        /// <summary>
        /// Error code
        /// </summary>
        public String ErrorCode { get; set; }

        /// <summary>
        /// Description code
        /// </summary>
        public String Description { get; set; }

        /// <summary>
        /// Database code
        /// </summary>
        public String Database { get; set; }

        /// <summary>
        /// Constructor of ServerException that sets the ErrorCode, the description of the exception and the Database
        /// </summary>
        /// <param name="errorCode">Error code associated to the exception</param>
        /// <param name="description">Message associated to the exception</param> 
        /// <param name="database">Database of the error</param>
        public ServerException(string description, String errorCode, String database)
            : base(errorCode + " : " + description)
        {
            // Unlike the DiApi exceptions, ErrorCode is a string here. ("Timeout", "E1", "DB1")
            // gives the message "E1 : Timeout"; Database is not part of the message. A null
            // errorCode gives " : Timeout".
            ErrorCode = errorCode;
            Description = description;
            Database = database;
        }

        /// <summary>
        /// Instantiates the exception when an object T is send to a service
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        private ServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
