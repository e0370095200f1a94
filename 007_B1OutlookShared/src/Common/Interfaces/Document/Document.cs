/*
 * Describes a sales or purchase document as a set of properties. These cover header identity,
 * partner, dates, discounts, currency, addresses, lines and user-defined fields. It also defines
 * ObjectType, the numeric code used to tag objects, and IResponse, which AbsenceAddUpdateResponse
 * implements.
 */
using System;
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    /// <summary>
    /// Some members have only a getter: the discount amount, DocumentTotal, TaxSum, Freight,
    /// TotalBeforeDiscount and Title. Callers cannot assign them through this interface.
    /// </summary>
    public interface ISapDocument
    {
        string Database { get; set; }
        ObjectType ObjectType { get; set; }
        ItemOrService ItemOrService { get; set; }
        int DocEntry { get; set; }
        int DocNum { get; set; }
        string CardCode { get; set; }
        string CardName { get; set; }
        int ContactPersonCode { get; set; }
        string ReferenceNumber { get; set; }
        INumberingSeries NumberingSeries { get; set; }
        string StatusCode { get; set; }
        DateTime DocDate { get; set; }
        DateTime DocDueDate { get; set; }
        DateTime TaxDate { get; set; }
        int SalesEmployeeCode { get; set; }
        int EmployeeOwnerId { get; set; }
        string Remarks { get; set; }
        /// <summary>
        /// The header discount percentage is settable, but the matching amount is get-only.
        /// </summary>
        decimal HeaderLevelDiscountPercentage { get; set; }
        decimal HeaderLevelDiscountAmount { get; }
        int PaymentTermsCode { get; set; }
        string ProjectCode { get; set; }
        CurrencySource CurrencySource { get; set; }
        string DocumentCurrency { get; set; }
        decimal DocumentCurrencyRate { get; set; }
        decimal DocumentTotal { get; }
        decimal TaxSum { get; }
        decimal Freight { get; }
        IDocumentAddress ShipToAddress { get; set; }
        IDocumentAddress BillToAddress { get; set; }
        List<ISapDocumentLine> Lines { get; set; }
        List<IUdfEx> Udfs { get; set; }
        decimal TotalBeforeDiscount { get; }
        string Title { get; }
    }

    /// <summary>
    /// Values are numeric object codes. For example, SalesOrders is 17 and PurchaseRequest is
    /// 1470000113. Several names share one value.
    /// </summary>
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
         /// <summary>
         /// VendorPayment and OutgoingPayment are both 46, so the two names compare equal.
         /// </summary>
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
        OutgoingPayment = 46,
        ProductionOrder = 202,
        ItemMasterData = 4,
        /// <summary>
        /// Everything from here down is an alias of an earlier member, except Dummy (-999). For
        /// example, SalesOrder and SALESORDER both equal SalesOrders (17).
        /// </summary>
        RelatedDoc_None = None,
        BusinessPartners = BusinessPartner,
        Contact = ContactEmployees,
        ContactPerson = ContactEmployees,
        GeneralActivity = Activity,
        CreditMemo = SalesCreditMemo,
        Dummy = -999,
        GoodsReceiptPO = GoodsReceiptPo,
        SalesOrder = SalesOrders,
        PurchaseReturn = GoodsReturn,
        SALESORDER = SalesOrders,
    }

    /// <summary>
    /// Identifies a created or updated object by its code, its display code, the database it
    /// belongs to and its ObjectType.
    /// </summary>
    public interface IResponse
    {
        string Code { get; set; }
        string DisplayCode { get; set; }
        string Database { get; set; }
        ObjectType ObjectType { get; set; }
    }
}
