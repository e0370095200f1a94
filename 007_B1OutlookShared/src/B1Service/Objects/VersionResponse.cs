namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents the response containing the B1Connector version number.
    /// </summary>
    public class VersionResponse
    {
        /// <summary>
        /// A public int field holding the connector version number, not a property.
        /// </summary>
        public int ServerVersion;

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionResponse"/> class.
        /// </summary>
        /// <param name="serverVersion">The current B1Connector version.</param>
        public VersionResponse(int serverVersion)
        {
            // The version number is stored as given. The parameterless constructor leaves it at
            // zero.
            ServerVersion = serverVersion;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionResponse"/> class.
        /// </summary>
        public VersionResponse()
        {
        }

        #endregion
    }
}
