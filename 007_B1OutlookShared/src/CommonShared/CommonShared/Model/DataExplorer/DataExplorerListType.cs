/*
 * Lists the activity, opportunity and sales and purchase document types the data explorer shows,
 * each with a fixed numeric code.
 */
namespace Common.Model.DataExplorer
{
    public enum DataExplorerListType
    {

        Activities      = 33,
        Opportunities   = 97,

        ArQuotations    = 23,
        ArOrders        = 17,
        ArDeliveries    = 15,
        ArInvoices      = 13,
        ArCreditNotes   = 14,

        ApQuotations    = 540000006,
        ApOrders        = 22,
        ApDeliveries    = 20,
        ApInvoices      = 18,
        ApCreditNotes   = 19,

        /// <summary>
        /// The unprefixed names are aliases of Ar or Ap members, e.g. Orders equals ArOrders (17)
        /// and GoodsReceiptPO equals ApDeliveries (20), so casts cannot tell them apart.
        /// </summary>
        Quotations = ArQuotations,

        Orders = ArOrders,

        Deliveries = ArDeliveries,

        Invoices = ArInvoices,

        CreditNotes = ArCreditNotes,

        PurchaseOrders = ApOrders,

        PurchaseInvoice = ApInvoices,

        GoodsReceiptPO = ApDeliveries,

        Reservations = 540000007,

        ReturnRequest = 540000008,
    }
}
