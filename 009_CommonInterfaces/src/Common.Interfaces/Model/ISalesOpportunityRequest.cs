namespace Common.Interfaces.Model
{
    public interface ISalesOpportunityRequest
    {
    }
}
