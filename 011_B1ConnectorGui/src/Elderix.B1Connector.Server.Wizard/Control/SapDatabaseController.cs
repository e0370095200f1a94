/*
 * Lists the company databases on a server by running a company-list stored procedure through a
 * data layer built from the given connection details. The server type picks the syntax: a CALL for
 * the DstHanadb type, a T-SQL EXECUTE otherwise. Each result row becomes a SapDatabase with empty
 * username and password and a "Not connected" status, and each database name found is logged.
 */
using System.Collections.Generic;
using Common.Logging;
using Microsoft.Practices.ServiceLocation;
using SBO;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

namespace ServerComponent.Shared.Control {
    public static class SapDatabaseController {
        public static List<SapDatabase> GetSapDatabases(DatabaseInformation databaseInformation,
            int serverType) {

            var dataLayer = DatabaseFactoryController.GetDataLayer(databaseInformation);

            string storedProcedureName;

            // Any serverType other than DstHanadb, including unknown values, falls through to the
            // EXECUTE form.
            if(serverType == (int)SapServerTypes.DstHanadb) {
                storedProcedureName = "CALL \"SBOCOMMON\".\"TMSP_GETCOMPLIST\"";
            } else {
                storedProcedureName = "EXECUTE [SBO-COMMON].dbo.TmSp_GetCompList";
            }
            
            var databases = new List<SapDatabase>();

            // The using block disposes the reader once all rows are read, even if reading a row
            // throws.
            using(var reader = dataLayer.GetRecords(new DataLayerCommand(storedProcedureName),
                QueryParsingOptions.DoNotParse)) {
                foreach(var row in reader.Rows) {
                    var database = row.GetValueAsString("dbName");
                    var company  = row.GetValueAsString("cmpName");
                    
                    ServiceLocator.Current.GetInstance<ILogController>()
                        .LogMessage($"Found database with name {database}", LogEntryType.Information);

                    databases.Add(new SapDatabase(database, company, string.Empty, string.Empty,
                        "Not connected"));
                }
            }
            
            return databases;
        }
    }
}
