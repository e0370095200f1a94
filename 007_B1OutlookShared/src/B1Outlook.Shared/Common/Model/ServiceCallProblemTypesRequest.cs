/*
 * Holds a list of database name strings; the one-argument constructor keeps the caller's list, and
 * the empty one leaves DataBases null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ServiceCallProblemTypesRequest
    {
        public List<string> DataBases { get; set; }

        public ServiceCallProblemTypesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public ServiceCallProblemTypesRequest()
        {
        }
    }
}
