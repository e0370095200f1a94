/*
 * Reads code/name pairs from a user-defined table so they can serve as the valid values of a field
 * linked to it. The related table type decides which columns act as code and name. The table name
 * is bracketed with an "@" prefix inside the given database, and the first row read for each code
 * wins.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using Microsoft.Practices.ServiceLocation;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class GetUdfValidValuesFromRelatedTableController : IDataGetController<IUdfRelatedTableValidValuesRequest, Dictionary<string, string>>
    {
        private readonly SBO.DataAccess.IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        public GetUdfValidValuesFromRelatedTableController(SBO.DataAccess.IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        /// <summary>
        /// Doubles each closing bracket so the name stays inside its [ ]; a null name yields null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name?.Replace("]", "]]");
        }

        public Dictionary<string, string> Get(HeaderPacket header, IUdfRelatedTableValidValuesRequest request)
        {
            var responseList = new Dictionary<string, string>();
            var b = _sqlHelper.InitializeSqlBuilder();
            // ObjectType, Table and UserDefinedTable all read Code and Name. TableLines pairs Code
            // with LineId. The two header variants use DocEntry as the code, with DocNum or LineId
            // as the name.
            switch (request.RelateTableType)
            {
                case UdfRelateTableType.ObjectType:
                case UdfRelateTableType.Table:
                case UdfRelateTableType.UserDefinedTable:
                    // Both names are escaped, and the related table is wrapped as [@name], so
                    // "COLORS" becomes [@COLORS] in the given database.
                    b.AppendFormat(@"SELECT Code, Name FROM [{0}].dbo.[@{1}]", EscapeIdentifier(request.DatabaseToWorkWith), EscapeIdentifier(request.RelatedTable));
                    break;
                case UdfRelateTableType.TableLines: // Table_Lines
                    b.AppendFormat(@"SELECT Code, LineId AS Name FROM [{0}].dbo.[@{1}]", EscapeIdentifier(request.DatabaseToWorkWith), EscapeIdentifier(request.RelatedTable));
                    break;
                case UdfRelateTableType.UserDefinedHeadersTable: // User-Defined Headers Table
                    b.AppendFormat(@"SELECT DocEntry AS Code, DocNum AS Name FROM [{0}].dbo.[@{1}]", EscapeIdentifier(request.DatabaseToWorkWith), EscapeIdentifier(request.RelatedTable));
                    break;
                case UdfRelateTableType.UserDefinedHeadersTableLines: // User-Defined Headers Table-Lines
                    b.AppendFormat(@"SELECT DocEntry AS Code, LineId AS Name FROM [{0}].dbo.[@{1}]", EscapeIdentifier(request.DatabaseToWorkWith), EscapeIdentifier(request.RelatedTable));
                    break;
                // Types not listed above are logged as a warning and produce an empty dictionary,
                // and no query is run for them.
                default:
                    var logController = ServiceLocator.Current.GetInstance<Common.Logging.ILogController>();
                    logController.LogMessage($"GetValidValuesFromRelatedTable - Unknown Related Table Type: {request.RelateTableType}", Common.Logging.LogEntryType.Warning);
                    return new Dictionary<string, string>();
            }
            var cmd = new SBO.DataAccess.DataLayerCommand(b.ToString());
            using (var reader = _dataLayerInstance.GetRecords(cmd))
            {
                foreach (var row in reader.Rows)
                {
                    var code = row.GetValueAsString("Code");
                    // Duplicate codes, which the lines and DocEntry-with-LineId variants can
                    // return, keep the first name read.
                    if (!responseList.ContainsKey(code))
                    {
                        responseList.Add(code, row.GetValueAsString("Name"));
                    }
                }
            }

            return responseList;
        }
    }
}
