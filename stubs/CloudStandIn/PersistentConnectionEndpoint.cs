// Stand-in for the vendor's cloud (hub and portal): the SignalR 2 persistent-connection wire protocol, as
// far as the .NET client (Microsoft.AspNet.SignalR.Client 2.4.2) uses it over server-sent events:
//   GET  negotiate                      -> {"Url", "ConnectionToken", "ConnectionId", timeouts, "TryWebSockets":false, ...}
//   GET  connect|reconnect (SSE)        -> "data: initialized", then "data: {"C":..,"S":1,"M":[]}", frames, keep-alives "data: {}"
//   GET  start                          -> {"Response":"started"}
//   POST send  (form "data=...")        -> empty body (a persistent connection answers through the stream)
//   GET  ping                           -> {"Response":"pong"}
//   POST abort                          -> empty body, closes the stream
// WebSockets and long polling are refused (400): negotiate says TryWebSockets=false, so AutoTransport takes SSE.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace CloudStandIn
{
    public interface IPersistentConnectionHandler
    {
        void OnConnected(ClientConnection connection, bool reconnected);

        void OnReceived(ClientConnection connection, string data);

        void OnDisconnected(ClientConnection connection, string reason);
    }

    public class ClientConnection
    {
        private readonly object _lock = new object();
        private readonly List<KeyValuePair<long, string>> _sent = new List<KeyValuePair<long, string>>();
        private HttpListenerResponse _stream;
        private long _cursor;

        public ClientConnection(string connectionId, string connectionToken)
        {
            ConnectionId = connectionId;
            ConnectionToken = connectionToken;
            LastSeen = DateTime.UtcNow;
        }

        public string ConnectionId { get; }

        public string ConnectionToken { get; }

        public string RemoteAddress { get; set; }

        public DateTime LastSeen { get; private set; }

        public bool IsOpen
        {
            get
            {
                lock (_lock)
                {
                    return _stream != null;
                }
            }
        }

        // Sends one message (a string) to the client; it reaches Connection.Received on the other side.
        public void Send(string message)
        {
            lock (_lock)
            {
                _cursor++;
                // The cursor C is a plain decimal counter, which OpenStream later compares
                // numerically with the client's messageId. A SignalR 2 server instead sends an
                // encoded message-bus cursor string that clients only echo back.
                var frame = JsonConvert.SerializeObject(new { C = _cursor.ToString(), M = new[] { message } });
                _sent.Add(new KeyValuePair<long, string>(_cursor, frame));
                if (_stream != null)
                {
                    WriteEvent(frame);
                }
            }
        }

        // Opens the event stream of a connect or reconnect request; replays what the client has not seen.
        public void OpenStream(HttpListenerResponse response, string lastMessageId, bool reconnect)
        {
            lock (_lock)
            {
                CloseStreamLocked();
                response.StatusCode = 200;
                response.ContentType = "text/event-stream";
                response.SendChunked = true;
                response.Headers["Cache-Control"] = "no-cache";
                _stream = response;
                WriteEvent("initialized");
                if (!reconnect)
                {
                    WriteEvent(JsonConvert.SerializeObject(new { C = _cursor.ToString(), S = 1, M = new string[0] }));
                }

                long seen;
                if (!long.TryParse(lastMessageId, out seen))
                {
                    seen = reconnect ? 0 : _cursor;
                }

                foreach (var frame in _sent.Where(x => x.Key > seen))
                {
                    WriteEvent(frame.Value);
                }
            }
        }

        public void KeepAlive()
        {
            lock (_lock)
            {
                if (_stream != null)
                {
                    WriteEvent("{}");
                }
            }
        }

        public void CloseStream()
        {
            lock (_lock)
            {
                CloseStreamLocked();
            }
        }

        private void CloseStreamLocked()
        {
            if (_stream != null)
            {
                try
                {
                    _stream.Close();
                }
                catch (Exception)
                {
                }

                _stream = null;
                LastSeen = DateTime.UtcNow;
            }
        }

        private void WriteEvent(string data)
        {
            try
            {
                var bytes = new UTF8Encoding(false).GetBytes("data: " + data + "\n\n");
                _stream.OutputStream.Write(bytes, 0, bytes.Length);
                _stream.OutputStream.Flush();
                LastSeen = DateTime.UtcNow;
            }
            catch (Exception)
            {
                // The client went away; it reconnects (or is dropped after the disconnect timeout).
                CloseStreamLocked();
            }
        }
    }

    public class PersistentConnectionEndpoint
    {
        private const double KeepAliveTimeout = 20;
        private const double DisconnectTimeout = 30;
        private const double ConnectionTimeout = 110;
        private const double TransportConnectTimeout = 5;

        private readonly string _basePath;
        private readonly IPersistentConnectionHandler _handler;
        private readonly Dictionary<string, ClientConnection> _connections = new Dictionary<string, ClientConnection>();
        private readonly Timer _keepAliveTimer;

        public PersistentConnectionEndpoint(string basePath, IPersistentConnectionHandler handler)
        {
            _basePath = basePath;
            _handler = handler;
            var period = TimeSpan.FromSeconds(KeepAliveTimeout / 2);
            _keepAliveTimer = new Timer(state => KeepAliveAndSweep(), null, period, period);
        }

        public bool Handles(string path)
        {
            return path.StartsWith(_basePath, StringComparison.OrdinalIgnoreCase);
        }

        public void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var action = request.Url.AbsolutePath.Substring(_basePath.Length).Trim('/').ToLowerInvariant();
            var transport = request.QueryString["transport"];

            if (action == "negotiate")
            {
                Negotiate(context);
                return;
            }

            if (action == "ping")
            {
                Program.WriteText(response, 200, "application/json", "{\"Response\":\"pong\"}");
                return;
            }

            var known = new[] { "connect", "reconnect", "start", "send", "abort" };
            if (!known.Contains(action))
            {
                Program.WriteText(response, 404, "text/plain", "not found");
                return;
            }

            var connection = Find(request.QueryString["connectionToken"]);
            if (connection == null)
            {
                Program.WriteText(response, 400, "text/plain", "Unknown or missing connectionToken.");
                return;
            }

            switch (action)
            {
                case "connect":
                case "reconnect":
                    if (transport != "serverSentEvents")
                    {
                        Program.Log("hub: refused transport " + transport + " for connection " + connection.ConnectionId + " (the stand-in speaks server-sent events only)");
                        Program.WriteText(response, 400, "text/plain", "The cloud stand-in supports the serverSentEvents transport only.");
                        return;
                    }

                    connection.RemoteAddress = request.RemoteEndPoint.ToString();
                    connection.OpenStream(response, request.QueryString["messageId"], action == "reconnect");
                    _handler.OnConnected(connection, action == "reconnect");
                    return;

                case "start":
                    Program.WriteText(response, 200, "application/json", "{\"Response\":\"started\"}");
                    return;

                case "send":
                    var data = ReadFormField(request, "data");
                    Program.WriteText(response, 200, "application/json", string.Empty);
                    if (data != null)
                    {
                        _handler.OnReceived(connection, data);
                    }

                    return;

                case "abort":
                default:
                    Program.WriteText(response, 200, "application/json", string.Empty);
                    Remove(connection, "aborted by the client");
                    return;
            }
        }

        public void CloseAll()
        {
            _keepAliveTimer.Dispose();
            ClientConnection[] all;
            lock (_connections)
            {
                all = _connections.Values.ToArray();
            }

            foreach (var connection in all)
            {
                Remove(connection, "stand-in stopping");
            }
        }

        private void Negotiate(HttpListenerContext context)
        {
            // The token is a plain GUID used as the dictionary key. A SignalR 2 server instead
            // issues a protected (encrypted and signed) token that encodes the connection id and
            // user name.
            var connection = new ClientConnection(Guid.NewGuid().ToString(), Guid.NewGuid().ToString("N"));
            lock (_connections)
            {
                _connections[connection.ConnectionToken] = connection;
            }

            var protocol = context.Request.QueryString["clientProtocol"];
            var reply = new
            {
                Url = _basePath.TrimEnd('/'),
                ConnectionToken = connection.ConnectionToken,
                ConnectionId = connection.ConnectionId,
                KeepAliveTimeout = KeepAliveTimeout,
                DisconnectTimeout = DisconnectTimeout,
                ConnectionTimeout = ConnectionTimeout,
                TryWebSockets = false,
                ProtocolVersion = string.IsNullOrEmpty(protocol) ? "1.5" : protocol,
                TransportConnectTimeout = TransportConnectTimeout,
                LongPollDelay = 0.0
            };
            Program.WriteText(context.Response, 200, "application/json", JsonConvert.SerializeObject(reply));
        }

        private ClientConnection Find(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            lock (_connections)
            {
                ClientConnection connection;
                return _connections.TryGetValue(token, out connection) ? connection : null;
            }
        }

        private void Remove(ClientConnection connection, string reason)
        {
            bool removed;
            lock (_connections)
            {
                removed = _connections.Remove(connection.ConnectionToken);
            }

            connection.CloseStream();
            if (removed)
            {
                _handler.OnDisconnected(connection, reason);
            }
        }

        private void KeepAliveAndSweep()
        {
            ClientConnection[] all;
            lock (_connections)
            {
                all = _connections.Values.ToArray();
            }

            foreach (var connection in all)
            {
                connection.KeepAlive();
                if (!connection.IsOpen && DateTime.UtcNow - connection.LastSeen > TimeSpan.FromSeconds(DisconnectTimeout + TransportConnectTimeout))
                {
                    Remove(connection, "no stream for " + DisconnectTimeout + " s (lost)");
                }
            }
        }

        private static string ReadFormField(HttpListenerRequest request, string name)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            foreach (var pair in body.Split('&'))
            {
                var index = pair.IndexOf('=');
                var key = index < 0 ? pair : pair.Substring(0, index);
                if (WebUtility.UrlDecode(key) == name)
                {
                    return index < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(index + 1));
                }
            }

            return null;
        }
    }
}
