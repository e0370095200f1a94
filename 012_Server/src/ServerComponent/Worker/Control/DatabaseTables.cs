/*
 * Gives readable names to the short database table codes used by the worker. The codes are
 * compile-time string constants grouped under a nested struct and read as
 * DatabaseTables.Table.Name. No state is kept and no code runs here.
 */
namespace ServerComponent.Worker.Control
{
    public static class DatabaseTables
    {
        /// <summary>
        /// The struct has no instance members and only groups the constants. Because they are
        /// const, each value is copied into every calling assembly at compile time, so changing one
        /// means rebuilding those assemblies.
        /// </summary>
        public struct Table
        {
            // Foreign
            public const string Activities = "OCLG";

            // Shared
            public const string ServiceCall = "OSCL";
            public const string BusinessPartners = "OCRD";
            public const string BusinessPartnerContactPersons = "OCPR";
            public const string ItemMasterData = "OITM";
            /// <summary>
            /// This holds the same code as BusinessPartnerContactPersons, so both names point to
            /// one table and cannot both be case labels in one switch.
            /// </summary>
            public const string Contacts = "OCPR";
            public const string SalesOpportunities = "OOPR";

            // HR
            public const string AbsenceInformation = "HEM1";

            // Logistics
            // Sales Tables
            public const string SalesQuotations = "OQUT";
            /// <summary>
            /// A line-table code drops the header code's leading letter and adds 1, so OQUT becomes
            /// QUT1. The invoice and purchase pairs below follow the same pattern.
            /// </summary>
            public const string SalesQuotationLines = "QUT1";
            public const string SalesOrders = "ORDR";
            public const string SalesOrderLines = "RDR1";
            public const string SalesInvoices = "OINV";
            public const string SalesInvoiceLines = "INV1";

            // Purchase Tables
            public const string PurchaseQuotations = "OPQT";
            public const string PurchaseQuotationLines = "PQT1";
            public const string PurchaseOrders = "OPOR";
            public const string PurchaseOrderLines = "POR1";
            public const string PurchaseInvoices = "OPCH";
            public const string PurchaseInvoiceLines = "PCH1";

            // Other
            public const string Delivery = "ODLN";
            public const string Return = "ORDN";

            // Credit Memo
            public const string SalesCreditMemo = "ORIN";

            // Down Payments
            public const string SalesDownPayment = "ODPI";

            // Purchasing
            public const string PurchaseRequest = "OPRQ";
            public const string GoodsReceiptPo = "OPDN";
            public const string GoodsReturn = "ORPD";
            public const string PurchaseCreditMemo = "ORPC";
            public const string PurchaseDownPayment = "ODPO";

            // Payments
            public const string IncomingPayment = "ORCT";
            public const string OutgoingPayment = "OVPM";

            // Manufacturing
            public const string ProductionOrder = "OWOR";

            // Projects
            public const string Projects = "OPRJ";
        }
    }
}
