// ReSharper disable once CheckNamespace
namespace Common.Model
{
    /// <summary>
    /// Members carry fixed numeric codes, and many names are aliases sharing one code, so values
    /// compare equal across names.
    /// </summary>
    public enum DocumentObjectType
    {
        /// <summary>
        /// Unknown and UnKnown below share this -1 value.
        /// </summary>
        None = -1,
        SalesQuotation = 23,
        SalesOrders = 17,
        Delivery = 15,
        Return = 16,
        SalesInvoice = 13,
        SalesCreditMemo = 14,
        SalesDownPayment = 203,

        PurchaseRequest = 1470000113,
        PurchaseQuotation = 540000006,
        PurchaseOrder = 22,
        GoodsReceiptPo = 20,
        GoodsReturn = 21,
        PurchaseInvoice = 18,
        PurchaseCreditMemo = 19,
        PurchaseDownPayment = 204,
        /// <summary>
        /// From here on, every member reuses an earlier value, so ToString on such a value may
        /// return any of the names sharing it.
        /// </summary>
        Unknown = None,
        PurchaseDelivery = GoodsReceiptPo,
        PurchaseReturn = GoodsReturn,
        SalesDelivery = Delivery,
        SalesOrder = SalesOrders,
        SalesQuote = SalesQuotation,
        SalesReturn = Return,
        SalesPurchaseRequest = PurchaseRequest,
        SalesBlanktQuote = PurchaseQuotation,
        UnKnown = None,
        Invoice = SalesInvoice,
        Quotation = SalesQuotation,
        Order = SalesOrders,
    }
}
