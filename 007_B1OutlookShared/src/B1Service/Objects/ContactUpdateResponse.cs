using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents the response from updating a contact.
    /// </summary>
    public class ContactUpdateResponse : IResponse
    {
        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactUpdateResponse"/> class.
        /// </summary>
        /// <param name="code">The error code (EMPTY if no errors).</param>
        /// <param name="dataBase">The source database.</param>
        /// <param name="callBackIdentificationObject">The identification object.</param>
        public ContactUpdateResponse(string code, string dataBase, CallBackIdentificationObject callBackIdentificationObject)
        {
            // There is no separate success flag. As documented, an empty Code means no errors, and
            // the value is stored exactly as passed.
            Code = code;
            DataBase = dataBase;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactUpdateResponse"/> class.
        /// </summary>
        public ContactUpdateResponse()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the error code (EMPTY if no errors).
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the source database.
        /// </summary>
        public string DataBase { get; set; }

        /// <summary>
        /// Gets or sets the identification object.
        /// </summary>
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        #endregion
    }
}
