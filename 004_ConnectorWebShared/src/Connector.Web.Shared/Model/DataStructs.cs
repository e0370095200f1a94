/*
 * Holds the command strings that ClientSubscribeController puts in front of a request's JSON to
 * name the message type.
 */
namespace Connector.Web.Shared.Model
{
    public class DataStructs
    {
        public DataStructs()
        {

        }

        public struct Cloud
        {
            public const string ServerSubscribe = "SERVER_SUBSCRIBE";
            public const string ClientSubscribe = "CLIENT_SUBSCRIBE";
            public const string CanUseLocalLan = "SERVER_LOCALLAN";
            public const string DecryptEmail = "DECRYPT";
        }
    }
}
