namespace Common.Interfaces.Model
{
    public interface ISalesOpportunityTransportObject
    {
        string Database { get; set; }
    }
}
