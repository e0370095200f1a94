/*
 * For each database in the request, reads IndCode and IndName from OOND into B1Industry objects
 * tagged with that database. All of them are returned together in one BaseResponse, one query per
 * database.
 */
using System.Collections.Generic;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    class OpportunityIndustriesController : IDataGetController<IDatabaseRequest, BaseResponse<B1Industry>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public OpportunityIndustriesController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public BaseResponse<B1Industry> Get(HeaderPacket header, IDatabaseRequest request)
        {
            List<B1Industry> industries = new List<B1Industry>();

            // An empty database list yields an empty response. The name is escaped for the [..]
            // quoting, but each industry keeps the name as given.
            foreach (string database in request.DatabasesToGetDataFrom)
            {
                SqlBuilder sql = _sqlHelper.InitializeSqlBuilder();

                sql.AppendFormat("SELECT T0.IndCode,T0.IndName");
                sql.AppendFormat("FROM [{0}].dbo.OOND T0", database?.Replace("]", "]]"));

                DataLayerCommand command = new DataLayerCommand(sql.ToString());

                // The reader is disposed before the next database is queried.
                using (IDataLayerReader reader = _dataLayerInstance.GetRecords(command))
                {
                    foreach (IDataLayerReaderRow row in reader.Rows)
                    {
                        // The columns are read by their own names because the SELECT sets no
                        // aliases.
                        int indCode = row.GetValueAsInteger("IndCode");
                        string name = row.GetValueAsString("IndName");
                        var industry = new B1Industry(indCode, name, database);
                        industries.Add(industry);
                    }
                }
            }

            return new BaseResponse<B1Industry>(industries);
        }
    }
}
