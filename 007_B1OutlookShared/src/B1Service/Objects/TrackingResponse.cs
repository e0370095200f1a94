namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    ///     Represents the response containing the result from a tracking command.
    /// </summary>
    public class TrackingReponse
    {
        /// <summary>
        ///     Gets or sets the email guid assigned to relation between the email and the business partner.
        /// </summary>
        public string EmailGuid;

        #region Constructor/Destructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="TrackingReponse" /> class.
        /// </summary>
        /// <param name="emailGuid">The email guid.</param>
        public TrackingReponse(string emailGuid)
        {
            // EmailGuid is a public field, not a property. The guid text is stored as passed,
            // without parsing.
            EmailGuid = emailGuid;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="TrackingReponse" /> class.
        /// </summary>
        public TrackingReponse()
        {
        }

        #endregion
    }
}
