/*
 * Bill-to (1) and ship-to (2) address kinds; Billing and Shipping are aliases of them.
 */
namespace Common.Model
{
    public enum DocumentAddressType
    {
        BillTo = 1,
        ShipTo,
        Billing = BillTo,
        Shipping = ShipTo,
    }
}
