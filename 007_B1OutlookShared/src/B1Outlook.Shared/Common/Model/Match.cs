/*
 * Tags a match with its database name and a MatchType whose only member, BusinessPartner, is 2, so
 * a Match built without arguments has MatchType 0.
 */
namespace Common.Model
{
    public enum MatchType
    {
        BusinessPartner = 2
    }

    public class Match
    {
        public string Database { get; set; }
        public MatchType MatchType { get; set; }

        public Match()
        {
        }

        public Match(string database, MatchType matchType)
        {
            Database = database;
            MatchType = matchType;
        }
    }
}
