/*
 * Exception type for server errors; each constructor passes its arguments straight to Exception.
 */
using System;

namespace Connector.Web.Shared.Model
{
    public class ServerError : Exception
    {
        public ServerError()
        {
        }

        public ServerError(string message) : base(message)
        {
        }

        public ServerError(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
