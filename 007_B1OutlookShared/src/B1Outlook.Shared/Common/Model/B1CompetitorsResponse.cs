/*
 * Wraps a list of B1Competitor items; the constructor stores the caller's list reference, not a
 * copy, and the parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class B1CompetitorsResponse
    {
        public List<B1Competitor> B1Competitors { get; set; }

        public B1CompetitorsResponse(List<B1Competitor> b1Competitors)
        {
            B1Competitors = b1Competitors;
        }

        public B1CompetitorsResponse()
        {
        }
    }
}
