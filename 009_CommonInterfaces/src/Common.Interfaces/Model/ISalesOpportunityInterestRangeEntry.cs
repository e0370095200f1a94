/*
 * A sales opportunity's interest line: its interest can be set, its line number only read.
 */
namespace Common.Interfaces.Model
{
    public interface ISalesOpportunityInterestRangeEntry
    {
        int InterestId { get; set; }
        int LineNumber { get; }
    }
}
