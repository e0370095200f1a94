// Stand-in for the vendor's cloud (hub and portal): the console program that holds both, on loopback only.
// Usage: mono CloudStandIn.exe --url http://127.0.0.1:PORT/ [--portal http://127.0.0.1:PORT/portal/]
//                              [--user NAME --password PW] [--verbose]  (--verbose prints every HTTP request)
// It stops on Ctrl+C in its terminal, or on SIGTERM (`kill PID`; a job started with `&` from a script
// ignores SIGINT, so stop that one with kill). It does not read stdin.

using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStandIn
{
    public static class Program
    {
        private static readonly object ConsoleLock = new object();
        private static bool _verbose;

        public static int Main(string[] args)
        {
            var options = ParseArguments(args);
            if (options == null)
            {
                Console.Error.WriteLine("usage: mono CloudStandIn.exe --url http://127.0.0.1:PORT/ [--portal http://127.0.0.1:PORT/portal/] [--user NAME --password PW] [--verbose]");
                return 2;
            }

            Uri hubUri;
            Uri portalUri;
            string error;
            if (!TryMakeBase(options["--url"], out hubUri, out error) ||
                !TryMakeBase(options.ContainsKey("--portal") ? options["--portal"] : hubUri.GetLeftPart(UriPartial.Authority) + "/portal/", out portalUri, out error))
            {
                Console.Error.WriteLine(error);
                return 2;
            }

            _verbose = options.ContainsKey("--verbose");
            options.TryGetValue("--user", out var user);
            options.TryGetValue("--password", out var password);

            var hub = new PersistentConnectionEndpoint(hubUri.AbsolutePath, new CloudHub());
            var portal = new Portal(portalUri.AbsolutePath, user, password);

            var listener = new HttpListener();
            listener.Prefixes.Add(hubUri.AbsoluteUri);
            if (!listener.Prefixes.Contains(portalUri.AbsoluteUri))
            {
                listener.Prefixes.Add(portalUri.AbsoluteUri);
            }

            try
            {
                listener.Start();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("cannot listen on " + hubUri + " / " + portalUri + ": " + ex.Message);
                return 1;
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };

            Log("cloud stand-in listening: SignalR persistent connection at " + hubUri + ", portal at " + portalUri +
                (string.IsNullOrEmpty(user) ? " (no --user given: every sign-in is refused)" : " (sign-in user " + user + ")") +
                "; Ctrl+C or SIGTERM stops it");

            Task.Run(() => AcceptLoop(listener, hub, portal, hubUri.Port, portalUri.Port));

            stop.WaitOne();
            Log("stopping");
            hub.CloseAll();
            listener.Close();
            return 0;
        }

        public static void Log(string line)
        {
            lock (ConsoleLock)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + line);
            }
        }

        private static async Task AcceptLoop(HttpListener listener, PersistentConnectionEndpoint hub, Portal portal, int hubPort, int portalPort)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var ignored = Task.Run(() => Dispatch(context, hub, portal, hubPort, portalPort));
            }
        }

        private static void Dispatch(HttpListenerContext context, PersistentConnectionEndpoint hub, Portal portal, int hubPort, int portalPort)
        {
            try
            {
                if (_verbose)
                {
                    Log("http: " + context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                }

                var path = context.Request.Url.AbsolutePath;
                var port = context.Request.LocalEndPoint.Port;
                if (port == portalPort && portal.Handles(path))
                {
                    portal.Handle(context);
                }
                else if (port == hubPort && hub.Handles(path))
                {
                    hub.Handle(context);
                }
                else
                {
                    WriteText(context.Response, 404, "text/plain", "not found");
                }
            }
            catch (Exception ex)
            {
                Log("error on " + context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + ": " + ex.Message);
                try
                {
                    WriteText(context.Response, 500, "text/plain", ex.Message);
                }
                catch (Exception)
                {
                }
            }
        }

        public static void WriteText(HttpListenerResponse response, int status, string contentType, string body)
        {
            var bytes = new System.Text.UTF8Encoding(false).GetBytes(body ?? string.Empty);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static Dictionary<string, string> ParseArguments(string[] args)
        {
            var known = new HashSet<string> { "--url", "--portal", "--user", "--password", "--verbose" };
            var result = new Dictionary<string, string>();
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--verbose")
                {
                    result[args[i]] = "true";
                    continue;
                }

                if (!known.Contains(args[i]) || i + 1 >= args.Length)
                {
                    return null;
                }

                result[args[i]] = args[i + 1];
                i++;
            }

            return result.ContainsKey("--url") ? result : null;
        }

        private static bool TryMakeBase(string text, out Uri uri, out string error)
        {
            uri = null;
            error = null;
            if (!text.EndsWith("/"))
            {
                text += "/";
            }

            if (!Uri.TryCreate(text, UriKind.Absolute, out var parsed) || parsed.Scheme != "http")
            {
                error = "not an http:// address: " + text;
                return false;
            }

            var host = parsed.Host;
            IPAddress address;
            var loopback = host == "localhost" || (IPAddress.TryParse(host.Trim('[', ']'), out address) && IPAddress.IsLoopback(address));
            if (!loopback)
            {
                error = "the cloud stand-in listens on loopback only (127.0.0.1, localhost, [::1]), not on " + host;
                return false;
            }

            uri = parsed;
            return true;
        }
    }
}
