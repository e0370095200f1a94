/*
 * Carries a contact person's transport object for an update, with its database and a callback
 * identification object; it has the same shape as the new-contact request.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class ContactUpdateRequest {
        public string Database { get; set; }
        public ContactPersonTransportObject ContactPersonTransportObject { get; set; }
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Assigns each argument directly, with no validation or copying.
        /// </summary>
        public ContactUpdateRequest(string database, ContactPersonTransportObject contactPersonTransportObject, CallBackIdentificationObject callBackIdentificationObject)
        {
            Database = database;
            ContactPersonTransportObject = contactPersonTransportObject;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        public ContactUpdateRequest() {}
    }
}
