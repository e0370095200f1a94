/*
 * Returns the rate found for a currency and posting date, tagged with the same GetCurrencyRates
 * transfer type as CurrencyRatesRequest. An instance built with the parameterless constructor
 * carries a Rate of zero.
 */
using System;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class CurrencyRatesResponse : IDataResponse
    {
        public TransferDataType TransferType { get; set; }
        public decimal Rate { get; set; }
        public DateTime PostingDate { get; set; }
        public string Currency { get; set; }

        public CurrencyRatesResponse(decimal rate, string currency, DateTime postingDate) : this()
        {
            Rate = rate;
            Currency = currency;
            PostingDate = postingDate;
        }

        public CurrencyRatesResponse()
        {
            TransferType = TransferDataType.GetCurrencyRates;
        }
    }
}
