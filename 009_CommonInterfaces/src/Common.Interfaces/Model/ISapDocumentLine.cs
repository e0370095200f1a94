/*
 * Document line contract: item, description, quantity, price, discount, tax code, warehouse,
 * project, delivery date, currency, GL account, UDF list and line total are read-write;
 * IsEmptyLine and IsPartiallyPaid are read-only; GetTaxSum returns a decimal tax sum given a
 * header-level discount percentage.
 */
using System;
using System.Collections.Generic;

namespace Common.Interfaces.Model
{
    public interface ISapDocumentLine
    {
        int LineNum { get; set; }
        string ItemCode { get; set; }
        string Description { get; set; }
        decimal Quantity { get; set; }
        string GlAccount { get; set; }
        List<IUdfEx> Udfs { get; set; }
        string Currency { get; set; }
        decimal UnitPrice { get; set; }
        decimal DiscountPercentage { get; set; }
        string TaxOrVatCode { get; set; }
        string Warehouse { get; set; }
        string Project { get; set; }
        DateTime DeliveryDate { get; set; }
        bool ExistingLine { get; set; }
        bool IsEmptyLine { get; }
        decimal LineTotal { get; set; }
        bool IsPartiallyPaid { get; }
        decimal GetTaxSum(decimal headerLevelDiscountPercentage);
    }
}
