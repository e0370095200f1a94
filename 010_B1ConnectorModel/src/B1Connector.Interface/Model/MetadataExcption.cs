using System;
using System.Runtime.Serialization;
using B1Connector.Interface.Interface;

namespace B1Connector.Interface.Model
{
    /// <summary>
    /// Exception that can be raised when a DiApi method is call
    /// </summary>
    [Serializable]
    public class MetadataExecption : Exception, IMetaDataExepction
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
        /// Name of the metadata object
        /// </summary>
        public String MetadataObject { get; set; }

        /// <summary>
        /// Constructor of MetadataExecption that sets the ErrorCode, the description of the exception and the MetadataObject
        /// </summary>
        /// <param name="errorCode">Error code associated to the exception (from DiApi)</param>
        /// <param name="description">Description of the exception</param>
        /// <param name="metadataObject">Name of the metadata object</param> 
        public MetadataExecption(string description, int errorCode, string metadataObject)
            : base(description + " - " + metadataObject)
        {
            // The message joins description and object name: ("Already exists", 5, "OCRD") gives
            // "Already exists - OCRD". The error code is not part of the message.
            ErrorCode = errorCode;
            Description = description;
            MetadataObject = metadataObject;
        }

        /// <summary>
        /// Instantiates the exception when an object T is send to a service
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        protected MetadataExecption(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Keys must match those written in GetObjectData exactly. GetInt32 and GetString throw
            // SerializationException when a key is absent, so renaming one side breaks
            // deserialization.
            ErrorCode = info.GetInt32("ErrorCode");
            Description = info.GetString("Description");
            MetadataObject = info.GetString("MetadataObject");
        }

        /// <summary>
        /// Writes the exception data when the exception is sent to a service
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call writes Message and the other Exception state. The three keys added
            // after it must not clash with the names Exception already uses.
            base.GetObjectData(info, context);
            info.AddValue("ErrorCode", ErrorCode);
            info.AddValue("Description", Description);
            info.AddValue("MetadataObject", MetadataObject);
        }
    }
}
