/*
 * Wraps a list of B1InformationSource items as InformationSources; the constructor stores the
 * caller's list reference, not a copy, and the parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class B1InformationSourcesResponse
    {
        public List<B1InformationSource> InformationSources { get; set; }

        public B1InformationSourcesResponse(List<B1InformationSource> informationSources)
        {
            InformationSources = informationSources;
        }

        public B1InformationSourcesResponse()
        {
        }
    }
}
