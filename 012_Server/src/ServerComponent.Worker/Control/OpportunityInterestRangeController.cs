/*
 * For each database in the request, reads Num and Descript from OOIN into B1InterestRange objects
 * tagged with that database. All of them are returned together in one BaseResponse, one query per
 * database through the injected data layer instance.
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
    public class OpportunityInterstRangeController : IDataGetController<IDatabaseRequest, BaseResponse<B1InterestRange>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;


        public OpportunityInterstRangeController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public BaseResponse<B1InterestRange> Get(HeaderPacket header, IDatabaseRequest request)
        {
            List<B1InterestRange> interestRange = new List<B1InterestRange>();

            // An empty database list yields an empty response. The name is escaped for the [..]
            // quoting, and each result stores the name as given.
            foreach (string database in request.DatabasesToGetDataFrom)
            {
                SqlBuilder sql = _sqlHelper.InitializeSqlBuilder();
                sql.AppendFormat("SELECT T0.Num, T0.Descript");
                sql.AppendFormat("FROM [{0}].dbo.OOIN T0", database?.Replace("]", "]]"));

                DataLayerCommand command = new DataLayerCommand(sql.ToString());

                // The reader is disposed before the next database is queried.
                using (IDataLayerReader reader = _dataLayerInstance.GetRecords(command))
                {
                    foreach (IDataLayerReaderRow row in reader.Rows)
                    {
                        // The columns are read by their own names because the SELECT sets no
                        // aliases.
                        int num = row.GetValueAsInteger("Num");
                        string name = row.GetValueAsString("Descript");
                        var interestRangeInstance = new B1InterestRange(num, name, database);
                        interestRange.Add(interestRangeInstance);
                    }
                }
            }

            return new BaseResponse<B1InterestRange>(interestRange);
        }
    }
}
