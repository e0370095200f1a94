/*
 * Turns JSON text back into wrapper objects, the reverse of the serialization done in
 * RequestController.
 */
using Newtonsoft.Json;
using Connector.Web.Shared.Model;

namespace Connector.Web.Shared.Control
{
    public class ResponseController
    {
        public static ResponseWrapper GetRequestFromString(string request)
        {
            return JsonConvert.DeserializeObject<ResponseWrapper>(request);
        }

        public static RequestWrapper GetRequestWrapperFromHeaderPacket(HeaderPacket request)
        {
            // Reads only the packet's Data string, which holds the RequestWrapper JSON.
            return JsonConvert.DeserializeObject<RequestWrapper>(request.Data);
        }
    }
}
