/*
 * Lists object kinds with explicit, non-sequential numbers, so casting to int yields these values;
 * None is zero and therefore the default.
 */
namespace B1ClientConnector.Shared.Model
{
    public enum DisplayObjectType
    {
        None = 0,
        BussinessPartner = 2,
        SalesOpportunity = 97,
        SalesQuotation = 23,
        SalesOrders = 17,
        SalesInvoice = 13,
        PurchaseQuotation = 540000006,
        PurchaseOrder = 22,
        PurchaseInvoice = 18,
        Activity = 33,
        ServiceCall = 191,
        VendorPayment = 46,
        IncomingPayment = 24,
        Delivery = 15
    }
}
