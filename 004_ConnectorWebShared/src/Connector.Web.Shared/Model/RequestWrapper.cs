/*
 * Generic request envelope: an integer TransferDataType, a UniqueId and the request body as a
 * string.
 */
namespace Connector.Web.Shared.Model
{
    public class RequestWrapper
    {
        public int TransferDataType { get; set; }
        /// <summary>
        /// ResponseWrapper has a field with the same name.
        /// </summary>
        public string UniqueId { get; set; }
        public string RequestObject { get; set; }

        public RequestWrapper(int transferDataType, string uniqueId, string requestObject)
        {
            this.TransferDataType = transferDataType;
            this.UniqueId = uniqueId;
            this.RequestObject = requestObject;
        }

        public RequestWrapper()
        {
        }
    }
}
