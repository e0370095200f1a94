/*
 * Wraps a list of B1Industry items as Industries; the constructor stores the caller's list
 * reference, and the parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class B1IndustriesResponse
    {
        public List<B1Industry> Industries { get; set; }

        public B1IndustriesResponse(List<B1Industry> industries)
        {
            Industries = industries;
        }

        public B1IndustriesResponse()
        {
        }
    }
}
