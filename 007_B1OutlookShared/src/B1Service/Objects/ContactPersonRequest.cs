using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects
{
    /// <summary>
    /// Requests a contact person from one database, carrying the request info and a callback
    /// identification object.
    /// </summary>
    public class ContactPersonRequest
    {
        /// <summary>
        /// Gets the source data base.
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Gets the contact person request information.
        /// </summary>
        public ContactPersonRequestInfo ContactPersonRequestInfo { get; set; }

        /// <summary>
        /// Gets the call back identification object.
        /// </summary>
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactPersonRequest"/> class.
        /// </summary>
        /// <param name="database">The data base.</param>
        /// <param name="contactPersonRequestInfo">The contact person request information.</param>
        /// <param name="callBackIdentificationObject">The call back identification object.</param>
        public ContactPersonRequest(string database, ContactPersonRequestInfo contactPersonRequestInfo, CallBackIdentificationObject callBackIdentificationObject)
        {
            // All three values are stored as given, with no null check. The property here is
            // spelled Database, not DataBase.
            Database = database;
            ContactPersonRequestInfo = contactPersonRequestInfo;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactPersonRequest"/> class.
        /// </summary>
        public ContactPersonRequest()
        {
        }

        #endregion
    }
}
