/*
 * Reports, for each requested company database, whether the MailChimp add-on configuration table
 * is registered and, if so, its stored API key; one entry per database is returned in request
 * order.
 */
using System.Collections.Generic;
using Common.Model;
using ServerComponent.Shared.Control;

namespace ServerComponent.Worker.Control
{
	public static class MailChimpController
	{
		public static MailChimpConfigurationResponse GetMailChimpConfiguration(string apiKey,
			MailChimpConfigurationRequest request)
		{
			List<MailChimpConfiguration> configList = new List<MailChimpConfiguration>();

			var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);

			foreach (var database in request.DatabasesToGetDataFrom)
			{
				// Doubling ']' keeps the name inside the bracketed identifier, e.g. a]b becomes
				// a]]b; the unescaped name is what goes into the result.
				var escapedDatabase = database == null ? null : database.Replace("]", "]]");
				var exitsTableSql = string.Format("SELECT COUNT(*) FROM [{0}].dbo.OUTB WHERE TableName = 'BOY_18_CONFIG'", escapedDatabase);

				if (dataLayer.GetValueAsInteger(exitsTableSql) == 0)
				{
					// Unregistered table: empty key and flag false, without querying the table
					// itself.
					configList.Add(new MailChimpConfiguration(database, string.Empty, false));
					continue;
				}

				var sql = string.Format("SELECT [U_BOY_18_APIKEY] AS ApiKey FROM [{0}].dbo.[@BOY_18_CONFIG]", escapedDatabase);
				var value = dataLayer.GetValueAsString(sql);
				configList.Add(new MailChimpConfiguration(database, value, true));
			}

			return new MailChimpConfigurationResponse(configList);
		}
	}
}
