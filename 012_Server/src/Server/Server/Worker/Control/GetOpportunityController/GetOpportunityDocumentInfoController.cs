/*
 * Reads the totals of a document, identified by object type and DocEntry, and returns its total
 * and gross profit in local and system currency. The object type selects the table, one row is
 * read, and VAT is subtracted from each total before the response is built. A missing row throws.
 */
using System;
using Elderix.Utilities;
using Common.Mappers;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class GetOpportunityDocumentInfoController : IDataGetController<GetOpportunityDocumentInfoRequest, GetOpportunityDocumentInfoResponse>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public GetOpportunityDocumentInfoController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public GetOpportunityDocumentInfoResponse Get(HeaderPacket header, GetOpportunityDocumentInfoRequest request)
        {
            // The object type is turned into a table name, which is written into the SQL after
            // dbo.
            var table = ObjectTypeToTableHelper.GetTableFromObjectType(request.ObjectType);
            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.DocTotal, T0.DocTotalSy, T0.GrosProfit, T0.GrosProfSy, T0.VatSum, T0.VatSumSy");
            // Only the database name has its ']' characters doubled; the table name is used as the
            // helper returns it.
            sqlBuilder.AppendFormat("FROM [{0}].dbo.{1} T0", (request.DatabaseToWorkWith ?? string.Empty).Replace("]", "]]"), table);
            sqlBuilder.AppendFormat("WHERE T0.DocEntry = @DocEntry");

            var command = new DataLayerCommand(sqlBuilder.ToString());
            command.AddParameter("@DocEntry", request.PrimaryKey);
            using (var record = _dataLayerInstance.GetRecord(command))
            {
                // A missing document throws an exception with its type and key, unlike the null
                // returned for a missing opportunity.
                if (!record.HasRow)
                {
                    throw new Exception(string.Format("Document of type '{0}' with primary key '{1}' was not found",
                        request.ObjectType, request.PrimaryKey));
                }

                var docTotal = record.GetValueAsDecimal("DocTotal");
                var docTotalSys = record.GetValueAsDecimal("DocTotalSy");
                var grossProfit = record.GetValueAsDecimal("GrosProfit");
                var grossProfitSys = record.GetValueAsDecimal("GrosProfSy");
                var vatTotal = record.GetValueAsDecimal("VatSum");
                var vatTotalSys = record.GetValueAsDecimal("VatSumSy");

                // Totals are returned net of VAT in each currency, e.g. DocTotal 119 with VatSum
                // 19 gives 100. Gross profit is passed through unchanged.
                return new GetOpportunityDocumentInfoResponse(docTotal - vatTotal, docTotalSys - vatTotalSys,
                    grossProfit, grossProfitSys);
            }
        }
    }
}
