/*
 * Wraps a list of B1InterestRange items in InterestRanges; the empty constructor leaves it null,
 * and the other keeps the caller's list reference uncopied.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class B1InterestRangesResponse
    {
        public List<B1InterestRange> InterestRanges { get; set; }

        public B1InterestRangesResponse(List<B1InterestRange> interestRanges)
        {
            this.InterestRanges = interestRanges;
        }

        public B1InterestRangesResponse()
        {
        }
    }
}
