namespace Common.Interfaces.Model
{
    public interface ISalesOpportunityLine
    {
    }
}
