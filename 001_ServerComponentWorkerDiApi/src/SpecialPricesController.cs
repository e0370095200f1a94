/*
 * Asks the SAP company service for the price a business partner gets for an item at a given
 * quantity and date, and returns the currency, discount and price as a SpecialPriceResult.
 */
namespace ServerComponent.Worker.DiApi.Control
{
    using System;
    using System.Runtime.InteropServices;

    using Common.Model;

    using SAPbobsCOM;

    /// <summary>
    /// The special prices controller.
    /// </summary>
    public class SpecialPricesController
    {
        public SpecialPriceResult GetItemPrice(ICompany company, string cardCode, string itemCode, decimal quantity, DateTime date)
        {
            CompanyService companyService = company.GetCompanyService();

            ItemPriceParams itemPriceParams = (ItemPriceParams)companyService.GetDataInterface(CompanyServiceDataInterfaces.csdiItemPriceParams);

            itemPriceParams.CardCode = cardCode;
            itemPriceParams.ItemCode = itemCode;
            itemPriceParams.Date = date;
            // The DI API takes the quantity as a double, so the decimal is converted here; the
            // result carries the original decimal.
            itemPriceParams.InventoryQuantity = (double)quantity;

            ItemPriceReturnParams itemPriceReturnParams = companyService.GetItemPrice(itemPriceParams);

            // The values are copied out before the COM objects are released below.
            var currency = itemPriceReturnParams.Currency;
            var discount = itemPriceReturnParams.Discount;
            var price = itemPriceReturnParams.Price;

            // Releases the service and both parameter objects only if they are COM wrappers; none
            // of them is used after release.
            if (Marshal.IsComObject(companyService)) Marshal.ReleaseComObject(companyService);
            if (Marshal.IsComObject(itemPriceParams)) Marshal.ReleaseComObject(itemPriceParams);
            if (Marshal.IsComObject(itemPriceReturnParams)) Marshal.ReleaseComObject(itemPriceReturnParams);

            return new SpecialPriceResult(currency, Convert.ToDecimal(discount), Convert.ToDecimal(price), quantity);
        }
    }
}
