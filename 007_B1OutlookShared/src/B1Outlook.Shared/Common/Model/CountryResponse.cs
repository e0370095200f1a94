/*
 * Wraps a list of Country items; the constructor stores the caller's list reference, and the
 * parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class CountryResponse
    {
        public List<Country> Countries { get; set; }

        public CountryResponse(List<Country> countries)
        {
            Countries = countries;
        }

        public CountryResponse()
        {
        }
    }
}
