/*
 * Holds a list of database name strings; the constructor keeps the given list, and the empty one
 * leaves DataBases null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class B1IndustriesRequest
    {
        public List<string> DataBases { get; set; }

        public B1IndustriesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public B1IndustriesRequest()
        {
        }
    }
}
