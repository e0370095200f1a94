/*
 * Defines one search: the kind of search, the term to look for and the object type to search in.
 */
using Common.Model;

namespace Common.Model
{
    public class SearchDefinitionObject
    {
        public SearchType SearchType { get; set; }
        public string SearchTerm { get; set; }
        public ObjectType ObjectType { get; set; }

        public SearchDefinitionObject(SearchType searchType, string searchTerm, ObjectType objectType)
        {
            SearchType = searchType;
            SearchTerm = searchTerm;
            ObjectType = objectType;
        }
        /// <summary>
        /// Leaves SearchTerm null until it is set.
        /// </summary>
        public SearchDefinitionObject()
        {
        }
    }
}
