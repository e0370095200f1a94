/*
 * Carries one sales opportunity number as a request payload; the empty constructor leaves it at 0.
 */
namespace Common.Model
{
    public class SalesOpportunityRequestInfo
    {
        public int SalesOpportunityNumber { get; set; }

        public SalesOpportunityRequestInfo(int salesOpportunityNumber)
        {
            SalesOpportunityNumber = salesOpportunityNumber;
        }

        public SalesOpportunityRequestInfo()
        {
        }
    }
}
