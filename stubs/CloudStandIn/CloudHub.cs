// Stand-in for the vendor's cloud (hub and portal): what the cloud does with the messages of a server.
// The cloud decides on subscriptions, and this stand-in approves none: every "SERVER_SUBSCRIBE" + JSON of
// RequestSubscribeAsServer is answered on the same connection with "SERVER_SUBSCRIBE" + JSON of
// ResponseSubscribeAsServer, ServerResponseStatus 2 (refused). Nothing is relayed to a refused server;
// any other message is only logged.

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudStandIn
{
    public class CloudHub : IPersistentConnectionHandler
    {
        public const string SubscribeTag = "SERVER_SUBSCRIBE";

        // ServerResponseStatus as Connector.Web.Shared.Model (004) numbers it: 1 accepted (Success), 2 refused (Error).
        public const int ServerResponseStatusRefused = 2;

        private readonly HashSet<string> _refused = new HashSet<string>();

        public void OnConnected(ClientConnection connection, bool reconnected)
        {
            Program.Log("hub: connection " + connection.ConnectionId + (reconnected ? " reconnected" : " connected") +
                        " (serverSentEvents) from " + connection.RemoteAddress);
        }

        public void OnDisconnected(ClientConnection connection, string reason)
        {
            lock (_refused)
            {
                _refused.Remove(connection.ConnectionId);
            }

            Program.Log("hub: connection " + connection.ConnectionId + " closed: " + reason);
        }

        public void OnReceived(ClientConnection connection, string data)
        {
            if (!data.StartsWith(SubscribeTag, StringComparison.Ordinal))
            {
                bool refused;
                lock (_refused)
                {
                    refused = _refused.Contains(connection.ConnectionId);
                }

                Program.Log("hub: ignored a message of " + data.Length + " chars from " + connection.ConnectionId +
                            (refused ? " (a refused server: nothing is relayed): " : " (no subscription: nothing is relayed): ") + Preview(data));
                return;
            }

            var subscription = "?";
            var details = string.Empty;
            try
            {
                var request = JObject.Parse(data.Substring(SubscribeTag.Length));
                subscription = (string)request["UniqueGuid"] ?? "?";
                var ips = request["LocalIps"] as JArray;
                details = " host " + (string)request["LocalHostname"] + ", port " + (string)request["SelfHostPort"] +
                          ", ips [" + (ips == null ? string.Empty : string.Join(", ", ips.Select(x => (string)x))) + "]";
            }
            catch (JsonException ex)
            {
                details = " (unreadable request: " + ex.Message + ")";
            }

            Program.Log("hub: SERVER_SUBSCRIBE received from " + connection.ConnectionId + " for subscription " + subscription + ":" + details);

            var reply = new JObject
            {
                ["ServerResponseStatus"] = ServerResponseStatusRefused,
                ["Error"] = "This server is not approved for the subscription " + subscription + " (cloud stand-in)"
            };
            lock (_refused)
            {
                _refused.Add(connection.ConnectionId);
            }

            connection.Send(SubscribeTag + reply.ToString(Formatting.None));
            Program.Log("hub: SERVER_SUBSCRIBE refused for subscription " + subscription + " on " + connection.ConnectionId);
        }

        private static string Preview(string data)
        {
            var line = data.Replace("\r", " ").Replace("\n", " ");
            return line.Length <= 200 ? line : line.Substring(0, 200) + "...";
        }
    }
}
