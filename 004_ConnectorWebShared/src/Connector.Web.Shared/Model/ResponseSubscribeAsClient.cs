/*
 * Reply to a client subscription: a status and error, plus the local IPs, host name and port a
 * client can use to reach the server directly.
 */
using System.Collections.Generic;

namespace Connector.Web.Shared.Model
{
    public class ResponseSubscribeAsClient
    {
        public ServerResponseStatus ServerResponseStatus { get; set; }
        public string Error { get; set; }
        public List<string> LocalIps { get; set; } 
        public string LocalHostname { get; set; }
        /// <summary>
        /// The matching field in RequestSubscribeAsServer is named SelfHostPort, so JSON from one
        /// type does not fill this property in the other.
        /// </summary>
        public string LocalHostPort { get; set; }

        public ResponseSubscribeAsClient(ServerResponseStatus serverResponseStatus, string error, List<string> localIps, string localHostname, string localHostPort)
        {
            this.ServerResponseStatus = serverResponseStatus;
            this.Error = error;
            this.LocalIps = localIps;
            this.LocalHostname = localHostname;
            this.LocalHostPort = localHostPort;
        }
    }
}
