/*
 * Holds the database table names that server queries refer to, as compile-time constants so they
 * can be used in query strings and switch labels.
 */
namespace B1Outlook.Server.Control
{
    static class DatabaseTables
    {
        /// <summary>
        /// The nested struct only groups the constants, so callers write
        /// DatabaseTables.Table.Contacts.
        /// </summary>
        public struct Table
        {
            public const string Activities = "OCLG";
            public const string ServiceCall = "OSCL";
            public const string BusinessPartners = "OCRD";
            public const string Contacts = "OCPR";
            public const string SalesOpportunities = "OOPR";
            public const string AbsenceInformation = "HEM1";
            /// <summary>
            /// Each document type has a header table and a matching Lines table holding its rows,
            /// listed here as adjacent pairs.
            /// </summary>
            public const string SalesQuotations = "OQUT";
            public const string SalesQuotationLines = "QUT1";
            public const string SalesOrders = "ORDR";
            public const string SalesOrderLines = "RDR1";
            public const string SalesInvoices = "OINV";
            public const string SalesInvoiceLines = "INV1";
            public const string PurchaseQuotations = "OPQT";
            public const string PurchaseQuotationLines = "PQT1";
            public const string PurchaseOrders = "OPOR";
            public const string PurchaseOrderLines = "POR1";
            public const string PurchaseInvoices = "OPCH";
            public const string PurchaseInvoiceLines = "PCH1";
        }
       
    }
}
