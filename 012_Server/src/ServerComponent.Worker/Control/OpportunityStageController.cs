/*
 * Reads the stages from OOST in each requested database, ordered by StepId, and builds
 * B1SalesStage objects tagged with the database. Only stages whose SalesStage flag is true are
 * returned. A version check per database decides whether the SalesStage and PurStage flags come
 * from the table or are fixed to 'Y'.
 */
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    class OpportunityStageController : IDataGetController<IDatabaseRequest, BaseResponse<B1SalesStage>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        private readonly SapVersionController _sapVersionController;

        public OpportunityStageController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            // The version controller shares the same data layer instance and is asked about each
            // database separately.
            _sapVersionController = new SapVersionController(dataLayerInstance);
        }

        public BaseResponse<B1SalesStage> Get(HeaderPacket header, IDatabaseRequest request)
        {
            List<B1SalesStage> stages = new List<B1SalesStage>();

            foreach (string database in request.DatabasesToGetDataFrom)
            {
                SqlBuilder sql = _sqlHelper.InitializeSqlBuilder();

                // When the version check fails, both flags are selected as the constant 'Y', so
                // every stage from that database counts as a sales stage and passes the final
                // filter.
                if (_sapVersionController.IsSalesAndPurchaseOpportunityStagesSupported(database))
                {
                    sql.AppendFormat(
                        "SELECT T0.Descript, T0.Num, T0.StepId, T0.CloPrcnt, T0.SalesStage, T0.PurStage, T0.Canceled");
                }
                else
                {
                    sql.AppendFormat(
                        "SELECT T0.Descript, T0.Num, T0.StepId, T0.CloPrcnt, 'Y' AS SalesStage, 'Y' AS PurStage, T0.Canceled");
                }
                
                sql.AppendFormat("FROM [{0}].dbo.OOST T0", database?.Replace("]", "]]"));
                // StepId ordering holds within each database. The list keeps the databases in
                // request order, and the Where below preserves that order.
                sql.AppendFormat("ORDER BY T0.StepId");
                

                DataLayerCommand command = new DataLayerCommand(sql.ToString());

                using (IDataLayerReader reader = _dataLayerInstance.GetRecords(command))
                {
                    foreach (IDataLayerReaderRow row in reader.Rows)
                    {
                        int id = row.GetValueAsInteger("Num");
                        int stepId = row.GetValueAsInteger("StepId");
                        string name = row.GetValueAsString("Descript");
                        double probability = row.GetValueAsDouble("CloPrcnt");
                        // Canceled, SalesStage and PurStage are read as booleans through
                        // GetValueAsBoolean.
                        bool isCanceled = row.GetValueAsBoolean("Canceled");
                        bool isSalesStage = row.GetValueAsBoolean("SalesStage");
                        bool isPurchaseStage = row.GetValueAsBoolean("PurStage");
                        stages.Add(new B1SalesStage(id, stepId, name, probability, isSalesStage, isPurchaseStage, isCanceled, database));
                    }
                }
            }

            // The filter runs once over the combined list from all databases. Purchase-only stages
            // are read but dropped here.
            return new BaseResponse<B1SalesStage>(stages.Where(x => x.SalesStage).ToList());
        }
    }
}
