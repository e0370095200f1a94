/*
 * Reads a subscription import file as JSON into a SubscriptionImport and refuses any result
 * without a non-blank ApiKey.
 */
using System.IO;
using Newtonsoft.Json;
using ServerComponent.Shared.Model;

namespace ServerComponent.Shared.Control
{
    public static class SubscriptionImportController
    {
        /// <summary>Reads a .sub file (JSON: ApiKey, Username, Name, ServerUrl, Product).</summary>
        public static SubscriptionImport ImportSubscription(string path)
        {
            var import = JsonConvert.DeserializeObject<SubscriptionImport>(File.ReadAllText(path));
            // The ?. sends a file that deserializes to null, such as the JSON literal null, to the
            // same exception as a missing key.
            if (string.IsNullOrWhiteSpace(import?.ApiKey))
            {
                throw new InvalidDataException("The subscription file has no ApiKey: " + path);
            }
            return import;
        }
    }
}
