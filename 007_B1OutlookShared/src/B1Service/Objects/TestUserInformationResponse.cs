namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    ///     Represents the response from validating an user's server and database credentials.
    /// </summary>
    public class TestUserInformationResponse
    {
        /// <summary>
        ///     Gets or sets a value indicating whether the validation was successful.
        /// </summary>
        public bool Sucess { get; set; }

        /// <summary>
        /// Gets or sets the error message (EMPTY if no errors).
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the error code (EMPTY if no errors).
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the source database (EMPTY if no errors).
        /// </summary>
        public string ErrorDatabase { get; set; }

        #region Constructor/Destructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="TestUserInformationResponse" /> class.
        /// </summary>
        /// <param name="sucess">A value indicating whether the validation was successful.</param>
        /// <param name="errorMessage">The error message (EMPTY if no errors).</param>
        /// <param name="errorCode">The error code (EMPTY if no errors).</param>
        /// <param name="errorDatabase">The source database (EMPTY if no errors).</param>
        public TestUserInformationResponse(bool sucess, string errorMessage, string errorCode, string errorDatabase)
        {
            // The success flag and the three error strings are stored independently. As
            // documented, the strings are expected to be empty when validation succeeded, but
            // nothing here enforces that.
            Sucess = sucess;
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
            ErrorDatabase = errorDatabase;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="TestUserInformationResponse" /> class.
        /// </summary>
        public TestUserInformationResponse()
        {
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The output starts with " | Message: " and leaves out Sucess. Null parts appear as
            // empty text, for example " | Message:  | Code:  | Database: ".
            return " | Message: " + ErrorMessage + " | Code: " + ErrorCode + " | Database: " + ErrorDatabase;
        }

        #endregion
    }
}
