/*
 * Sends the portal calls as JSON POSTs. Each Http...Controller class hands an object and a
 * relative api path to PortalController.Post. Post resolves the path against BaseAddress, sends
 * the object as JSON and reads the reply into ApiResultViewModel. BaseAddress is worked out again
 * on each call. The login and database calls return IsValid and pass ErrorMessage out, while the
 * version and licence calls drop the reply.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using ServerComponent.Shared.Model;

namespace ServerComponent.Shared.Control
{
    /// <summary>
    /// The vendor portal's HTTP calls: a JSON POST to one base address, which a file beside
    /// OVERRIDDEN_CRMFO_CLOUD_URL.txt can override, as the cloud address is.
    /// </summary>
    internal static class PortalController
    {
        /// <summary>
        /// Used when ReadOverride gives null.
        /// </summary>
        public const string PortalUrl = "https://portal.supplier.example/";
        public const string OverrideFileName = "OVERRIDDEN_CRMFO_PORTAL_URL.txt";

        public static string BaseAddress
        {
            get
            {
                var address = SettingsFile.ReadOverride(OverrideFileName) ?? PortalUrl;
                return address.EndsWith("/") ? address : address + "/";
            }
        }

        public static ApiResultViewModel Post(string path, object body)
        {
            // An override that is not an absolute address makes this throw UriFormatException.
            var request = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(BaseAddress), path));
            request.Method = "POST";
            request.ContentType = "application/json; charset=utf-8";
            // HttpWebRequest applies this timeout to both GetRequestStream and GetResponse.
            request.Timeout = 30 * 1000;
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            // The request stream has to be closed before GetResponse, and the using block ensures
            // that.
            using (var stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            // A non-success HTTP status throws WebException here, so it reaches callers as an
            // exception, not as IsValid false.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // An empty or "null" body deserializes to null, so callers get a new
                // ApiResultViewModel instead.
                return JsonConvert.DeserializeObject<ApiResultViewModel>(reader.ReadToEnd()) ?? new ApiResultViewModel();
            }
        }
    }

    public static class HttpLoginController
    {
        public static bool IsValidLogin(string username, string password, string apiKey, out string errorMessage)
        {
            // The anonymous property names become the JSON field names. ErrorMessage is passed out
            // even when IsValid is true.
            var result = PortalController.Post("api/Login", new { Username = username, Password = password, ApiKey = apiKey });
            errorMessage = result.ErrorMessage;
            return result.IsValid;
        }
    }

    public static class HttpVersionController
    {
        public static void UpdateServerVersion(ApiUpdateServerVersionViewModel model)
        {
            // The reply is ignored, so only an exception shows that the call failed.
            PortalController.Post("api/ServerVersion", model);
        }
    }

    public static class HttpLicenseActivityController
    {
        public static void UpdateLicenseActivity(string apiKey, string version, string ipAddress, string machineName)
        {
            // The reply is ignored here as well.
            PortalController.Post("api/LicenseActivity", new { ApiKey = apiKey, Version = version, IpAddress = ipAddress, MachineName = machineName });
        }
    }

    public static class ApiDatabaseController
    {
        public static bool UpdateDatabases(ApiUpdateDatabaseViewModel model, out string errorMessage)
        {
            var result = PortalController.Post("api/Databases", model);
            errorMessage = result.ErrorMessage;
            return result.IsValid;
        }
    }
}
