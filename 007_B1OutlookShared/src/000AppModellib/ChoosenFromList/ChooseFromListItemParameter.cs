/*
 * Selection filter with three nullable flags for sales, purchase and inventory items. Each
 * defaults to null, which is distinct from an explicit false.
 */
namespace Common.Model
{
    public class ChooseFromListItemParameter
    {
        public bool? SalesItem { get; set; }
        public bool? PurchaseItem { get; set; }
        public bool? InventoryItem { get; set; }

        public ChooseFromListItemParameter(bool? salesItem = null, bool? purchaseItem = null, bool? inventoryItem = null)
        {
            SalesItem = salesItem;
            PurchaseItem = purchaseItem;
            InventoryItem = inventoryItem;
        }
    }
}
