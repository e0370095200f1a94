/*
 * Reads the exchange rate stored in ORTT for one currency on one date, in the database the request
 * names. Returns it together with the date and currency that were asked for.
 */
using Elderix.Utilities;
using Common.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;
using Connector.Web.Shared.Model;
using IDataLayerInstance = SBO.DataAccess.IDataLayerInstance;
using QueryParsingOptions = SBO.QueryParsingOptions;

namespace ServerComponent.Worker.Control
{
    public class ExchangeRateController : IDataGetController<ExchangeRateRequest, ExchangeRateResponse>
    {
        private readonly IDataLayerInstance _dataLayerInstance;

        private readonly SqlHelper _sqlHelper;

        public ExchangeRateController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public ExchangeRateResponse Get(HeaderPacket header, ExchangeRateRequest request)
        {
            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            // Only the escaped database name is formatted into the text. Currency and date are
            // bound as parameters.
            sqlBuilder.AppendFormat(@"SELECT Rate FROM [{0}].dbo.ORTT WHERE Currency = @Currency AND RateDate = @Date",
                    EscapeIdentifier(request.DatabaseToWorkWith));

            var dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            dataLayerCommand.AddParameter("@Date", request.Date, DateTimeParameterOptions.UseDateComponent);
            dataLayerCommand.AddParameter("@Currency", request.Currency);
            var rate = _dataLayerInstance.GetValueAsDecimal(dataLayerCommand, QueryParsingOptions.Default);
            // The response echoes the requested date and currency, so the caller gets them back
            // next to the rate.
            return new ExchangeRateResponse(request.Date, request.Currency, rate);

        }

        /// <summary>
        /// Escapes the same way as in EmployeeController: each ] becomes ]], and null stays null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }
    }
}
