using System.Collections.Generic;

namespace Common.Model
{
    public class InformationResponse
    {
        public List<BusinessPartnerMatch> Matches { get; set; }

        public InformationResponse(List<BusinessPartnerMatch> matches)
        {
            Matches = matches;
        }
        
        /// <summary>
        /// Leaves Matches null; readers must expect no list rather than empty.
        /// </summary>
        public InformationResponse()
        {
        }
    }
}
