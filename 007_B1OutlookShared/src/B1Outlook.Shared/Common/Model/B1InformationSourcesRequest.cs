/*
 * Holds a list of database name strings; the one-argument constructor keeps the given list, and
 * the empty one leaves DataBases null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class B1InformationSourcesRequest
    {
        public List<string> DataBases { get; set; }

        public B1InformationSourcesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public B1InformationSourcesRequest()
        {
        }
    }
}
