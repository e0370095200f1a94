/*
 * Holds the list of ObjectSearchResult hits for a search; the empty constructor leaves the list
 * null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ObjectSearchResponse
    {
        public List<ObjectSearchResult> ObjectSearchResults { get; set; }

        public ObjectSearchResponse(List<ObjectSearchResult> objectSearchResults)
        {
            ObjectSearchResults = objectSearchResults;
        }

        public ObjectSearchResponse()
        {
        }
    }
}
