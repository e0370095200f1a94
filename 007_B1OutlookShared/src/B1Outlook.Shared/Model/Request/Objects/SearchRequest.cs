/*
 * Combines a list of database names with a list of search definitions; the constructor stores both
 * lists by reference without checking them.
 */
using System.Collections.Generic;
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class SearchRequest {
        public List<string> DataBases { get; set; }
        public List<SearchDefinitionObject> Searches { get; set; }

        public SearchRequest(List<string> dataBases, List<SearchDefinitionObject> searches)
        {
            DataBases = dataBases;
            Searches = searches;
        }

        public SearchRequest() {}
    }
}
