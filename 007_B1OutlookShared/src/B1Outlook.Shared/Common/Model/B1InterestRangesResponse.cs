/*
 * Wraps a list of B1InterestRange items as InterestRanges; the constructor stores the caller's
 * list reference, not a copy, and the parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class B1InterestRangesResponse
    {
        public List<B1InterestRange> InterestRanges { get; set; }

        public B1InterestRangesResponse(List<B1InterestRange> interestRanges)
        {
            InterestRanges = interestRanges;
        }

        public B1InterestRangesResponse()
        {
        }
    }
}
