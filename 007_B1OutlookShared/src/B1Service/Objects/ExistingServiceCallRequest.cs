using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects
{
    /// <summary>
    /// Represents a request for an existing service call.
    /// </summary>
    public class ExistingServiceCallRequest
    {
        /// <summary>
        /// Gets the data base.
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Gets the service call request info.
        /// </summary>
        public ServiceCallRequestInfo ServiceCallRequestInfo { get; set; }

        /// <summary>
        /// Gets the call back identification object.
        /// </summary>
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExistingServiceCallRequest"/> class.
        /// </summary>
        /// <param name="database">The data base.</param>
        /// <param name="serviceCallRequestInfo">The Service call request info.</param>
        /// <param name="callBackIdentificationObject">The call back identification object.</param>
        public ExistingServiceCallRequest(string database, ServiceCallRequestInfo serviceCallRequestInfo, CallBackIdentificationObject callBackIdentificationObject)
        {
            // All three values are stored unchanged. The parameterless constructor leaves
            // Database, ServiceCallRequestInfo and CallBackIdentificationObject null until set.
            Database = database;
            ServiceCallRequestInfo = serviceCallRequestInfo;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ExistingServiceCallRequest"/> class.
        /// </summary>
        public ExistingServiceCallRequest()
        {
        }

        #endregion
    }
}
