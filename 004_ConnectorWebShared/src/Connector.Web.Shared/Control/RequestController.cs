/*
 * Serializes a RequestWrapper or ResponseWrapper to JSON and places that string in
 * HeaderPacket.Data through HeaderPacketController, so the wrapper travels as a JSON string inside
 * the packet's own JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Connector.Web.Shared.Model;

namespace Connector.Web.Shared.Control
{
    public class RequestController
    {
        /// <summary>
        /// Callers pass clientConnectionId before userInformation, while GetHeaderPacket takes them
        /// in the opposite order; the call below reorders them by name.
        /// </summary>
        public static HeaderPacket GetServerRequest(string key, int version, string productId, string clientConnectionId, string userInformation, RequestWrapper requestWrapper, List<LoginInformation> loginInformation)
        {
            var json = JsonConvert.SerializeObject(requestWrapper);
            return HeaderPacketController.GetHeaderPacket(key, version, productId, userInformation, clientConnectionId, json, loginInformation);
        }

        /// <summary>
        /// Same as GetServerRequest but for a ResponseWrapper; every packet still gets status
        /// Success.
        /// </summary>
        public static HeaderPacket GetServerResponse(string key, int version, string productId, string clientConnectionId, string userInformation, ResponseWrapper requestWrapper, List<LoginInformation> loginInformation)
        {
            var json = JsonConvert.SerializeObject(requestWrapper);
            return HeaderPacketController.GetHeaderPacket(key, version, productId, userInformation, clientConnectionId, json, loginInformation);
        }
    }
}
