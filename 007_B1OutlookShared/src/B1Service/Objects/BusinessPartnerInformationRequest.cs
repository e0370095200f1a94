using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects
{
    /// <summary>
    /// Represents a request for business partner by email address or card code.
    /// </summary>
    public class BusinessPartnerInformationRequest
    {
        /// <summary>
        /// Gets the database.
        /// </summary>
        public string DataBase { get; set; }

        /// <summary>
        /// Gets the business partner request information.
        /// </summary>
        public BusinessPartnerRequestInfo BusinessPartnerRequestInfo { get; set; }

        /// <summary>
        /// Gets the call back identification object.
        /// </summary>
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessPartnerInformationRequest"/> class.
        /// </summary>
        /// <param name="dataBase">The data base.</param>
        /// <param name="businessPartnerRequestInfo">The business partner request information.</param>
        /// <param name="callBackIdentificationObject">The call back identification object.</param>
        public BusinessPartnerInformationRequest(string dataBase, BusinessPartnerRequestInfo businessPartnerRequestInfo, CallBackIdentificationObject callBackIdentificationObject)
        {
            // None of the three values is checked for null. The parameterless constructor leaves
            // all of them null, and the request info and callback object are kept by reference.
            DataBase = dataBase;
            BusinessPartnerRequestInfo = businessPartnerRequestInfo;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessPartnerInformationRequest"/> class.
        /// </summary>
        public BusinessPartnerInformationRequest()
        {
        }

        #endregion
    }
}
