/*
 * The outer envelope for a message: caller identity, product and version, a status and error text,
 * login entries, and a Data string that holds a serialized RequestWrapper or ResponseWrapper. Data
 * is JSON text, so it is encoded twice when the packet itself is serialized.
 */
using System;
using System.Collections.Generic;

namespace Connector.Web.Shared.Model
{
    public class HeaderPacket
    {
        public string ApiKey { get; set; }
        public int Version{ get; set; }
        public string ProductId { get; set; }
        public string UserInformation { get; set; }
        public string ClientConnectionId { get; set; }
        public ServerResponseStatus ServerResponseStatus { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Stores the wrapper JSON as a string;
        /// ResponseController.GetRequestWrapperFromHeaderPacket parses it back.
        /// </summary>
        public string Data { get; set; }
        public List<LoginInformation> LoginInformation { get; set; }

        public HeaderPacket(string apiKey, int version, string productId, string userInformation, string clientConnectionId, ServerResponseStatus serverResponseStatus, string error, string data, List<LoginInformation> loginInformation)
        {
            this.ApiKey = apiKey;
            this.Version = version;
            this.ProductId = productId;
            this.UserInformation = userInformation;
            this.ClientConnectionId = clientConnectionId;
            this.ServerResponseStatus = serverResponseStatus;
            this.Error = error;
            this.Data = data;
            this.LoginInformation = loginInformation;
        }

        /// <summary>
        /// The empty constructor lets a JSON deserializer create the packet and then set each
        /// property.
        /// </summary>
        public HeaderPacket()
        {
        }
    }
}
