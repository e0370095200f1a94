/*
 * Looks up the ORTT exchange rate of one currency on one posting date and wraps it in a
 * CurrencyRatesResponse. Only the date part of the posting date is used, both in the query and in
 * the response.
 */
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class GetCurrencyRatesController : IDataGetController<CurrencyRatesRequest, CurrencyRatesResponse>
    {
        public GetCurrencyRatesController(IDataLayerInstance dataLayerInstance)
        {
            this._dataLayerInstance = dataLayerInstance;
            this._sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public CurrencyRatesResponse Get(HeaderPacket header, CurrencyRatesRequest request)
        {
            var sqlBuilder = this._sqlHelper.InitializeSqlBuilder();

            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.Currency,");
            sqlBuilder.AppendFormat("T0.Rate");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.ORTT T0", request.DatabaseToWorkWith?.Replace("]", "]]"));
            sqlBuilder.AppendFormat("WHERE T0.RateDate = @PostingDate");
            sqlBuilder.AppendFormat("AND T0.Currency = @Currency");

            IDataLayerCommand dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            dataLayerCommand.AddParameter("@PostingDate", request.PostingDate.Date, DateTimeParameterOptions.EmptyDateToTodayDate);
            dataLayerCommand.AddParameter("@Currency", request.CurrentCurrency);

            using (var record = this._dataLayerInstance.GetRecord(dataLayerCommand))
            {
                // When no rate is stored for that date and currency, a zero rate is returned with
                // the requested currency, not null or an error.
                if (!record.HasRow)
                    return new CurrencyRatesResponse(decimal.Zero, request.CurrentCurrency, request.PostingDate.Date);

                var currency = record.GetValueAsString("Currency");

                // Rate and currency come from the row, while the date echoed back is the request's
                // date part.
                return new CurrencyRatesResponse(record.GetValueAsDecimal("Rate"), currency, request.PostingDate.Date);
            }
        }

        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
    }
}
