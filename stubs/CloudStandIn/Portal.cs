// Stand-in for the vendor's cloud (hub and portal): the portal's HTTP calls. All are POST with a JSON body
// and get a JSON reply {"IsValid":..,"ErrorMessage":..} (UTF-8); anything else is 404.
//   api/Login            {"Username","Password","ApiKey"}                    valid only for --user/--password and a non-empty ApiKey
//   api/ServerVersion    {"ApiKey","Version"}                                recorded and printed, always valid
//   api/LicenseActivity  {"ApiKey","Version","IpAddress","MachineName"}      printed (a report), never valid (a licence
//                                                                            server stand-in refuses every licence)
//   api/Databases        {"Username","Password","ApiKey","Databases":[{"Database","Company"}]}  valid as for Login

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudStandIn
{
    public class Portal
    {
        private readonly string _basePath;
        private readonly string _user;
        private readonly string _password;
        private readonly Dictionary<string, string> _serverVersions = new Dictionary<string, string>();

        public Portal(string basePath, string user, string password)
        {
            _basePath = basePath;
            _user = user;
            _password = password;
        }

        public bool Handles(string path)
        {
            return path.StartsWith(_basePath, StringComparison.OrdinalIgnoreCase);
        }

        public void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var call = request.Url.AbsolutePath.Substring(_basePath.Length).Trim('/').ToLowerInvariant();
            var known = call == "api/login" || call == "api/serverversion" || call == "api/licenseactivity" || call == "api/databases";
            if (request.HttpMethod != "POST" || !known)
            {
                Program.Log("portal: " + request.HttpMethod + " " + request.Url.AbsolutePath + " -> 404");
                Program.WriteText(context.Response, 404, "text/plain", "not found");
                return;
            }

            JObject body;
            try
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = JObject.Parse(reader.ReadToEnd());
                }
            }
            catch (JsonException ex)
            {
                Program.Log("portal: " + call + " with a body that is not a JSON object -> 400");
                Reply(context, 400, false, "The body is not a JSON object: " + ex.Message);
                return;
            }

            var apiKey = Field(body, "ApiKey");
            switch (call)
            {
                case "api/login":
                {
                    var reason = CheckSignIn(body);
                    Program.Log("portal: Login user " + Field(body, "Username") + ", ApiKey " + apiKey + " -> " + (reason == null ? "valid" : "refused: " + reason));
                    Reply(context, 200, reason == null, reason ?? string.Empty);
                    return;
                }

                case "api/serverversion":
                {
                    var version = Field(body, "Version");
                    lock (_serverVersions)
                    {
                        _serverVersions[apiKey ?? string.Empty] = version;
                    }

                    Program.Log("portal: ServerVersion ApiKey " + apiKey + " runs version " + version);
                    Reply(context, 200, true, string.Empty);
                    return;
                }

                case "api/licenseactivity":
                {
                    Program.Log("portal: LicenseActivity ApiKey " + apiKey + ", version " + Field(body, "Version") +
                                ", ip " + Field(body, "IpAddress") + ", machine " + Field(body, "MachineName") + " -> refused");
                    Reply(context, 200, false, "No licence is approved for the subscription " + apiKey + " (cloud stand-in)");
                    return;
                }

                default:
                {
                    var reason = CheckSignIn(body);
                    var databases = body.GetValue("Databases", StringComparison.OrdinalIgnoreCase) as JArray ?? new JArray();
                    var list = string.Join(", ", databases.OfType<JObject>().Select(x => Field(x, "Database") + " (" + Field(x, "Company") + ")"));
                    Program.Log("portal: Databases user " + Field(body, "Username") + ", ApiKey " + apiKey + ": [" + list + "] -> " +
                                (reason == null ? "valid" : "refused: " + reason));
                    Reply(context, 200, reason == null, reason ?? string.Empty);
                    return;
                }
            }
        }

        // Returns null when the sign-in is accepted, otherwise the reason.
        private string CheckSignIn(JObject body)
        {
            if (string.IsNullOrEmpty(Field(body, "ApiKey")))
            {
                return "The ApiKey is missing.";
            }

            if (string.IsNullOrEmpty(_user) || Field(body, "Username") != _user || Field(body, "Password") != (_password ?? string.Empty))
            {
                return "Unknown username or wrong password.";
            }

            return null;
        }

        private static string Field(JObject body, string name)
        {
            var token = body.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }

        private static void Reply(HttpListenerContext context, int status, bool isValid, string errorMessage)
        {
            var reply = new JObject { ["IsValid"] = isValid, ["ErrorMessage"] = errorMessage };
            Program.WriteText(context.Response, status, "application/json", reply.ToString(Formatting.None));
        }
    }
}
