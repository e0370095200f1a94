/*
 * Holds a list of database name strings; the constructor keeps the given list, and the empty one
 * leaves DataBases null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class B1SalesStageRequest
    {
        public List<string> DataBases { get; set; }

        public B1SalesStageRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public B1SalesStageRequest()
        {
        }
    }
}
