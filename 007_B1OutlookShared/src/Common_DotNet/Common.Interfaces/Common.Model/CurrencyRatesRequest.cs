/*
 * Asks one database for the rate of a currency on a posting date. The three-argument constructor
 * takes the currency before the date, the reverse of the property order. It chains to the
 * parameterless constructor, which sets TransferType to GetCurrencyRates.
 */
using System;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class CurrencyRatesRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public DateTime PostingDate { get; set; }
        public string CurrentCurrency { get; set; }

        public CurrencyRatesRequest(string databaseToWorkWith, string currentCurrency, DateTime postingDate) : this()
        {
            DatabaseToWorkWith = databaseToWorkWith;
            CurrentCurrency = currentCurrency;
            PostingDate = postingDate;
        }

        public CurrencyRatesRequest()
        {
            TransferType = TransferDataType.GetCurrencyRates;
        }
    }
}
