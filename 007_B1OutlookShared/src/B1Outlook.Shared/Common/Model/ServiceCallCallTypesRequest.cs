/*
 * Holds a list of database name strings; the one-argument constructor keeps the given list, and
 * the empty one leaves DataBases null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ServiceCallCallTypesRequest
    {
        public List<string> DataBases { get; set; }

        public ServiceCallCallTypesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public ServiceCallCallTypesRequest()
        {
        }
    }
}
