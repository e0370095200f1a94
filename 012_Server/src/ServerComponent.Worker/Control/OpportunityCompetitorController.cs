/*
 * For each database named in the request, reads every row of OCMT and turns it into a B1Competitor
 * tagged with that database. All results go back in one BaseResponse. One query runs per database
 * through the injected data layer instance, and the results are appended in the order the
 * databases are listed.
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
    class OpportunityCompetitorController : IDataGetController<IDatabaseRequest, BaseResponse<B1Competitor>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public OpportunityCompetitorController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public BaseResponse<B1Competitor> Get(HeaderPacket header, IDatabaseRequest request)
        {
            List<B1Competitor> competitors = new List<B1Competitor>();

            // An empty database list yields an empty response. The name is escaped only for the
            // [..] quoting in the SQL, while each competitor stores the name as given.
            foreach (string database in request.DatabasesToGetDataFrom)
            {
                SqlBuilder sql = _sqlHelper.InitializeSqlBuilder();

                sql.AppendFormat("SELECT ");
                sql.AppendFormat("T0.CompetId AS CompetitorId, ");
                sql.AppendFormat("T0.Name AS CompetitorName, ");
                sql.AppendFormat("T0.ThreatLevl AS ThreatLevel, ");
                sql.AppendFormat("T0.Memo AS Remarks ");
                sql.AppendFormat("FROM [{0}].dbo.OCMT T0", database?.Replace("]", "]]"));

                DataLayerCommand command = new DataLayerCommand(sql.ToString());

                // Each database's reader is disposed before the next database is queried.
                using (IDataLayerReader reader = _dataLayerInstance.GetRecords(command))
                {
                    foreach (IDataLayerReaderRow row in reader.Rows)
                    {
                        // The aliases set in the SELECT above are the names read here, so the two
                        // must change together.
                        int competitorId = row.GetValueAsInteger("CompetitorId");
                        string name = row.GetValueAsString("CompetitorName");
                        int threatLevel = row.GetValueAsInteger("ThreatLevel");
                        string remarks = row.GetValueAsString("Remarks");
                        var competitor = new B1Competitor(competitorId, name, threatLevel, remarks, database);
                        competitors.Add(competitor);
                    }
                }
            }

            return new BaseResponse<B1Competitor>(competitors);
        }
    }
}
