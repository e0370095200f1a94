/*
 * Lists the activity types of each requested company database. For every database name, one query
 * reads Code and Name from OCLT, sorted by name, and each row becomes an ActivityType that carries
 * its database. The lists are appended in the order the databases are given and returned in one
 * BaseResponse, so a request with no databases gets an empty response.
 */
using System.Collections.Generic;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    internal class ActivityTypeController : IDataGetController<IDatabaseRequest, BaseResponse<IActivityType>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public ActivityTypeController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public BaseResponse<IActivityType> Get(HeaderPacket header, IDatabaseRequest request)
        {
            List<IActivityType> values = new List<IActivityType>();

            foreach (string database in request.DatabasesToGetDataFrom)
            {
                SqlBuilder sqlSelect = _sqlHelper.InitializeSqlBuilder();
                sqlSelect.AppendFormat("SELECT T0.Code, ");
                sqlSelect.AppendFormat("T0.Name");
                // Doubling any ] keeps the database name inside the bracketed identifier, so a]b
                // is written [a]]b].
                sqlSelect.AppendFormat("FROM [{0}].dbo.OCLT T0", database.Replace("]", "]]"));
                // The sort holds only within one database: the combined list is sorted inside each
                // database's block, not across all of them.
                sqlSelect.AppendFormat("ORDER BY T0.Name");

                DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlSelect.ToString());
                using (IDataLayerReader dataLayerReader = _dataLayerInstance.GetRecords(dataLayerCommand))
                {
                    foreach (IDataLayerReaderRow dataLayerRow in dataLayerReader.Rows)
                    {
                        int code = dataLayerRow.GetValueAsInteger("Code");
                        string name = dataLayerRow.GetValueAsString("Name");
                        values.Add(new ActivityType(code, name, database));
                    }
                }
            }

            return new BaseResponse<IActivityType>(values);
        }
    }
}
