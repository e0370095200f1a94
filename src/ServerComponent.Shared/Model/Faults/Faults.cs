using System.Runtime.Serialization;

namespace ServerComponent.Shared.Model.Faults
{
    /// <summary>The DI API worker could not connect to a company.</summary>
    [DataContract]
    public class DiConnectionFault
    {
        public DiConnectionFault(string error, string stackTrace, string errorCode, string database)
        {
            Error = error;
            StackTrace = stackTrace;
            ErrorCode = errorCode;
            Database = database;
        }

        [DataMember]
        public string Error { get; set; }
        [DataMember]
        public string StackTrace { get; set; }
        [DataMember]
        public string ErrorCode { get; set; }
        [DataMember]
        public string Database { get; set; }
    }

    /// <summary>A DI API call failed in the worker.</summary>
    [DataContract]
    public class DiApiWorkerFault
    {
        public DiApiWorkerFault(string message, string stackTrace, string errorCode, string database)
        {
            Message = message;
            StackTrace = stackTrace;
            ErrorCode = errorCode;
            Database = database;
        }

        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string StackTrace { get; set; }
        [DataMember]
        public string ErrorCode { get; set; }
        [DataMember]
        public string Database { get; set; }
        /// <summary>What to send back to the client when the error is not fatal.</summary>
        [DataMember]
        public object DataIfNotFatal { get; set; }
    }

    /// <summary>The worker could not create its metadata (user tables and fields).</summary>
    [DataContract]
    public class MetadataFault
    {
        public MetadataFault(string message, string stackTrace, string errorCode, string metadataObject)
        {
            Message = message;
            StackTrace = stackTrace;
            ErrorCode = errorCode;
            MetadataObject = metadataObject;
        }

        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string StackTrace { get; set; }
        [DataMember]
        public string ErrorCode { get; set; }
        [DataMember]
        public string MetadataObject { get; set; }
    }
}
