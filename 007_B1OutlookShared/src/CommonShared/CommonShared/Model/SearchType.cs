/*
 * Search modes: Email (1) or Keyword (2).
 */
namespace Common.Model
{
    public enum SearchType
    {
        Email = 1,
        Keyword
    }
}
