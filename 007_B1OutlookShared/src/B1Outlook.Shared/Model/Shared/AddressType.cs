/*
 * ShipTo is 0, so an unset AddressType reads as ShipTo.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public enum AddressType
    {
        BillTo = 1,
        ShipTo = 0,
    }
}
