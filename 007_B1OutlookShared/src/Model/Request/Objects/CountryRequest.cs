/*
 * Lists the databases for a country request; the constructor stores the list reference as passed.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class CountryRequest {
        public List<string> DataBases { get; set; }

        public CountryRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }
        
        public CountryRequest() {}
    }
}
