/*
 * Holds a list of database name strings; the empty constructor leaves DataBases null until it is
 * set.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class CountryRequest
    {
        public List<string> DataBases { get; set; }

        public CountryRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public CountryRequest()
        {
        }
    }
}
