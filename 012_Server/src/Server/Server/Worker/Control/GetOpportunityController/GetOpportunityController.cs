/*
 * Loads an existing sales opportunity by its OpprId and returns null when OOPR has no such row.
 * The header row is read first and its status letter is mapped to StatusType, then the header UDFs
 * are fetched. Two helpers then build the stage lines from OPR1 and the interest lines from OPR4.
 * Each helper runs its own UDF lookup keyed by line and its own SQL, and each appends a blank
 * trailing line. The stage helper also issues one activity query per stage row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Interfaces;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class GetOpportunityController : IDataGetController<ExistingSalesOpportunityRequest, ExistingSalesOpportunityResponse>
    {
        /// <summary>
        /// Unlike the legacy UDF controller used for new opportunities, this one takes a record
        /// key, and its results are looked up by line number.
        /// </summary>
        private readonly GetUdfController _getUdfController;
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public GetOpportunityController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _getUdfController = new GetUdfController(dataLayerInstance);
        }

        public ExistingSalesOpportunityResponse Get(HeaderPacket header, ExistingSalesOpportunityRequest request)
        {
            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.CardCode AS CardCode,");
            sqlBuilder.AppendFormat("T0.CardName AS CardName,");
            sqlBuilder.AppendFormat("T0.CprCode AS ContactPerson,");
            sqlBuilder.AppendFormat("T0.SlpCode AS SalesPerson,");
            sqlBuilder.AppendFormat("T0.Owner AS OwnerId,");
            sqlBuilder.AppendFormat("T0.Name AS OpportunityName,");
            sqlBuilder.AppendFormat("T0.OpprId AS OpportunityId,");
            sqlBuilder.AppendFormat("T0.Status AS Status,");
            sqlBuilder.AppendFormat("T0.OpenDate AS StartDate,");
            sqlBuilder.AppendFormat("T0.CloPrcnt,");
            sqlBuilder.AppendFormat("T0.IntRate,");
            sqlBuilder.AppendFormat("T0.PrcnProf,");
            sqlBuilder.AppendFormat("T0.SumProfL,");
            sqlBuilder.AppendFormat("T0.SumProfS,");
            sqlBuilder.AppendFormat("T0.ChnCrdCode,");
            sqlBuilder.AppendFormat("T0.ChnCrdName,");
            sqlBuilder.AppendFormat("T0.ChnCrdCon,");
            sqlBuilder.AppendFormat("T0.PrjCode,");
            sqlBuilder.AppendFormat("T0.Memo AS Remarks,");
            sqlBuilder.AppendFormat("T0.PredDate AS PredictedClosingDate,");
            sqlBuilder.AppendFormat("T0.Industry AS Industry,");
            sqlBuilder.AppendFormat("T0.Source AS InformationSource");
            // Each ']' in the database name is doubled so the name stays inside one bracketed
            // identifier, and null becomes empty.
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OOPR T0", (request.DatabaseToWorkWith ?? string.Empty).Replace("]", "]]"));
            sqlBuilder.AppendFormat("WHERE T0.OpprId = @OpprId");

            var command = new DataLayerCommand(sqlBuilder.ToString());
            command.AddParameter("@OpprId", request.PrimaryKey);
            using (var record = _dataLayerInstance.GetRecord(command))
            {
                // A missing opportunity yields null instead of an exception, so callers must check
                // for null.
                if (!record.HasRow)
                {
                    return null;
                }

                var cardCode = record.GetValueAsString("CardCode");
                var cardName = record.GetValueAsString("CardName");
                var contactPerson = record.GetValueAsInteger("ContactPerson");
                var salesPerson = record.GetValueAsInteger("SalesPerson");
                var ownerId = record.GetValueAsInteger("OwnerId");
                var opportunityName = record.GetValueAsString("OpportunityName");
                var opportunityId = record.GetValueAsInteger("OpportunityId");

                StatusType status;

                // The status letter is matched case-insensitively: O gives InProgress, W gives Win
                // and L gives Loss, so "w" maps to Win. Any other value also falls back to
                // InProgress.
                switch(record.GetValueAsString("Status").ToUpperInvariant())
                {
                    case "O": status = StatusType.InProgress; break;
                    case "W": status = StatusType.Win; break;
                    case "L": status = StatusType.Loss; break;
                    default: status = StatusType.InProgress; break;
                }

                var startDate = record.GetValueAsDateTime("StartDate");
                var remarks = record.GetValueAsString("Remarks");
                var predictedClosingDate = record.GetValueAsDateTime("PredictedClosingDate");
                var industry = record.GetValueAsInteger("Industry");
                var informationSource = record.GetValueAsInteger("InformationSource");
                var closingPercentage = record.GetValueAsDecimal("CloPrcnt");
                // IntRate is read as an integer, while the percentage and sum columns around it
                // are read as decimals.
                var interestRate = record.GetValueAsInteger("IntRate");
                var probabilityOfProfit = record.GetValueAsDecimal("PrcnProf");
                var potentialInLocal = record.GetValueAsDecimal("SumProfL");
                var potentialInSystem = record.GetValueAsDecimal("SumProfS");
                var channelProtentialCode = record.GetValueAsString("ChnCrdCode");
                var channelProtentialName = record.GetValueAsString("ChnCrdName");
                var channelProtentialCode2 = record.GetValueAsInteger("ChnCrdCon");
                var projectCode = record.GetValueAsString("PrjCode");
                

                //Get all UDF's on the MainLevel.
                var udfs = _getUdfController.Get(header,
                    new UdfsRequestEx(request.DatabaseToWorkWith, "OOPR", request.PrimaryKey.ToString(), "OpprId"))
                    .Udfs.Values.FirstOrDefault();

                // Stages are built before options. Each call runs its own database queries after
                // the header record has been read.
                var stages = GetSalesOpportunityStages(header, request);
                var options = GetSalesOpportunityInterests(header, request);

                //Creates a transport Object
                var transportObject = new SalesOpportunityTransportObject(request.DatabaseToWorkWith, cardCode, cardName,
                    contactPerson, salesPerson, ownerId, opportunityName, opportunityId, status, startDate, remarks,
                    predictedClosingDate, industry, informationSource, stages, options, closingPercentage, interestRate,
                    probabilityOfProfit, potentialInLocal, potentialInSystem, channelProtentialCode,
                    channelProtentialName, channelProtentialCode2, projectCode, udfs);


                return new ExistingSalesOpportunityResponse(request.DatabaseToWorkWith,
                    transportObject);
            }
        }

        /// <summary>
        /// Builds the interest lines: it loads OPR4 UDFs keyed by OprId and Line, reads each stored
        /// line, attaches that line's UDFs, and then appends one blank entry.
        /// </summary>
        private List<ISalesOpportunityInterestRangeEntry> GetSalesOpportunityInterests(HeaderPacket header,
            ExistingSalesOpportunityRequest request)
        {
            var tableName = "OPR4";
            // OPR4 is keyed by OprId, while OOPR and OPR1 use OpprId.
            var getUdfsRequest = new UdfsRequestEx(request.DatabaseToWorkWith, tableName, request.PrimaryKey.ToString(), "OprId", "Line");
            var response = _getUdfController.Get(header, getUdfsRequest);

            var list = new List<ISalesOpportunityInterestRangeEntry>();
            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.Line AS LineId,");
            sqlBuilder.AppendFormat("T0.IntId AS InterestId,");
            sqlBuilder.AppendFormat("T0.Prmry AS IsPrimaryInterest");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.{1} T0", (request.DatabaseToWorkWith ?? string.Empty).Replace("]", "]]"), tableName);
            sqlBuilder.AppendFormat("WHERE T0.OprId = @OprId");

            var command = new DataLayerCommand(sqlBuilder.ToString());
            command.AddParameter("@OprId", request.PrimaryKey);

            using (var reader = _dataLayerInstance.GetRecords(command))
            {
                foreach (var row in reader.Rows)
                {
                    var lineId = row.GetValueAsInteger("LineId");
                    var interestId = row.GetValueAsInteger("InterestId");
                    var isPrimaryInterest = row.GetValueAsBoolean("IsPrimaryInterest");

                    // When the UDF response has entries, this line's UDFs are looked up by its
                    // Line value. If the response is empty, every line gets an empty UDF list.
                    var udfsOnLevel = response.Udfs.Count > 0 ? response.Udfs[lineId] : new List<IUdfEx>();

                    list.Add(new SalesOpportunityInterestRangeEntry(interestId, lineId, isPrimaryInterest, udfsOnLevel));
                }
            }


            //Will ALWAYS add the empty line as the last record!
            if (response.Udfs.Count > 0)
            {
                // The blank trailing entry takes the UDFs stored under int.MaxValue, so a
                // non-empty response is expected to contain that key.
                list.Add(new SalesOpportunityInterestRangeEntry(response.Udfs[int.MaxValue]));
            }
            else
            {
                list.Add(new SalesOpportunityInterestRangeEntry(new List<IUdfEx>()));
            }

            return list;
        }

        /// <summary>
        /// Builds the stage lines from OPR1. Each line carries its UDFs and the activity ids linked
        /// to it, and a blank line is appended at the end.
        /// </summary>
        private List<ISalesOpportunityLine>  GetSalesOpportunityStages(HeaderPacket header, ExistingSalesOpportunityRequest request)
        {
            var list = new List<ISalesOpportunityLine>();
            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();

            //Get UDFs for Sales Stages
            var tableNameUdfOpr1 = "OPR1";
            // UDFs for the OPR1 rows of this opportunity are fetched once and then looked up per
            // row by Line.
            var getUdfsRequest = new UdfsRequestEx(request.DatabaseToWorkWith, tableNameUdfOpr1, request.PrimaryKey.ToString(), "OpprId", "Line");
            var response = _getUdfController.Get(header, getUdfsRequest);

            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.CloseDate AS ClosingDate,");
            sqlBuilder.AppendFormat("T0.OpenDate  AS StartDate,");
            sqlBuilder.AppendFormat("T0.Owner AS OwnerId,");
            sqlBuilder.AppendFormat("T0.ObjType AS DocumentType,");
            sqlBuilder.AppendFormat("T0.DocId AS DocumentId,");
            sqlBuilder.AppendFormat("T0.DocNumber AS DocumentNumber,");
            sqlBuilder.AppendFormat("T0.Line AS LineNumber,");
            sqlBuilder.AppendFormat("T0.MaxSumLoc AS TotalLocal,");
            sqlBuilder.AppendFormat("T0.MaxSumSys AS TotalSystem,");
            sqlBuilder.AppendFormat("T0.ClosePrcnt AS Percentage,");
            sqlBuilder.AppendFormat("T0.WtSumLoc AS WeightedSumLocal,");
            sqlBuilder.AppendFormat("T0.WtSumSys AS WeightedSumSystem,");
            sqlBuilder.AppendFormat("T0.Memo AS Remarks,");
            sqlBuilder.AppendFormat("T0.SlpCode AS SalesPersonId,");
            sqlBuilder.AppendFormat("T0.Step_Id AS StageId");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OPR1 T0", (request.DatabaseToWorkWith ?? string.Empty).Replace("]", "]]"));
            sqlBuilder.AppendFormat("WHERE T0.OpprId = @OpprId");

            var command = new DataLayerCommand(sqlBuilder.ToString());
            command.AddParameter("@OpprId", request.PrimaryKey);
            using (var reader = _dataLayerInstance.GetRecords(command))
            {
                foreach (var row in reader.Rows)
                {
                    var closingDate = row.GetValueAsDateTime("ClosingDate");
                    var startDate = row.GetValueAsDateTime("StartDate");
                    var ownerId = row.GetValueAsInteger("OwnerId");
                    // The stored ObjType integer is cast straight to DocumentObjectType without
                    // checking its range.
                    var documentType = (DocumentObjectType)row.GetValueAsInteger("DocumentType");
                    var documentId = row.GetValueAsInteger("DocumentId");
                    var documentNumber = row.GetValueAsInteger("DocumentNumber");
                    var lineNumber = row.GetValueAsInteger("LineNumber");
                    var totalLocal = row.GetValueAsDecimal("TotalLocal");
                    var totalSystem = row.GetValueAsDecimal("TotalSystem");
                    var percentage = row.GetValueAsDecimal("Percentage");
                    var weightedSumLocal = row.GetValueAsDecimal("WeightedSumLocal");
                    var weightedSumSystem = row.GetValueAsDecimal("WeightedSumSystem");
                    var remarks = row.GetValueAsString("Remarks");
                    var salesPersonId = row.GetValueAsInteger("SalesPersonId");
                    var stageId = row.GetValueAsInteger("StageId");

                    // Activity ids are read from OCLG for parentType '97', this opportunity's key
                    // and this stage's Line. This runs once per stage row, so an opportunity with
                    // five stages makes five extra queries.
                    var getRelatedActivityIdsCommand =
                        new DataLayerCommand("SELECT ClgCode FROM [" + (request.DatabaseToWorkWith ?? string.Empty).Replace("]", "]]") + "].dbo.OCLG WHERE parentType = '97' AND parentId = @PrimaryKey AND OprLine = @LineNum");
                    getRelatedActivityIdsCommand.AddParameter("@PrimaryKey", request.PrimaryKey);
                    getRelatedActivityIdsCommand.AddParameter("@LineNum", lineNumber);

                    // Each ClgCode becomes a RelatedActivity created with false as its second
                    // argument.
                    var relatedActivities =
                        _dataLayerInstance.GetListOfIntegers(getRelatedActivityIdsCommand).Select(x =>
                            new RelatedActivity(x, false)).ToList<IRelatedActivity>();

                    // When UDFs exist they are looked up by this row's Line; otherwise the line
                    // gets an empty list.
                    var udfsOnLevel = response.Udfs.Count > 0 ? response.Udfs[lineNumber] : new List<IUdfEx>();

                    // PreExistingLine is set to 1 on lines read from the database. The blank
                    // trailing line added below never sets it.
                    var stageLine = new SalesOpportunityLine(closingDate,
                        startDate,
                        ownerId,
                        documentType,
                        documentId,
                        documentNumber,
                        lineNumber,
                        totalLocal,
                        totalSystem,
                        percentage,
                        weightedSumLocal,
                        weightedSumSystem,
                        remarks,
                        salesPersonId,
                        stageId,
                        relatedActivities, udfsOnLevel) { PreExistingLine = 1 };

                    //Add Sales Stage Level to list
                    list.Add(stageLine);
                }
            }

            //Will ALWAYS add the empty line as the last record!
            if (response.Udfs.Count > 0)
            {
                // As with interests, the blank stage line uses the UDFs stored under int.MaxValue
                // when the response has any.
                list.Add(new SalesOpportunityLine(response.Udfs[int.MaxValue]));
            }
            else
            {
                list.Add(new SalesOpportunityLine(new List<IUdfEx>()));
            }

            return list;
        }
        
    }
}
