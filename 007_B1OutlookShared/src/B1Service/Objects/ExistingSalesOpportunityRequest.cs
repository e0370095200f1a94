using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects
{
    /// <summary>
    /// Represents a request for a existing sales opportunity.
    /// </summary>
    public class ExistingSalesOpportunityRequest
    {
        /// <summary>
        /// Gets the data base.
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Gets the sales op. request info.
        /// </summary>
        public SalesOpportunityRequestInfo Info { get; set; }

        /// <summary>
        /// Gets the call back identification object.
        /// </summary>
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExistingSalesOpportunityRequest"/> class.
        /// </summary>
        /// <param name="database">The data base.</param>
        /// <param name="info">The Sales op. request info.</param>
        /// <param name="callBackIdentificationObject">The call back identification object.</param>
        public ExistingSalesOpportunityRequest(string database, SalesOpportunityRequestInfo info, CallBackIdentificationObject callBackIdentificationObject)
        {
            // The database name, the request info and the callback object are stored as passed.
            // Info and the callback object are kept by reference, and none of the three is checked
            // for null.
            Database = database;
            Info = info;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ExistingSalesOpportunityRequest"/> class.
        /// </summary>
        public ExistingSalesOpportunityRequest()
        {
        }

        #endregion
    }
}
