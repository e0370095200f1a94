/*
 * Lists the company databases known to an SAP Business One server by running the common database's
 * stored procedure through the data layer. It picks HANA or SQL Server syntax by server type and
 * turns each result row into a SapDatabase marked as not connected.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using B1Connector.Gui;
using B1Connector.Gui.Model;
using B1Connector.Shared.Control;
using B1Connector.Shared.Model;
using Elderix.Logging;
using SAPbobsCOM;
using SBO;
using SBO.DataAccess;

namespace B1Connector.Gui.Control
{
    internal static class SapDatabaseController
    {
        public static List<SapDatabase> GetSapDatabases(DatabaseInformation databaseInformation, int serverType)
        {

            string sqlStatement;

            DataLayerInstance dbData = DatabaseFactoryController.GetDataLayer(databaseInformation);

            List<SapDatabase> databaseCollection = new List<SapDatabase>();

            // Only HANA gets the quoted CALL form; every other server type is treated as SQL
            // Server and uses EXECUTE.
            if ((BoDataServerTypes) serverType == BoDataServerTypes.dst_HANADB)
            {
                sqlStatement = "CALL \"SBOCOMMON\".\"TMSP_GETCOMPLIST\"";
            }
            else
            {
                sqlStatement = "EXECUTE [SBO-COMMON].dbo.TmSp_GetCompList";
            }

            // The result set is disposed once all rows have been read.
            using (var results = dbData.GetRecords(new DataLayerCommand(sqlStatement), QueryParsingOptions.None))
            {
                foreach (IDataLayerReaderRow row in results.Rows)
                {
                    string database = row.GetValueAsString("dbName");
                    string company = row.GetValueAsString("cmpName");

                    Log.WriteDefaultLogEntry(string.Format("Found database with name {0}", database));

                    // Username and password start empty and the status is "Not connected", because
                    // no login has been tried for this database yet.
                    databaseCollection.Add(new SapDatabase(database, company, string.Empty, string.Empty,
                        "Not connected"));
                }
            }

            return databaseCollection;
        }
    }
}
