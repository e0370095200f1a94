namespace Common.Interfaces.Model
{
    public interface ISalesOpportunityInterestRangeEntry
    {
    }
}
