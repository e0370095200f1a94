/*
 * Reply to a server subscription, with a status and error text that only the constructor can set.
 */
namespace Connector.Web.Shared.Model
{
    public class ResponseSubscribeAsServer
    {
        public ServerResponseStatus ServerResponseStatus { get; private set; }
        public string Error { get; private set; }

        public ResponseSubscribeAsServer(ServerResponseStatus serverResponseStatus, string error)
        {
            this.ServerResponseStatus = serverResponseStatus;
            this.Error = error;
        }
    }
}
