/*
 * For each database in the request, reads Num and Descript from OOSR into B1InformationSource
 * objects tagged with that database. All of them are returned together in one BaseResponse, with
 * one query per database run through the injected data layer instance.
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
    class OpportunityInformationSourceController : IDataGetController<IDatabaseRequest, BaseResponse<B1InformationSource>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public OpportunityInformationSourceController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public BaseResponse<B1InformationSource> Get(HeaderPacket header, IDatabaseRequest request)
        {
            List<B1InformationSource> informationSources = new List<B1InformationSource>();

            // An empty database list yields an empty response. The name is escaped for the [..]
            // quoting in the SQL, while each result keeps the name as given.
            foreach (string database in request.DatabasesToGetDataFrom)
            {
                SqlBuilder sql = _sqlHelper.InitializeSqlBuilder();

                sql.AppendFormat("SELECT T0.Num, T0.Descript ");
                sql.AppendFormat("FROM [{0}].dbo.OOSR T0", database?.Replace("]", "]]"));

                DataLayerCommand command = new DataLayerCommand(sql.ToString());

                // The reader is disposed before the next database is queried.
                using (IDataLayerReader reader = _dataLayerInstance.GetRecords(command))
                {
                    foreach (IDataLayerReaderRow row in reader.Rows)
                    {
                        // The column names match the unaliased SELECT list above.
                        int num = row.GetValueAsInteger("Num");
                        string name = row.GetValueAsString("Descript");
                        var informationSourceInstance = new B1InformationSource(num, name, database);
                        informationSources.Add(informationSourceInstance);
                    }
                }
            }

            return new BaseResponse<B1InformationSource>(informationSources);
        }
    }
}
