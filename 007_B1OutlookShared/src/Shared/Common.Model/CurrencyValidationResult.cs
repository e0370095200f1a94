/*
 * Four outcomes stating which exchange rates, if any, a currency check still needs.
 */
namespace Common.Model
{
    public enum CurrencyValidationResult
    {
        MissingRatesNotRelevant,
        NeedDocumentCurrencyRate,
        NeedDocumentCurrencyRateAndSystemCurrencyRate,
        NeedAllCurrencyRates
    }
}
