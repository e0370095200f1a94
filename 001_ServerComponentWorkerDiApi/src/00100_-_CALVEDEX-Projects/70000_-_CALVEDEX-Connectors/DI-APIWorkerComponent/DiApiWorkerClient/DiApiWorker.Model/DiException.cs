using System;
using System.Runtime.Serialization;

namespace ServerComponent.Worker.DiApi.Model
{
    /// <summary>
    /// Holds a message only. DiService has no catch for it, so it reaches clients as a
    /// DiApiWorkerFault with code "-1".
    /// </summary>
    [Serializable]
    public class DiException : Exception
    {
        public DiException(string message) :
            base(message)
        { }

        // Constructor needed for serialization 
        // when exception is propagated from a remoting server to the client.
        protected DiException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
