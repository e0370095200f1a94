/*
 * Holds a decimal rate for a currency on a date. It is tagged with the same ExchangeRates transfer
 * type as ExchangeRateRequest, set by the parameterless constructor that the three-argument one
 * chains to.
 */
using System;
using Common.Interfaces.Model;

namespace Common.Model {
    public class ExchangeRateResponse : IDataResponse {
        public TransferDataType TransferType { get; set; }
        public DateTime Date { get; set; }
        public string Currency { get; set; }
        public decimal Rate { get; set; }

        public ExchangeRateResponse(DateTime date, string currency, decimal rate) : this() {
            Date = date;
            Currency = currency;
            Rate = rate;
        }

        public ExchangeRateResponse() {
            TransferType = TransferDataType.ExchangeRates;
        }
    }
}
