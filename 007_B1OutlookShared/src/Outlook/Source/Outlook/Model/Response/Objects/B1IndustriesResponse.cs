/*
 * Wraps a list of B1Industry items in Industries; the empty constructor leaves it null, and the
 * other keeps the given list reference.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class B1IndustriesResponse
    {
        public List<B1Industry> Industries { get; set; }

        public B1IndustriesResponse(List<B1Industry> industries)
        {
            this.Industries = industries;
        }

        public B1IndustriesResponse()
        {
        }
    }
}
