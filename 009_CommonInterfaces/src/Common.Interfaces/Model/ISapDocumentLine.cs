namespace Common.Interfaces.Model
{
    public interface ISapDocumentLine
    {
        decimal LineTotal { get; set; }
        bool IsPartiallyPaid { get; }
        decimal GetTaxSum(decimal headerLevelDiscountPercentage);
    }
}
