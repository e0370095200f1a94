/*
 * Body sent after the SERVER_LOCALLAN command; it carries only the API key.
 */
namespace Connector.Web.Shared.Model
{
    public class RequestCanUseLocalLan
    {
        public string ApiKey { get; private set; }

        public RequestCanUseLocalLan(string apiKey)
        {
            this.ApiKey = apiKey;
        }
    }
}
