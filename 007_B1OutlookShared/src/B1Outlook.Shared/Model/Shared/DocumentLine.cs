/*
 * Holds one line of a document: item, quantities, unit price, discount, line total, GL account,
 * tax code, status and currency.
 */
namespace Common.Model
{
	public class DocumentLine
	{
		public int LineNumber { get; set; }
		public string ItemCode { get; set; }
		public string ItemDescription { get; set; }
		public decimal Quantity { get; set; }
		public decimal OpenQuantity { get; set; }
		public decimal UnitPrice { get; set; }
		public decimal DiscountPercentage { get; set; }
		public decimal LineTotal { get; set; }
		public string GlAccountCode { get; set; }
		public TaxCode TaxCode { get; set; }
		public Status LineStatus { get; set; }
		public string LineCurrency { get; set; }

		/// <summary>
		/// Copies each argument into its property. LineTotal and OpenQuantity are taken as given
		/// and are not worked out from Quantity, UnitPrice or DiscountPercentage.
		/// </summary>
		public DocumentLine(int lineNumber, string itemCode, string itemDescription, decimal quantity, decimal openQuantity, decimal unitPrice, decimal discountPercentage, decimal lineTotal, string glAccountCode, TaxCode taxCode, Status lineStatus, string lineCurrency)
		{
			LineNumber = lineNumber;
			ItemCode = itemCode;
			ItemDescription = itemDescription;
			Quantity = quantity;
			OpenQuantity = openQuantity;
			UnitPrice = unitPrice;
			DiscountPercentage = discountPercentage;
			LineTotal = lineTotal;
			GlAccountCode = glAccountCode;
			TaxCode = taxCode;
			LineStatus = lineStatus;
			LineCurrency = lineCurrency;
		}
		
		/// <summary>
		/// Leaves every property at its default so the line can be filled through the setters.
		/// </summary>
		public DocumentLine()
		{
		}
	}
}
