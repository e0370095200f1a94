/*
 * Asks one database for a currency's rate on a given date. The chained parameterless constructor
 * sets the ExchangeRates transfer type, which is the same value ExchangeRateResponse uses.
 */
using System;
using Common.Interfaces.Model;

namespace Common.Model {
    public class ExchangeRateRequest : ISingleDatabaseRequest {
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public DateTime Date { get; set; }
        public string Currency { get; set; }

        public ExchangeRateRequest(
            string databaseToWorkWith,
            DateTime date,
            string currency
        ) : this() {
            DatabaseToWorkWith = databaseToWorkWith;
            Date = date;
            Currency = currency;
        }

        public ExchangeRateRequest() {
            TransferType = TransferDataType.ExchangeRates;
        }
    }
}
