/*
 * Wraps a list of ObjectSearchResult items in ObjectSearchResults; the empty constructor leaves it
 * null, and the other keeps the caller's list reference uncopied.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class ObjectSearchResponse
    {
        public List<ObjectSearchResult> ObjectSearchResults { get; set; }

        public ObjectSearchResponse(List<B1Outlook.Shared.Model.Shared.ObjectSearchResult> objectSearchResults)
        {
            this.ObjectSearchResults = objectSearchResults;
        }

        public ObjectSearchResponse()
        {
        }
    }
}
