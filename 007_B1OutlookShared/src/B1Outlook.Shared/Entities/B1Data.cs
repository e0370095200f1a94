/*
 * Defines shared enumerations for document models: address kinds, currency source, what triggered
 * a header or line change, item versus service, payment object types and user kinds. It also
 * declares an empty abstract base, B1Data.
 */
namespace Common.Model
{
    public enum AddressType
    {
        [System.ComponentModel.Description("Ship To (Default)")]
        ShipTo = 0,
        [System.ComponentModel.Description("Bill To (Default)")]
        BillTo = 1,
        [System.ComponentModel.Description("Ship To")]
        SecondaryShipTo = 2,
        [System.ComponentModel.Description("Bill To")]
        SecondaryBillTo = 3,
        /// <summary>
        /// These aliases reuse the values 0 and 1, so Ship, Shipping and Ship_To all equal ShipTo.
        /// Both, Other and Unknown have distinct values.
        /// </summary>
        Ship_To = ShipTo,
        Bill_To = BillTo,
        Ship = ShipTo,
        Shipping = ShipTo,
        Bill = BillTo,
        Billing = BillTo,
        Both = 4,
        Other = 5,
        Unknown = -1,
    }

    public enum CurrencySource
    {
        LocalCurrency = 1,
        SystemCurrency = 2,
        BpCurrency = 3,
        /// <summary>
        /// Document and Company both equal LocalCurrency (1). System and BusinessPartner equal 2
        /// and 3.
        /// </summary>
        Document = LocalCurrency,
        Company = LocalCurrency,
        System = SystemCurrency,
        BusinessPartner = BpCurrency,
    }

    public enum HeaderSourceOfChange
    {
        DiscountPercentage,
        DiscountAmount,
        Lines
    }

    public enum LineSourceOfChange
    {
        PostingDate,
        LineCurrency,
        LineUnitPrice
    }

    public enum ItemOrService
    {
        Item = 1,
        Service = 2
    }

    public abstract class B1Data
    {
    }

    public enum PaymentDocumentObjectType
    {
        /// <summary>
        /// These values match ObjectType.IncomingPayment (24) and ObjectType.OutgoingPayment (46).
        /// </summary>
        IncomingPayment = 24,
        OutgoingPayment = 46
    }

    public enum UserType
    {
        User = 0,
        Employee = 1,
        /// <summary>
        /// B1User equals User (0) and BusinessPartnerAsContact equals Employee (1).
        /// </summary>
        B1User = User,
        BusinessPartnerAsContact = Employee,
    }
}
