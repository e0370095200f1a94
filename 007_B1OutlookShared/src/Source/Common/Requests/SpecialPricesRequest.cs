/*
 * Asks one database for the special price of an item for a given card code, quantity and date. The
 * chained parameterless constructor sets the tag that the matching response also uses.
 */
using System;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class SpecialPricesRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        #region IDatabaseRequest Members

        public string DatabaseToWorkWith { get; set; }

        #endregion

        public string CardCode { get; set; }

        public string ItemCode { get; set; }

        public decimal Quantity { get; set; }

        public DateTime Date { get; set; }

        public SpecialPricesRequest(string databaseToWorkWith, string cardCode, string itemCode, decimal quantity, DateTime date) : this()
        {
            DatabaseToWorkWith = databaseToWorkWith;
            CardCode = cardCode;
            ItemCode = itemCode;
            Quantity = quantity;
            Date = date;
        }

        public SpecialPricesRequest()
        {
            TransferType = TransferDataType.SpecialPricesRequest;
        }
    }
}
