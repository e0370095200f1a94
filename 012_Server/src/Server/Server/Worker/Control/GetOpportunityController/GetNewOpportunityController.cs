/*
 * Builds the starting data for a new sales opportunity for an existing business partner. It reads
 * the partner's CardName from OCRD by CardCode and throws if there is no row. It then loads UDF
 * definitions for the header (OOPR), stage (OPR1) and option (OPR4) tables and turns each into an
 * empty value that carries its default. It seeds one stage line from the first stage returned by
 * OpportunityStageController and one blank interest entry. All of this is combined with the
 * request's own fields into a SalesOpportunityTransportObject.
 */
using System;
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
    public class GetNewOpportunityController : IDataGetController<GetNewOpportunityRequest, GetOpportunityResponse>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        private readonly GetUdfControllerLegacy _getUdfController;

        public GetNewOpportunityController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);

            _getUdfController = new GetUdfControllerLegacy(_dataLayerInstance);
        }

        public GetOpportunityResponse Get(HeaderPacket header, GetNewOpportunityRequest request)
        {
            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.CardName");
            sqlBuilder.AppendFormat("FROM");
            // Each ']' in the database name is doubled so the name stays one bracketed identifier,
            // e.g. "a]b" becomes "[a]]b]". A null name is treated as empty.
            sqlBuilder.AppendFormat("[{0}].dbo.OCRD T0 WITH (NOLOCK)", (request.DatabaseToWorkWith ?? string.Empty).Replace("]", "]]"));
            sqlBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");

            var command = new DataLayerCommand(sqlBuilder.ToString());
            // The card code is bound as a parameter, not written into the SQL text.
            command.AddParameter("@CardCode", request.TransportObject.CardCode);

            using (var record = _dataLayerInstance.GetRecord(command))
            {
                // No row means the card code matched no business partner, so the method stops here
                // before any UDF or stage lookup runs.
                if (!record.HasRow)
                {
                    throw new Exception(
                        "Opportunity could not be created as Business Partner with CardCode '" +
                        request.TransportObject.CardCode + "' was not found");
                }

                //Get Empty Header UDFs
                var tableName1 = "OOPR";
                // Header UDF definitions are converted to empty values that hold their defaults,
                // ready for the caller to fill in.
                var getHeaderUdfRequest = new UdfsRequest(request.DatabaseToWorkWith, tableName1);
                var emptyHeaderUdfEx =
                    _getUdfController.Get(header, getHeaderUdfRequest).Udfs.Values
                        .Select(x => x.GetAsEmptyUdfExWithDefaultValue()).ToList();

                //Get Empty Sales Opportunity Stage UDFs
                var tableName2 = "OPR1";
                var getSalesOpportunityStageUdfRequest = new UdfsRequest(request.DatabaseToWorkWith, tableName2);
                var getSalesOpportunityUdfsResponse =
                    _getUdfController.Get(header, getSalesOpportunityStageUdfRequest);

                //Get Empty Sales Opportunity Stage
                var stage = new OpportunityStageController(_dataLayerInstance).Get(header, new
                    BaseDatabaseRequest(new List<string> { request.DatabaseToWorkWith }, TransferDataType.Simple));

                SalesOpportunityLine stageLine;

                // With no stages defined, the line starts at stage 0 and 0 percent. Otherwise it
                // takes the first returned stage's Num and ClosingPercent, so a ClosingPercent of
                // 20 gives Percentage 20m. Both branches set LineNumber to -1.
                if (stage.Values.Count == 0)
                {
                    stageLine = new SalesOpportunityLine(getSalesOpportunityUdfsResponse.Udfs.Values.Select(x => x.GetAsEmptyUdfExWithDefaultValue()).ToList())
                    {
                        SalesEmployee = request.TransportObject.SalesPerson,
                        StageId = 0,
                        Percentage = 0,
                        LineNumber = -1
                    };
                }
                else
                {
                    stageLine = new SalesOpportunityLine(getSalesOpportunityUdfsResponse.Udfs.Values.Select(x => x.GetAsEmptyUdfExWithDefaultValue()).ToList())
                    {
                        SalesEmployee = request.TransportObject.SalesPerson,
                        StageId = stage.Values.First().Num,
                        Percentage = Convert.ToDecimal(stage.Values.First().ClosingPercent),
                        LineNumber = -1
                    };
                }

                // A new opportunity starts with exactly this one stage line.
                var stages = new List<ISalesOpportunityLine> { stageLine };

                //Empty Options
                var tableName3 = "OPR4";
                var getSalesOpportunityOptionRequest = new UdfsRequest(request.DatabaseToWorkWith, tableName3);
                var getSalesOpportunityOptionUdfsResponse =
                    _getUdfController.Get(header, getSalesOpportunityOptionRequest);


                // The options list holds one blank interest entry that carries only OPR4 UDF
                // defaults.
                var options = new List<ISalesOpportunityInterestRangeEntry>
                {
                    new SalesOpportunityInterestRangeEntry(
                        getSalesOpportunityOptionUdfsResponse.Udfs.Values.Select(x => x.GetAsEmptyUdfExWithDefaultValue()).ToList())
                };

                // CardName is read while the record is still open inside the using block.
                var cardName = record.GetValueAsString("CardName");

                // The arguments are positional and follow the same order as in
                // GetOpportunityController. The header closing percentage copies the seeded
                // stage's Percentage. Interest rate, profit percentage and both potential sums
                // start at zero, and the channel and project fields start empty.
                var transportObject = new SalesOpportunityTransportObject(
                    request.DatabaseToWorkWith, request.TransportObject.CardCode,
                    cardName,
                    request.TransportObject.ContactCode,
                    request.TransportObject.SalesPerson, request.TransportObject.Owner,
                    request.TransportObject.OpportunityName,
                    request.TransportObject.PrimaryKey, request.TransportObject.Status, request.TransportObject.StartDate,
                    request.TransportObject.Remarks,
                    request.TransportObject.PredictedClosingDate, request.TransportObject.Industry,
                    request.TransportObject.InformationSource,
                    stages, options,
                    stageLine.Percentage, 0, 0m, 0m, 0m,
                    string.Empty, string.Empty, 0, string.Empty,
                    emptyHeaderUdfEx);

                return new GetOpportunityResponse(request.DatabaseToWorkWith,
                    transportObject);
            }
        }
    }
}
