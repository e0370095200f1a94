/*
 * Serves numbering series data: the valid-values lookup is delegated to the DI API worker, whose
 * JSON reply becomes a one-element response list, while GetSeries reads a series' prefix, next
 * number, suffix and size straight from the company database via the data layer for the request's
 * API key.
 */
using System.Collections.Generic;
using System.Globalization;
using Elderix.Utilities;
using Common.Model;
using Connector.Web.Shared.Model;
using Newtonsoft.Json;
using SBO.DataAccess;
using ServerComponent.Shared.Control;

namespace ServerComponent.Worker.Control
{
	public static class NumberingSeriesController
	{
		public static NumberingSeriesResponse NumberingSeriesForBpTypeAsValidValues(HeaderPacket headerPacket, NumberingSeriesRequest request)
		{
			List<NumberingSeriesCacheObject> responses = new List<NumberingSeriesCacheObject>();

			var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, request.DatabaseToWorkWith);

			// The worker returns JSON text, deserialized here into a single cache object.
			var result = DiApiWorkerController.Instance.NumberingSeriesForBpTypeAsValidValues(connectionInformation, request.DocumentTypes);

			var unboxed = JsonConvert.DeserializeObject<NumberingSeriesCacheObject>(result);

			responses.Add(unboxed);

			return new NumberingSeriesResponse(responses);
		}

		public static NumberingSeriesNextnumberResponse GetSeries(HeaderPacket headerPacket, NumberingSeriesNextNumberRequest request)
		{
			NumberingSeriesNextnumberResponse response = new NumberingSeriesNextnumberResponse();
			string sql = string.Empty;

			var builder = new SqlBuilder();
			builder.AppendFormat("SELECT ");
			builder.AppendFormat("T0.BeginStr AS PreFix,");
			builder.AppendFormat("T0.NextNumber,");
			builder.AppendFormat("T0.EndStr AS Suffix, ");
			builder.AppendFormat("T0.NumSize ");
			// The database name is escaped into the brackets; the series itself goes as a
			// parameter.
			builder.AppendFormat("FROM [{0}].dbo.NNM1 T0", EscapeIdentifier(request.DatabaseToWorkWith));
			builder.AppendFormat("WHERE T0.Series = @Series");

			// Relies on the builder's string conversion to produce the query text.
			sql += builder;

			var command = new DataLayerCommand(sql);
			// Invariant culture keeps the series number free of culture-specific formatting, e.g.
			// 71 is sent as '71'.
			command.AddParameter("@Series", request.NumberingSeries.ToString(CultureInfo.InvariantCulture));

			using (IDataLayerRecord record = DatabaseFactoryController.GetDataLayer(headerPacket.ApiKey).GetRecord(command))
			{
				response.PreFix = record.GetValueAsString("Prefix");
				response.NextNumber = record.GetValueAsString("NextNumber");
				response.Suffix = record.GetValueAsString("Suffix");
				response.NumberSize = record.GetValueAsInteger("numSize");
				response.Database = request.DatabaseToWorkWith;
			}
			
			return response;
		}

		/// <summary>
		/// Same escaping as the other controllers: ']' is doubled and null passes through.
		/// </summary>
		private static string EscapeIdentifier(string name)
		{
			return name == null ? null : name.Replace("]", "]]");
		}
	}
}
