/*
 * Values are sparse codes, not positions, so each one must be kept exactly as it is. None (0) is
 * what an unset ObjectType field holds.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    public enum ObjectType
    {
        None = 0,
        BusinessPartner = 2,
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
        Delivery = 15,
        ContactEmployees = 11,
    }
}
