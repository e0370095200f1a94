/*
 * Builds the text messages a client sends to subscribe or to ask about local LAN use: each one is
 * a command constant from DataStructs.Cloud followed directly by the JSON of a one-field request
 * object, with no separator between them.
 */
using Newtonsoft.Json;
using Connector.Web.Shared.Model;
using static Connector.Web.Shared.Model.DataStructs;

namespace Connector.Web.Shared.Control
{
    public static class ClientSubscribeController
    {
        public static string GetClientSubscribeRequest(string key)
        {
            var request = new RequestSubscribeAsClient(key);
            // With key "k1" the result is CLIENT_SUBSCRIBE{"ApiKey":"k1"}, so a reader must split
            // at the first '{'.
            string clientRequest = Cloud.ClientSubscribe + JsonConvert.SerializeObject(request);
            return clientRequest;
        }

        public static string GetCanRunLocalLanRequest(string key)
        {
            var request = new RequestCanUseLocalLan(key);
            string clientRequest = Cloud.CanUseLocalLan + JsonConvert.SerializeObject(request);
            return clientRequest;
        }
    }
}
