/*
 * Wraps already-serialized request text in a HeaderPacket, filling the identity fields and the
 * login list from the caller and always marking the packet as a success.
 */
using System.Collections.Generic;
using Connector.Web.Shared.Model;

namespace Connector.Web.Shared.Control
{
    public class HeaderPacketController
    {
        public static HeaderPacket GetHeaderPacket(string apiKey, int version, string productId, string userInformation, string clientConnectionId, string request, List<LoginInformation> loginInformation)
        {
            // The status is fixed to Success and Error to an empty string, so this path never
            // builds an error packet.
            return new HeaderPacket(apiKey, version, productId, userInformation, clientConnectionId, ServerResponseStatus.Success, string.Empty, request, loginInformation);
        }
    }
}
