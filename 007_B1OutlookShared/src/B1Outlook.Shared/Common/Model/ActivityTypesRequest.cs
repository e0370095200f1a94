/*
 * Wraps a list of database name strings; the constructor keeps the given list, and the empty one
 * leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ActivityTypesRequest
    {
        public List<string> DataBases { get; set; }

        public ActivityTypesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public ActivityTypesRequest()
        {
        }
    }
}
