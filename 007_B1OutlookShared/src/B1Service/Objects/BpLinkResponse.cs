namespace Common.Model
{
    /// <summary>
    /// Represents the response containing the infomation of the business partner related to the provided linkedin ID.
    /// </summary>
    public class BpLinkResponse
    {
        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BpLinkResponse"/> class.
        /// </summary>
        /// <param name="success">if set to <c>true</c> [success].</param>
        /// <param name="cardCode">The card code.</param>
        /// <param name="dataBase">The data base.</param>
        /// <param name="name">The name.</param>
        /// <param name="email">The email.</param>
        /// <param name="error">The error.</param>
        public BpLinkResponse(bool success, string cardCode, string dataBase, string name, string email, string error)
        {
            // All six values are stored exactly as passed. Success is not derived from Error, so
            // the two are independent. This type has no parameterless constructor, so every
            // instance goes through this one.
            Success = success;
            CardCode = cardCode;
            DataBase = dataBase;
            Name = name;
            Email = email;
            Error = error;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the linkedin information was found or not.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Gets the card code.
        /// </summary>
        public string CardCode { get; set; }

        /// <summary>
        /// Gets the data base.
        /// </summary>
        public string DataBase { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the email.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        public string Error { get; set; }

        #endregion
    }
}
