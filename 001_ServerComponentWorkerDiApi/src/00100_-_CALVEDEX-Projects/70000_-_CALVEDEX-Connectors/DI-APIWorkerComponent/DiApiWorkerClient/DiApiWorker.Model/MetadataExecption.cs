using System;
using System.Runtime.Serialization;
using ServerComponent.Worker.DiApi.Interface;

namespace ServerComponent.Worker.DiApi.Model
{
    /// <summary>
    /// DiService copies ErrorCode and MetadataObject into MetadataFault in TestConnection and
    /// RecreateMetadata.
    /// </summary>
    [Serializable]
    public class MetadataExecption : Exception, IMetaDataExepction
    {
        public MetadataExecption(string message, string errorCode, string metadataObject) : base(message)
        {
            ErrorCode = errorCode;
            MetadataObject = metadataObject;
        }
        public string ErrorCode { get; set; }

        public string MetadataObject { get; set; }

        // Constructor needed for serialization 
        // when exception is propagated from a remoting server to the client.
        protected MetadataExecption(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
