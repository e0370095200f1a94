/*
 * Lists the databases to search and the search definitions to run against them, in one request.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class SearchRequest
    {
        public List<string> DataBases { get; set; }
        public List<SearchDefinitionObject> Searches { get; set; }

        public SearchRequest(List<string> dataBases, List<SearchDefinitionObject> searches)
        {
            DataBases = dataBases;
            Searches = searches;
        }

        /// <summary>
        /// Leaves both lists null, not empty.
        /// </summary>
        public SearchRequest()
        {
        }
    }
}
