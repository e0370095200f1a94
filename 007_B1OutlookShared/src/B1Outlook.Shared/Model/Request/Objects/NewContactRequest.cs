/*
 * Carries a new contact person's transport object, the database it belongs to and a callback
 * identification object.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects
{
    public class NewContactRequest
    {
        public string Database { get; set; }
        public ContactPersonTransportObject ContactPersonTransportObject { get; set; }
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Stores the arguments as passed; a null argument leaves the matching property null.
        /// </summary>
        public NewContactRequest(string database, ContactPersonTransportObject contactPersonTransportObject, CallBackIdentificationObject callBackIdentificationObject)
        {
            Database = database;
            ContactPersonTransportObject = contactPersonTransportObject;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        public NewContactRequest() {}
    }
}
