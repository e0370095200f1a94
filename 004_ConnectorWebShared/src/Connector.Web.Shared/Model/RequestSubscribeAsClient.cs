/*
 * Body sent after CLIENT_SUBSCRIBE; it carries only the API key.
 */
namespace Connector.Web.Shared.Model
{
    public class RequestSubscribeAsClient
    {
        public string ApiKey { get; private set; }

        public RequestSubscribeAsClient(string apiKey)
        {
            this.ApiKey = apiKey;
        }
    }
}
