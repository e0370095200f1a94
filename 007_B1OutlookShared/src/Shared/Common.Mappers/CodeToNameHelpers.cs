/*
 * Static lookups that turn SAP codes or object kinds into translated display names, an enum value
 * or a header table name. Each switch compares exact, case-sensitive values. When nothing matches,
 * the fallback differs by helper. The name helpers return the input code unchanged.
 * ObjectTypeToNameHelper returns the enum's ToString. The currency helper returns LocalCurrency.
 * The table helper returns an empty string. The DataExplorerListType overload works only because
 * it converts the list value through int into an ObjectType before looking up the table.
 */
using Common.IXVONIX;
using Common.Model;
using Common.Model.DataExplorer;

namespace Common.Mappers
{
    /// <summary>
    /// The name of an activity's action code (OCLG.Action).
    /// </summary>
    public static class ActivityActionCodeToNameHelper
    {
        /// <summary>
        /// Maps the one-letter action codes to TranslationShared texts. "E" gives Note and "N"
        /// gives Other. Any unmatched value, including lowercase letters and null, is returned as
        /// is, so GetName("X") gives "X".
        /// </summary>
        public static string GetName(string code)
        {
            switch (code)
            {
                case "C":
                    return TranslationShared.PhoneCall;
                case "M":
                    return TranslationShared.Meeting;
                case "T":
                    return TranslationShared.Task;
                case "E":
                    return TranslationShared.Note;
                case "P":
                    return TranslationShared.Campaign;
                case "N":
                    return TranslationShared.Other;
                default:
                    return code;
            }
        }
    }

    /// <summary>
    /// The currency source of a document (CurSource: L, S, C).
    /// </summary>
    public static class CurrencySourceCodeToEnumHelper
    {
        /// <summary>
        /// Only "S" and "C" are recognised. "L", null, lowercase letters or any unknown code all
        /// give LocalCurrency, so a bad code is not reported.
        /// </summary>
        public static CurrencySource GetEnumFromCode(string code)
        {
            switch (code)
            {
                case "S":
                    return CurrencySource.SystemCurrency;
                case "C":
                    return CurrencySource.BpCurrency;
                default:
                    return CurrencySource.LocalCurrency;
            }
        }
    }

    /// <summary>
    /// The name of a document's status (DocStatus: O, C).
    /// </summary>
    public static class DocumentStatusCodeToNameHelper
    {
        /// <summary>
        /// Only uppercase "O" and "C" are translated. Anything else, for example "o" or "D", comes
        /// back unchanged, and null stays null.
        /// </summary>
        public static string GetNameFromCode(string code)
        {
            switch (code)
            {
                case "O":
                    return TranslationShared.Open;
                case "C":
                    return TranslationShared.Closed;
                default:
                    return code;
            }
        }
    }

    /// <summary>
    /// The name of a sales opportunity's status (OOPR.Status: O, W, L).
    /// </summary>
    public static class OpportunityStatusCodeToNameHelper
    {
        /// <summary>
        /// Uses the same open and won/lost texts as elsewhere in TranslationShared. Unknown codes
        /// come back unchanged.
        /// </summary>
        public static string GetName(string code)
        {
            switch (code)
            {
                case "O":
                    return TranslationShared.Open;
                case "W":
                    return TranslationShared.Won;
                case "L":
                    return TranslationShared.Lost;
                default:
                    return code;
            }
        }
    }

