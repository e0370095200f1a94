/*
 * Collects the active sales employees from every requested database into one response, running one
 * query per database. Each employee is tagged with the database it came from, so the same SlpCode
 * from two databases gives two separate entries.
 */
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;
using System;

namespace ServerComponent.Worker.Control
{
    internal class SalesEmployeeController : IDataGetController<IDatabaseRequest, BaseResponse<B1SalesEmployee>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public SalesEmployeeController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public BaseResponse<B1SalesEmployee> Get(HeaderPacket header, IDatabaseRequest request)
        {
            List<B1SalesEmployee> salesEmployees = new List<B1SalesEmployee>();

            // Databases are queried in request order. An empty list gives an empty response
            // without any query.
            foreach (string database in request.DatabasesToGetDataFrom)
            {
                SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
                sqlBuilder.AppendFormat(
                    "SELECT T0.SlpCode,T0.SlpName");
                sqlBuilder.AppendFormat(
                    "FROM [{0}].dbo.OSLP T0",
                    database?.Replace("]", "]]"));
                sqlBuilder.AppendFormat(
                    "WHERE T0.Active = 'Y'");

                DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());

                using (IDataLayerReader reader = _dataLayerInstance.GetRecords(dataLayerCommand))
                {
                    foreach (IDataLayerReaderRow row in reader.Rows)
                    {
                        int slpCode = row.GetValueAsInteger("SlpCode");
                        string slpName = row.GetValueAsString("SlpName");

                        // The database name from the loop goes into each record, so callers can
                        // tell apart rows that share a code.
                        B1SalesEmployee salesEmployee = new B1SalesEmployee(slpCode, slpName, database);
                        salesEmployees.Add(salesEmployee);
                    }
                }
            }

            // ToList makes a new list for the response.
            return new BaseResponse<B1SalesEmployee>(salesEmployees.ToList());

        }

    }
}
