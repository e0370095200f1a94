namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Has no properties, so an instance carries no data beyond its type.
    /// </summary>
    public class LinkedInResponse
    {
        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LinkedInResponse"/> class.
        /// </summary>
        public LinkedInResponse()
        {
        }

        #endregion
    }
}
