/*
 * Numbers business object kinds by fixed codes; None (0) is the default.
 */
namespace Common.Interfaces.Model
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
        Return = 16,
        SalesCreditMemo = 14,
        SalesDownPayment = 203,
        PurchaseRequest = 1470000113,
        GoodsReceiptPo = 20,
        GoodsReturn = 21,
        PurchaseCreditMemo = 19,
        PurchaseDownPayment = 204,
        /// <summary>
        /// Shares 46 with VendorPayment, so the two compare equal, ToString on 46 may return either
        /// name, and one switch can't list both.
        /// </summary>
        OutgoingPayment = 46,
        ProductionOrder = 202,
        ItemMasterData = 4
    }
}
