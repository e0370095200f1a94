/*
 * Holds a list of database name strings; the empty constructor leaves DataBases null until it is
 * set.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class StatesRequest
    {
        public List<string> DataBases { get; set; }

        public StatesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public StatesRequest()
        {
        }
    }
}
