/*
 * Numbered kinds of search a request can ask for.
 */
namespace B1Outlook.Shared.Model.Request.Objects
{
    public enum SearchType
    {
        Email = 1,
        Keyword = 2,
        BpSearch = 3,
        ActivitySearch = 4,
        ObjectTypeSearch = 5,
    }
}
