/*
 * Holds one line of a business document: item or account, quantities, price, discount, tax,
 * warehouse, delivery date, custom fields and a link to the base line it was copied from.
 * CalculateLineTotal writes LineTotal, and GetTaxSum reads it, so totals must be calculated before
 * tax is asked for. The read-only flags compare Quantity with OpenQuantity and check the closed
 * state to decide whether the line is partly processed, empty or deletable.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class SapDocumentLine : ISapDocumentLine, ILineUdfs
    {
        #region Constructors

        public SapDocumentLine(int lineNum, string itemCode, string description, decimal quantity, decimal openQuantity, string currency, decimal unitPrice, decimal discountPercentage,
            string taxOrVatCode, decimal taxOrVatPercentage, string warehouse, string glAccount, bool existingLine, decimal lineRate, bool specialPriceSet, string project, DateTime deliveryDate, decimal inStock, List<IUdfEx> udfs,
            int baseEntry, int baseLine, int baseRef, int baseType, bool isLineClosed)
        {
            LineNum = lineNum;
            ItemCode = itemCode;
            Description = description;
            Quantity = quantity;
            OpenQuantity = openQuantity;
            Currency = currency;
            UnitPrice = unitPrice;
            DiscountPercentage = discountPercentage;
            TaxOrVatCode = taxOrVatCode;
            TaxOrVatPercentage = taxOrVatPercentage;
            Warehouse = warehouse;
            GlAccount = glAccount;
            ExistingLine = existingLine;
            LineRate = lineRate;
            SpecialPriceSet = specialPriceSet;
            Project = project;
            DeliveryDate = deliveryDate;
            InStock = inStock;
            Udfs = udfs;
            BaseEntry = baseEntry;
            BaseLine = baseLine;
            BaseRef = baseRef;
            BaseType = baseType;
            IsLineClosed = isLineClosed;
        }

        public SapDocumentLine()
        {
        }

        /// <summary>
        /// Builds a line that gets its own copy of the custom fields: the list is serialized to
        /// JSON and read back as concrete UdfEx objects, so later edits to this line's fields do
        /// not reach the caller's objects.
        /// </summary>
        public SapDocumentLine(List<IUdfEx> udfs)
        {
            // Only this constructor sets -1 here; the parameterless one leaves BaseType at 0.
            BaseType = -1;
            Udfs = new List<IUdfEx>(JsonConvert.DeserializeObject<List<UdfEx>>(JsonConvert.SerializeObject(udfs)));
        }

        #endregion Constructors

        #region Properties

        public int LineNum { get; set; }

        public string ItemCode { get; set; }

        public string Description { get; set; }

        public decimal Quantity { get; set; }

        public string GlAccount { get; set; }

        /// <summary>
        /// The converter lets the interface-typed list be read back from JSON, because each element
        /// is created as a UdfEx.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfEx, UdfEx>))]
        public List<IUdfEx> Udfs { get; set; }

        public decimal OpenQuantity { get; set; }

        public string Currency { get; set; }

        public decimal UnitPrice { get; set; }

        public decimal DiscountPercentage { get; set; }

        public string TaxOrVatCode { get; set; }

        public decimal TaxOrVatPercentage { get; set; }

        public string Warehouse { get; set; }

        public string Project { get; set; }

        public DateTime DeliveryDate { get; set; }

        public decimal InStock { get; set; }

        /// <summary>
        /// Picks the exchange rate by source (1 for Company, the given rate for System or
        /// BusinessPartner) and stores price × quantity × rate ÷ line rate, less the line discount.
        /// Example: UnitPrice 10, Quantity 3, rate 2, LineRate 4, DiscountPercentage 25 gives
        /// 10×3×2÷4 = 15, then 15 × 0.75 = 11.25. An unknown source throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void CalculateLineTotal(CurrencySource currencySource, decimal systemCurrencyRate, decimal bpCurrencyRate)
        {
            decimal rateToApply;

            switch (currencySource)
            {
                case CurrencySource.Company:
                    rateToApply = 1;
                    break;
                case CurrencySource.System:
                    rateToApply = systemCurrencyRate;
                    break;
                case CurrencySource.BusinessPartner:
                    rateToApply = bpCurrencyRate;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // A zero LineRate counts as 1 so the division can go ahead. A zero Quantity also
            // counts as 1, so an empty quantity still shows the price of one unit.
            var lineRate = LineRate == 0 ? 1 : LineRate;
            var quantity = Quantity == 0 ? 1 : Quantity;

            try
            {
                LineTotal = (UnitPrice * quantity * rateToApply / lineRate) * (1 - DiscountPercentage / 100);
            }
            catch (DivideByZeroException)
            {
                LineTotal = 0;
            }
        }

        public decimal LineTotal { get; set; }

        public bool ExistingLine { get; set; }

        public decimal LineRate { get; set; }

        public bool SpecialPriceSet { get; set; }

        /// <summary>
        /// Takes the header discount off the stored LineTotal and then applies the line's tax rate.
        /// Example: LineTotal 200, header discount 10, tax 20 gives (200 − 20) × 20 ÷ 100 = 36. The
        /// result is stale if CalculateLineTotal has not been run since the price fields last
        /// changed.
        /// </summary>
        public decimal GetTaxSum(decimal headerLevelDiscountPercentage)
        {
            return ((LineTotal - LineTotal * headerLevelDiscountPercentage / 100) * TaxOrVatPercentage / 100);
        }

        #endregion Properties

        #region Base Document values

        public int BaseEntry { get; set; }

        public int BaseRef { get; set; }

        public int BaseLine { get; set; }

        public int BaseType { get; set; }

        #endregion Base Document values

        public bool IsLineClosed { get; set; }

        /// <summary>
        /// True whenever the two quantities differ in either direction, so it is also true when
        /// OpenQuantity is larger than Quantity.
        /// </summary>
        public bool IsPartiallyPaid
        {
            get { return Quantity != OpenQuantity; }
        }

        /// <summary>
        /// A line counts as empty only when both the item code and the account are null, empty or
        /// whitespace.
        /// </summary>
        public bool IsEmptyLine
        {
            get { return string.IsNullOrWhiteSpace(ItemCode) && string.IsNullOrWhiteSpace(GlAccount); }
        }

        /// <summary>
        /// The line can be deleted if it is untouched (open equals total quantity) or not closed;
        /// only a closed line whose quantities differ is blocked.
        /// </summary>
        public bool CanBeDeleted
        {
            get
            {
                return Quantity == OpenQuantity || !IsLineClosed;
            }
        }
    }
}
