/*
 * Builds the special-price answer for one item and business partner by combining a worker call
 * with two database lookups. Get resolves connection details for the requested database and sends
 * the request through the DI API worker. The worker's result carries a JSON payload, which is
 * turned into the special-price result. The item's default warehouse and the partner's default tax
 * code are then read with parameterized SQL and packed into the response. Every query names the
 * target database inside square brackets, so the name passes through EscapeIdentifier first.
 */
using Common.Model;
using Connector.Web.Shared.Model;
using Microsoft.AspNet.SignalR;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Control.CacheControllers;
using ServerComponent.Worker.Model;
using System;
using System.Data.SqlClient;
using Elderix.Utilities;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Http;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using SBO.DataAccess;
using Common.Interfaces.Model;
using Common.Logging;

namespace ServerComponent.Worker.Control
{
    public class GetSpecialPricesController
        : IDataGetController<SpecialPricesRequest, SpecialPricesResponse>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        /// <summary>
        /// Both fields use the same data layer instance, so the SQL built by the helper runs on the
        /// connection it was built for.
        /// </summary>
        public GetSpecialPricesController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public SpecialPricesResponse Get(HeaderPacket header, SpecialPricesRequest request)
        {
            var info = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(header, request.DatabaseToWorkWith);
            var result = DiApiWorkerController.Instance.CallDiApi(info, request);
            // NewPrimaryKey holds JSON text here, not a key; it is deserialized into
            // SpecialPriceResult when the response is built.
            var itemType = result.NewPrimaryKey.ToString();
            var defaultWarehouse = this.GetDefaultWarehouse(request.DatabaseToWorkWith, request.ItemCode);
            var defaultTaxCode = this.GetDefaultTaxCode(request.DatabaseToWorkWith, request.CardCode);

            return new SpecialPricesResponse(
                JsonConvert.DeserializeObject<SpecialPriceResult>(itemType),
                defaultWarehouse,
                defaultTaxCode);
        }

        private string GetDefaultTaxCode(string database, string cardCode)
        {
            string result;

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.ECVatGroup");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OCRD T0", EscapeIdentifier(database));
            sqlBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");

            var command = new DataLayerCommand(sqlBuilder.ToString());
            command.AddParameter("@CardCode", cardCode);

            using (var record = _dataLayerInstance.GetRecord(command))
            {
                // If the partner is not found, there is no row, and the result stays null instead
                // of throwing.
                result = (record.HasRow) ? record.GetValueAsString("ECVatGroup") : null;
            }

            // Blank or whitespace-only values become null, so callers only need to check for null.
            if (string.IsNullOrWhiteSpace(result))
            {
                return null;
            }

            return result;
        }

        private string GetDefaultWarehouse(string database, string itemCode)
        {
            string result;

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.DfltWH");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OITM T0", EscapeIdentifier(database));
            sqlBuilder.AppendFormat("WHERE T0.ItemCode = @ItemCode");

            var command = new DataLayerCommand(sqlBuilder.ToString());
            command.AddParameter("@ItemCode", itemCode);

            using (var record = _dataLayerInstance.GetRecord(command))
            {
                result = (record.HasRow) ? record.GetValueAsString("DfltWH") : null;
            }

            // An item-level warehouse wins; if the item has none or no row matched, the query
            // falls back to the company-wide default.
            if (!string.IsNullOrWhiteSpace(result))
            {
                return result;
            }

            var sqlBuilder2 = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder2.AppendFormat("SELECT ");
            sqlBuilder2.AppendFormat("T0.DfltWhs");
            sqlBuilder2.AppendFormat("FROM [{0}].dbo.OADM T0", EscapeIdentifier(database));
            var command2 = new DataLayerCommand(sqlBuilder2.ToString());

            // This query has no filter and reads whichever row the record exposes; if there is
            // still no row, null is returned.
            using (var record = _dataLayerInstance.GetRecord(command2))
            {
                result = (record.HasRow) ? record.GetValueAsString("DfltWhs") : null;
            }

            return result;
        }

        /// <summary>
        /// Doubles each closing bracket so the name stays inside its [..] quoting, e.g. "a]b"
        /// becomes "a]]b"; null passes through as null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name?.Replace("]", "]]");
        }
    }
}
