namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents the response from "un-tracking all".
    /// </summary>
    public class UntrackAllResponse
    {
        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UntrackAllResponse"/> class.
        /// </summary>
        /// <param name="status">if set to <c>true</c> [status].</param>
        public UntrackAllResponse(bool status)
        {
            // Stores the status flag as given. The parameterless constructor leaves it false.
            Status = status;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UntrackAllResponse"/> class.
        /// </summary>
        public UntrackAllResponse()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this response is status.
        /// </summary>
        public bool Status { get; set; }

        #endregion
    }
}
