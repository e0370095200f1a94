using System;
using System.Runtime.Serialization;
using ServerComponent.Worker.DiApi.Interface;

namespace ServerComponent.Worker.DiApi.Model
{
    /// <summary>
    /// Carries the DI error code, which DiService copies into DiConnectionFault along with the
    /// database name.
    /// </summary>
    [Serializable]
    public class DiConnectionException : Exception, IDiConnectionException
    {
        public string ErrorCode { get; set; }

        public DiConnectionException(string message, string errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        // Constructor needed for serialization 
        // when exception is propagated from a remoting server to the client.
        private DiConnectionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
