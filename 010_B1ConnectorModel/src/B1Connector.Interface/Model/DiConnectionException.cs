using System;
using System.Runtime.Serialization;
using B1Connector.Interface.Interface;

namespace B1Connector.Interface.Model
{
    /// <summary>
    /// Exception that can be raised when a DiApi method is call
    /// </summary>
    [Serializable]
    public class DiConnectionException : Exception, IDiConnectionException
    {
        /// <summary>
        /// Error code associated to the exception (from DiApi)
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Description of the exception
        /// </summary>
        public String Description { get; set; }

        /// <summary>
        /// Constructor of DiConnectionException that automatically add the ErrorCode, the description of the exception to the Data property
        /// </summary> 
        /// <param name="errorCode">Error code associated to the exception</param>
        /// <param name="description">Message associated to the exception</param>
        public DiConnectionException(string description, int errorCode)
            : base(errorCode + " : " + description)
        {
            // The message puts the code first: ("Not found", -2028) gives "-2028 : Not found", and
            // a null description gives "-2028 : ".
            ErrorCode = errorCode;
            Description = description;
            // The code and description are copied into Data because Exception serializes its Data
            // dictionary, while this class writes no fields of its own.
            Data.Add("ErrorCode", errorCode);
            Data.Add("Description", description);
        }

        /// <summary>
        /// Instantiates the exception when an object T is send to a service
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        private DiConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
