/*
 * Gathers company information about SAP Business One databases through the data layer that belongs
 * to an API key. One path walks the subscription's databases, reads the company name, currency,
 * attachment folder and address from each, and adds the user-defined field lists for business
 * partners and contacts. Databases without an address row are skipped. The other path lists
 * company database names by running the company-list procedure in the common schema, choosing SQL
 * Server or HANA syntax from the factory type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using B1Connector.Interface.Model;

using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;

using B1Connector.Shared.Control;

using Elderix.Utilities;

using SBO;
using SBO.DataAccess;


namespace B1Outlook.Server.Control
{
    /// <summary>
    /// Static holder with no state; every call looks up its own data layer from the API key.
    /// </summary>
    public static class DatabaseInfoRequestController
    {
#pragma warning disable 612,618
        [Obsolete("Replaced by new caching layer. Do not use")]
        public static List<UserDatabaseInformation> GetInfoFromDatabases(string apiKey)
        {
            var results = new List<UserDatabaseInformation>();

            var availableDatabases = SubscriptionController.GetSubscriptionFromApiKey(apiKey);

            foreach (var database in availableDatabases.SapDatabases)
            {
                UserDatabaseInformation currentDatabaseInformation = AddCompanyAddressesFromAllowedDatabases(apiKey, database.Database);

                if (currentDatabaseInformation != null)
                {
                    results.Add(currentDatabaseInformation);
                }
            }

            return results;
        }

        [Obsolete("Replaced by new caching layer. Do not use")]
        private static UserDatabaseInformation AddCompanyAddressesFromAllowedDatabases(string apiKey, string database)
        {
            DataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apiKey);
            FactoryType factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

            // The UDF lists for business partners (OCRD) and contact persons (OCPR) are loaded
            // before the query and passed into the result unchanged.
            List<Udf> userDefinedFields = UdfController.GetUdfsForTable(dataLayerInstance, database, "OCRD").Values.ToList();
            List<Udf> contactPersonDefinedFields = UdfController.GetUdfsForTable(dataLayerInstance, database, "OCPR").Values.ToList();

            var builder = new SqlBuilder();

            if (factoryType == FactoryType.SQL2008Server)
            {
                builder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            builder.AppendFormat("SELECT");
            // The database name goes into bracket-quoted identifiers here and in the FROM clause
            // below.
            builder.AppendFormat("(SELECT TOP 1 CompnyName FROM [{0}].dbo.OADM) AS CompnyName,", database);
            builder.AppendFormat("(SELECT TOP 1 MainCurncy FROM [{0}].dbo.OADM) AS MainCurncy,", database);
            builder.AppendFormat("(SELECT TOP 1 AttachPath FROM [{0}].dbo.OADP) AS AttachmentFolder,", database);
            builder.AppendFormat("T0.Street,");
            builder.AppendFormat("T0.Block,");
            builder.AppendFormat("T0.Building,");
            builder.AppendFormat("T0.City,");
            builder.AppendFormat("T0.ZipCode,");
            builder.AppendFormat("T0.County,");
            builder.AppendFormat("T0.State,");
            builder.AppendFormat("T0.Country");
            builder.AppendFormat("FROM [{0}].dbo.ADM1 T0", database);

            var command = new DataLayerCommand(builder.ToString());

            using (IDataLayerRecord record = dataLayerInstance.GetRecord(command))
            {
                if (!record.HasRow)
                {
                    return null;
                }

                return  new UserDatabaseInformation(database, record.GetValueAsString("CompnyName"),
                                                    record.GetValueAsString("Street"),
                                                    record.GetValueAsString("Block"),
                                                    record.GetValueAsString("Building"),
                                                    record.GetValueAsString("City"),
                                                    record.GetValueAsString("ZipCode"),
                                                    record.GetValueAsString("County"),
                                                    record.GetValueAsString("State"),
                                                    record.GetValueAsString("Country"),
                                                    record.GetValueAsString("MainCurncy"),
                                                    record.GetValueAsString("AttachmentFolder"),
                                                    userDefinedFields,
                                                    contactPersonDefinedFields);
            }
        }
#pragma warning restore 612,618


        /// <summary>
        /// Returns the dbName value of every row produced by the company-list procedure, in the
        /// order the reader yields them.
        /// </summary>
        public static List<string> GetAvaliableDatabases(string apiKey)
        {
            string query = string.Empty;
            var factoryType = DatabaseFactoryController.GetFactoryType(apiKey);
            // SQL2008Server runs the procedure in SBO-COMMON with EXECUTE, and HanaServer uses
            // CALL with quoted upper-case names in SBOCOMMON. Only these two factory types set a
            // query.
            switch (factoryType)
            {
                case FactoryType.SQL2008Server:
                    query = "EXECUTE [SBO-COMMON].dbo.TmSp_GetCompList";
                    break;
                case FactoryType.HanaServer:
                    query = "CALL \"SBOCOMMON\".\"TMSP_GETCOMPLIST\"";
                    break;
            }

            DataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apiKey);
            var result = new List<string>();
            // IncludeDatabaseSupport is passed as a query parsing option for this cross-database
            // procedure call.
            using (IDataLayerReader reader = dataLayerInstance.GetRecords(new DataLayerCommand(query), QueryParsingOptions.IncludeDatabaseSupport))
            {
                result.AddRange(from row in reader.Rows select row.GetValueAsString("dbName"));
            }

            return result;
        }
    }
}
