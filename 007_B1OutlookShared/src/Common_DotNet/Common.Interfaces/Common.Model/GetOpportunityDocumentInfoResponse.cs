/*
 * Returns four document amounts: total before VAT and gross profit, each in a local and a system
 * variant. The four-argument constructor takes them in the same order as the properties. The
 * parameterless constructor, which Json.NET uses, leaves all four at zero. It carries no
 * TransferType.
 */
namespace Common.Model
{
    public class GetOpportunityDocumentInfoResponse
    {
        public decimal TotalBeforeVatLocal { get; set; }

        public decimal TotalBeforeVatSystem { get; set; }

        public decimal GrossProfitLocal { get; set; }

        public decimal GrossProfitSystem { get; set; }

        public GetOpportunityDocumentInfoResponse(decimal totalBeforeVatLocal, decimal totalBeforeVatSystem, decimal grossProfitLocal, decimal grossProfitSystem)
        {
            TotalBeforeVatLocal = totalBeforeVatLocal;
            TotalBeforeVatSystem = totalBeforeVatSystem;
            GrossProfitLocal = grossProfitLocal;
            GrossProfitSystem = grossProfitSystem;
        }

        public GetOpportunityDocumentInfoResponse()
        {
         
        }
    }
}
