/*
 * Returns the special price for an item, together with a default warehouse and tax code.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    /// <summary>
    /// Holds the undiscounted price for the whole quantity and derives per-unit figures from it.
    /// Example: total 120, Quantity 4, DiscountPercentage 10 gives 30 before discount, a 3 discount
    /// and 27 after.
    /// </summary>
    public class SpecialPriceResult
    {
        public decimal Quantity { get; set; }

        public decimal FullPriceForAllQuantityWithoutDiscount { get; set; }

        public SpecialPriceResult(string currency, decimal discountPercentage, decimal fullPriceForAllQuantityWithoutDiscount, decimal quantity)
        {
            Currency = currency;
            DiscountPercentage = discountPercentage;
            FullPriceForAllQuantityWithoutDiscount = fullPriceForAllQuantityWithoutDiscount;
            Quantity = quantity;
        }

        public string Currency { get; set; }

        public decimal DiscountPercentage { get; set; }

        public decimal DiscountAmount
        {
            get
            {
                return UnitPriceBeforeDiscount * DiscountPercentage / 100;
            }
        }

        public decimal UnitPriceBeforeDiscount
        {
            get
            {
                // A zero quantity gives 0 instead of a division by zero, so the discount and the
                // after-discount price become 0 as well.
                if (Quantity == 0)
                {
                    return 0;
                }

                return FullPriceForAllQuantityWithoutDiscount / Quantity;
            }
        }

        public decimal UnitPriceAfterDiscount
        {
            get
            {
                return UnitPriceBeforeDiscount - DiscountAmount;
            }
        }
    }

    public class SpecialPricesResponse : IDataResponse
    {
        public TransferDataType TransferType { get; set; }

        public SpecialPriceResult SpecialPrice { get; set; }

        public string DefaultWarehouse { get; set; }

        public string DefaultTaxCode { get; set; }

        public SpecialPricesResponse(SpecialPriceResult specialPrice, string defaultWarehouse, string defaultTaxCode) : this()
        {
            SpecialPrice = specialPrice;
            DefaultWarehouse = defaultWarehouse;
            DefaultTaxCode = defaultTaxCode;
        }

        public SpecialPricesResponse()
        {
            // The response reuses the SpecialPricesRequest tag, the same one the request sets.
            TransferType = TransferDataType.SpecialPricesRequest;
        }
    }
}