    /// <summary>
    /// The name of a kind of SAP object.
    /// </summary>
    public static class ObjectTypeToNameHelper
    {
        /// <summary>
        /// Sales invoice, credit memo and down payment use the AR texts, and their purchase
        /// counterparts use the AP texts.
        /// </summary>
        public static string GetNameFromObjectType(ObjectType objectType)
        {
            switch (objectType)
            {
                case ObjectType.BusinessPartner:
                    return TranslationShared.BusinessPartner;
                case ObjectType.SalesOpportunity:
                    return TranslationShared.Opportunity;
                case ObjectType.SalesQuotation:
                    return TranslationShared.SalesQuotation;
                case ObjectType.SalesOrders:
                    return TranslationShared.SalesOrder;
                case ObjectType.SalesInvoice:
                    return TranslationShared.ARInvoice;
                case ObjectType.PurchaseQuotation:
                    return TranslationShared.PurchaseQuotation;
                case ObjectType.PurchaseOrder:
                    return TranslationShared.PurchaseOrder;
                case ObjectType.PurchaseInvoice:
                    return TranslationShared.APInvoice;
                case ObjectType.Activity:
                    return TranslationShared.Activity;
                case ObjectType.ServiceCall:
                    return TranslationShared.ServiceCall;
                case ObjectType.OutgoingPayment:
                    return TranslationShared.OutgoingPayment;
                case ObjectType.IncomingPayment:
                    return TranslationShared.IncomingPayment;
                case ObjectType.Delivery:
                    return TranslationShared.Delivery;
                case ObjectType.ContactEmployees:
                    return TranslationShared.ContactPerson;
                case ObjectType.Return:
                    return TranslationShared.Return;
                case ObjectType.SalesCreditMemo:
                    return TranslationShared.ARCreditMemo;
                case ObjectType.SalesDownPayment:
                    return TranslationShared.ARDownPayment;
                case ObjectType.PurchaseRequest:
                    return TranslationShared.PurchaseRequest;
                case ObjectType.GoodsReceiptPo:
                    return TranslationShared.GoodsReceiptPO;
                case ObjectType.GoodsReturn:
                    return TranslationShared.GoodsReturn;
                case ObjectType.PurchaseCreditMemo:
                    return TranslationShared.APCreditMemo;
                case ObjectType.PurchaseDownPayment:
                    return TranslationShared.APDownPayment;
                case ObjectType.ProductionOrder:
                    return TranslationShared.ProductionOrder;
                case ObjectType.ItemMasterData:
                    return TranslationShared.ItemMasterData;
                // Kinds without a case print their enum member name. A numeric value that no
                // member defines prints as its number.
                default:
                    return objectType.ToString();
            }
        }
    }

    /// <summary>
    /// The header table of a kind of SAP object.
    /// </summary>
    public static class ObjectTypeToTableHelper
    {
        /// <summary>
        /// Only the listed object kinds have a table.
        /// </summary>
        public static string GetTableFromObjectType(ObjectType objectType)
        {
            switch (objectType)
            {
                case ObjectType.BusinessPartner:
                    return "OCRD";
                case ObjectType.ContactEmployees:
                    return "OCPR";
                case ObjectType.SalesOpportunity:
                    return "OOPR";
                case ObjectType.Activity:
                    return "OCLG";
                case ObjectType.ServiceCall:
                    return "OSCL";
                case ObjectType.SalesQuotation:
                    return "OQUT";
                case ObjectType.SalesOrders:
                    return "ORDR";
                case ObjectType.Delivery:
                    return "ODLN";
                case ObjectType.Return:
                    return "ORDN";
                case ObjectType.SalesInvoice:
                    return "OINV";
                case ObjectType.SalesCreditMemo:
                    return "ORIN";
                case ObjectType.SalesDownPayment:
                    return "ODPI";
                case ObjectType.PurchaseRequest:
                    return "OPRQ";
                case ObjectType.PurchaseQuotation:
                    return "OPQT";
                case ObjectType.PurchaseOrder:
                    return "OPOR";
                case ObjectType.GoodsReceiptPo:
                    return "OPDN";
                case ObjectType.GoodsReturn:
                    return "ORPD";
                case ObjectType.PurchaseInvoice:
                    return "OPCH";
                case ObjectType.PurchaseCreditMemo:
                    return "ORPC";
                case ObjectType.PurchaseDownPayment:
                    return "ODPO";
                case ObjectType.IncomingPayment:
                    return "ORCT";
                case ObjectType.OutgoingPayment:
                    return "OVPM";
                case ObjectType.ProductionOrder:
                    return "OWOR";
                case ObjectType.ItemMasterData:
                    return "OITM";
                // Unmapped kinds return string.Empty, not null, so callers should check for an
                // empty result before using it.
                default:
                    return string.Empty;
            }
        }

        /// <summary>The lists of the data explorer are numbered as the SAP objects they show.</summary>
        public static string GetTableFromObjectType(DataExplorerListType listType)
        {
            // A list value equal to an ObjectType's number gets that object's table. A list value
            // with no mapped ObjectType reaches the default branch and returns an empty string.
            return GetTableFromObjectType((ObjectType)(int)listType);
        }
    }
}
