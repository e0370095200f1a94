/*
 * Pairs an item description with an amount, forming one row of the top items list in a performance
 * response.
 */
namespace Common.Model
{
    public class PerformanceDataTopItem
    {
        public string ItemDescription { get; set; }
        public double Amount { get; set; }

        public PerformanceDataTopItem(string itemDescription, double amount)
        {
            ItemDescription = itemDescription;
            Amount = amount;
        }

        public PerformanceDataTopItem()
        {
        }
    }
}
