/*
 * Wraps a list of Country items in Countries; the empty constructor leaves it null, and the other
 * keeps the caller's list reference.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;
    using B1Outlook.Shared.Model.Shared;

    public class CountryResponse
    {
        public List<Country> Countries { get; set; }

        public CountryResponse(List<B1Outlook.Shared.Model.Shared.Country> countries)
        {
            this.Countries = countries;
        }

        public CountryResponse()
        {
        }
    }
}
