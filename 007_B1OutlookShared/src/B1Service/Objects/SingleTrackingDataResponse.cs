namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    ///     Represents the response containing the content of an email body of an EmailMessage.
    /// </summary>
    public class SingleTrackingDataResponse
    {
        /// <summary>
        ///     Gets or sets the the email body of an EmailMessage.
        /// </summary>
        public string Body
        {
            get;
            set;
        }

        #region Constructor/Destructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="SingleTrackingDataResponse" /> class.
        /// </summary>
        /// <param name="body">The email body of an EmailMessage.</param>
        public SingleTrackingDataResponse(string body)
        {
            // The body text is stored unchanged, with no trimming or encoding. The parameterless
            // constructor leaves it null.
            Body = body;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SingleTrackingDataResponse" /> class.
        /// </summary>
        public SingleTrackingDataResponse()
        {
        }

        #endregion
    }
}
