/*
 * The address data a server registers: an identifier, its local IP addresses, host name and
 * self-host port, with the port kept as a string.
 */
using System.Collections.Generic;

namespace Connector.Web.Shared.Model
{
    public class RequestSubscribeAsServer
    {
        public string UniqueGuid { get; set; }
        public List<string> LocalIps { get; set; }
        public string LocalHostname { get; set; }
        public string SelfHostPort { get; set; }

        /// <summary>
        /// There is no parameterless constructor, so a JSON reader must bind through this one by
        /// parameter name.
        /// </summary>
        public RequestSubscribeAsServer(string uniqueGuid, List<string> localIps, string localHostname, string selfHostPort)
        {
            this.UniqueGuid = uniqueGuid;
            this.LocalIps = localIps;
            this.LocalHostname = localHostname;
            this.SelfHostPort = selfHostPort;
        }
    }
}
