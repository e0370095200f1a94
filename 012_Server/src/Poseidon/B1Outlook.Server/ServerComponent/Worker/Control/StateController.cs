/*
 * Reads the state codes, countries and names from each requested database's OCST table and returns
 * them together, each tagged with the database it came from.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;
using Common.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;
using Connector.Web.Shared.Model;

namespace ServerComponent.Worker.Control
{
    class StateController : IDataGetController<IDatabaseRequest, BaseResponse<State>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public StateController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public BaseResponse<State> Get(HeaderPacket header, IDatabaseRequest request)
        {
            var states = new List<State>();
            foreach (var database in request.DatabasesToGetDataFrom)
            {
                // A new builder per database, so each command holds one query plus the isolation
                // prefix on non-HANA connections.
                var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
                sqlBuilder.AppendFormat("SELECT T0.Code,T0.Country, T0.Name ");
                // The name is bracket-quoted with each ']' doubled and null treated as empty, so
                // "a]b" becomes [a]]b].
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OCST T0", (database ?? string.Empty).Replace("]", "]]"));

                var dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
                using (var reader = _dataLayerInstance.GetRecords(dataLayerCommand))
                {
                    foreach (var record in reader.Rows)
                    {
                        var code = record.GetValueAsString("Code");
                        var name = record.GetValueAsString("Name");
                        var country = record.GetValueAsString("Country");

                        // The State keeps the database as passed in, not the quoted form; rows
                        // from all databases accumulate in request order.
                        states.Add(new State(code, country, name, database));
                    }
                }
            }
            return new BaseResponse<State>(states);
        }
    }
}
