/*
 * Generic response envelope: the TransferDataType and UniqueId match the fields in RequestWrapper,
 * plus a status, error details (message, stack trace, code, database) and the result body as a
 * string.
 */
namespace Connector.Web.Shared.Model
{
    public class ResponseWrapper
    {
        public int TransferDataType { get; set; }
        public ResponseStatus ResponseStatus { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorStackTrace { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorDatabase { get; set; }
        public string ResponseObject { get; set; }
        public string UniqueId { get; set; }

        /// <summary>
        /// There are eight positional arguments, and five of the six strings sit next to each other
        /// (errorMessage, errorStackTrace, errorCode, errorDatabase, responseObject), so swapped
        /// arguments still compile.
        /// </summary>
        public ResponseWrapper(int transferDataType, ResponseStatus responseStatus, string errorMessage, string errorStackTrace, string errorCode, string errorDatabase, string responseObject, string uniqueId)
        {
            this.TransferDataType = transferDataType;
            this.ResponseStatus = responseStatus;
            this.ErrorMessage = errorMessage;
            this.ErrorStackTrace = errorStackTrace;
            this.ErrorCode = errorCode;
            this.ErrorDatabase = errorDatabase;
            this.ResponseObject = responseObject;
            this.UniqueId = uniqueId;
        }

        /// <summary>
        /// The empty constructor is what lets ResponseController.GetRequestFromString deserialize
        /// into this type.
        /// </summary>
        public ResponseWrapper()
        {
        }
    }
}
