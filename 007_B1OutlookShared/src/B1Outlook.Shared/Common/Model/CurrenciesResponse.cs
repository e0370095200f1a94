/*
 * Wraps a list of Currency items; the constructor stores the caller's list reference, and the
 * parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class CurrenciesResponse
    {
        public List<Currency> Currencies { get; set; }

        public CurrenciesResponse(List<Currency> currencies)
        {
            Currencies = currencies;
        }

        public CurrenciesResponse()
        {
        }
    }
}
