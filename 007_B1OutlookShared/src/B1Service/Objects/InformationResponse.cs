using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents the response containing the information of business partner or contact person matches.
    /// </summary>
    public class InformationResponse
    {
        /// <summary>
        /// Gets or sets the result list of matches.
        /// </summary>
        public List<BusinessPartnerMatch> Matches { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InformationResponse"/> class.
        /// </summary>
        /// <param name="matches">The list of matches.</param>
        public InformationResponse(List<BusinessPartnerMatch> matches)
        {
            // The match list is stored by reference and may be null. The parameterless constructor
            // also leaves Matches null.
            Matches = matches;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InformationResponse"/> class.
        /// </summary>
        public InformationResponse()
        {
        }

        #endregion
    }
}
