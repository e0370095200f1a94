/*
 * Finds the company databases reachable through the data layer tied to an API key, and gathers
 * company details for each database in a subscription. GetAvaliableDatabases reads the factory
 * type for the key and hands a shared result list to an MSSQL or HANA helper, which fills it.
 * GetInfoFromDatabases walks the subscription's databases and calls
 * AddCompanyAddressesFromAllowedDatabases for each one, keeping only non-null results. Each lookup
 * gets its data layer and factory type from DatabaseFactoryController by API key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elderix.Utilities;
using SBO;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.Control
{
	public static class DatabaseInfoRequestController
	{
		[System.Obsolete("Replaced by new caching layer. Do not use")]
		public static List<Common.Model.UserDatabaseInformation> GetInfoFromDatabases(string apiKey)
		{
			List<Common.Model.UserDatabaseInformation> result = new List<Common.Model.UserDatabaseInformation>();

			Subscription subscription = SubscriptionController.GetSubscriptionFromApiKey(apiKey);

			// Databases are queried one at a time, so the result list keeps the subscription's
			// order.
			foreach (SapDatabaseModel subscriptionSapDatabase in subscription.SapDatabases)
			{
				Common.Model.UserDatabaseInformation companySetting =
					AddCompanyAddressesFromAllowedDatabases(apiKey, subscriptionSapDatabase.Database);

				// If no info is found
				if (companySetting == null)
				{
					// A null result means ADM1 returned no row, so that database is left out
					// rather than added as an empty entry.
					continue;
				}

				result.Add(companySetting);
			}

			return result;
		}

		public static List<string> GetAvaliableDatabases(string apiKey)
		{
			DataLayerInstance dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);

			List<string> result = new List<string>();

			FactoryType factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

			// Factory types other than Mssql and Hana match no case, so an empty list is returned.
			switch (factoryType)
			{
				case FactoryType.Mssql:
					GetSapDatabasesForMssql(dataLayer, result);
					break;
				case FactoryType.Hana:
					GetSapDatabasesForHana(dataLayer, result);
					break;
			}

			return result;
		}

		private static void GetSapDatabasesForMssql(DataLayerInstance instance, List<string> result)
		{
			// This lists every database on the server, including system databases; the loop below
			// keeps only those that contain a CINF table.
			string sql = "SELECT name FROM master..sysdatabases ";

			List<string> databases = instance.GetListOfStrings(sql);

			foreach (string database in databases)
			{
				try
				{
					StringBuilder stringBuilder = new StringBuilder();
					// Doubling each closing bracket keeps a name containing ']' inside the
					// bracketed identifier.
					stringBuilder.AppendFormat(" USE [{0}]", database.Replace("]", "]]"));
					stringBuilder.AppendFormat(" IF EXISTS (SELECT 1 ");
					stringBuilder.AppendFormat("     FROM INFORMATION_SCHEMA.TABLES ");
					stringBuilder.AppendFormat("     WHERE TABLE_NAME='{0}') ", "CINF");
					stringBuilder.AppendFormat("         SELECT 'Y' ");
					stringBuilder.AppendFormat(" ELSE ");
					stringBuilder.AppendFormat("         SELECT 'N' ");

					// The batch yields a single 'Y' or 'N', which is read as a boolean. If USE or
					// the check throws, the empty catch skips that database instead of aborting
					// the whole list.
					bool hasItem = instance.GetValueAsBoolean(stringBuilder.ToString());

					if (hasItem)
					{
						result.Add(database);
					}
				}
				catch
				{
					// ignored
				}
			}
		}

		private static void GetSapDatabasesForHana(DataLayerInstance instance, List<string> result)
		{
			// On HANA, the company list comes from a stored procedure in SBOCOMMON, and each row's
			// dbName is added unchecked.
			string sql = $"CALL \"SBOCOMMON\".\"TMSP_GETCOMPLIST\"";

			DataLayerCommand command = new DataLayerCommand(sql);

			using (var reader = instance.GetRecords(command, QueryParsingOptions.NoParsing))
			{
				foreach (var row in reader.Rows)
				{
					string dbName = row.GetValueAsString("dbName");

					result.Add(dbName);
				}
			}
		}

		[System.Obsolete("Replaced by new caching layer. Do not use")]
		private static Common.Model.UserDatabaseInformation AddCompanyAddressesFromAllowedDatabases(string apiKey,
			string database)
		{
			var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);

			var factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

			var callController = new GetUdfControllerLegacy(dataLayer);

			// OCRD and OCPR UDFs for the given database are fetched with an empty header packet
			// and flattened to lists of the dictionary values.
			var udfsOcrd = callController.Get(new Connector.Web.Shared.Model.HeaderPacket(),
				new Common.Model.UdfsRequest(database, "OCRD")).Udfs.Values.ToList();

			var udfsOcpr = callController.Get(new Connector.Web.Shared.Model.HeaderPacket(),
				new Common.Model.UdfsRequest(database, "OCPR")).Udfs.Values.ToList();

			var appendSql = new SqlBuilder();

			// Only MSSQL gets the isolation-level statement, so these reads do not wait on locks
			// held by other transactions.
			if (factoryType == FactoryType.Mssql)
			{
				appendSql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
			}

			appendSql.AppendFormat("SELECT");
			// Scalar subqueries take the first OADM or OADP row; if those tables are empty, the
			// columns come back NULL but the ADM1 row still returns.
			appendSql.AppendFormat("(SELECT TOP 1 CompnyName FROM [{0}].dbo.OADM) AS CompnyName,", database);
			appendSql.AppendFormat("(SELECT TOP 1 MainCurncy FROM [{0}].dbo.OADM) AS MainCurncy,", database);
			appendSql.AppendFormat("(SELECT TOP 1 AttachPath FROM [{0}].dbo.OADP) AS AttachmentFolder,",
				database);
			appendSql.AppendFormat("T0.Street,");
			appendSql.AppendFormat("T0.Block,");
			appendSql.AppendFormat("T0.Building,");
			appendSql.AppendFormat("T0.City,");
			appendSql.AppendFormat("T0.ZipCode,");
			appendSql.AppendFormat("T0.County,");
			appendSql.AppendFormat("T0.State,");
			appendSql.AppendFormat("T0.Country");
			appendSql.AppendFormat("FROM [{0}].dbo.ADM1 T0", database);

			var sqlCommand = new DataLayerCommand(appendSql.ToString());

			using (var sapOptions = dataLayer.GetRecord(sqlCommand))
			{
				// An empty ADM1 gives no row, and null tells GetInfoFromDatabases to skip this
				// database.
				if (sapOptions.HasRow == false)
				{
					return null;
				}

				return new Common.Model.UserDatabaseInformation(database, sapOptions.GetValueAsString("CompnyName"),
					sapOptions.GetValueAsString("Street"), sapOptions.GetValueAsString("Block"),
					sapOptions.GetValueAsString("Building"), sapOptions.GetValueAsString("City"),
					sapOptions.GetValueAsString("ZipCode"), sapOptions.GetValueAsString("County"),
					sapOptions.GetValueAsString("State"), sapOptions.GetValueAsString("Country"),
					sapOptions.GetValueAsString("MainCurncy"), sapOptions.GetValueAsString("AttachmentFolder"),
					udfsOcrd, udfsOcpr);
			}
		}
	}
}
