/*
 * Carries contact request details for a business partner, with the target database and a callback
 * identification object.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class BpContactsInformationRequest {
        public string DataBase { get; set; }
        public BpContactsRequestInfo ContactRequestInfo { get; set; }
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Stores the three arguments directly; the contact info object is shared with the caller.
        /// </summary>
        public BpContactsInformationRequest(string dataBase, BpContactsRequestInfo contactRequestInfo,
            CallBackIdentificationObject callBackIdentificationObject)
        {
            DataBase = dataBase;
            ContactRequestInfo = contactRequestInfo;
            CallBackIdentificationObject = callBackIdentificationObject;
        }
        
        public BpContactsInformationRequest() {}
    }
}
