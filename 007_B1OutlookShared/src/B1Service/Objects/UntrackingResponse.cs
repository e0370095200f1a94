namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents the response from "untrack" requests.
    /// </summary>
    public class UntrackingResponse
    {
        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UntrackingResponse"/> class.
        /// </summary>
        /// <param name="status">if set to <c>true</c> [status].</param>
        public UntrackingResponse(bool status)
        {
            // Stores the status flag unchanged. The parameterless constructor leaves Status false.
            Status = status;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UntrackingResponse"/> class. 
        /// </summary>
        public UntrackingResponse()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance is status.
        /// </summary>
        public bool Status { get; set; }

        #endregion
    }
}
