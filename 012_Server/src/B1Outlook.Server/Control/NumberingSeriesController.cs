/*
 * Provides numbering-series data to clients in two ways. One gathers each requested database's
 * business partner series from the DI API worker, which returns JSON that is deserialized and
 * collected into one response. The other reads a single series row from the NNM1 table through the
 * data layer of the caller's API key, giving its prefix, next number, suffix and number size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using Elderix.Utilities;
using Connector.Web.Shared.Model;
using Newtonsoft.Json;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
    public class NumberingSeriesController
    {
        #region Public Methods

        /// <summary>
        /// Databases are processed in request order, one worker call each, so the response list
        /// keeps that order. A failure for any database stops the loop and no partial response is
        /// returned.
        /// </summary>
        public static NumberingSeriesResponse NumberingSeriesForBpTypeAsValidValues(HeaderPacket headerPacket, NumberingSeriesRequest request)
        {
            var allNumberingSeries = new List<NumberingSeriesCacheObject>();

            foreach (var database in request.DataBases)
            {
                var sapConnectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, database);

                var rawNumberingSeriesObject = DiApiWorkerController.Instance.NumberingSeriesForBpTypeAsValidValues(sapConnectionInformation);
                // The worker returns a JSON string, not an object, so each result is deserialized
                // here before being added.
                var numberingSeriesCacheObject = JsonConvert.DeserializeObject<NumberingSeriesCacheObject>(rawNumberingSeriesObject);

                allNumberingSeries.Add(numberingSeriesCacheObject);
            }

            return new NumberingSeriesResponse(allNumberingSeries);
        }

        public static NumberingSeriesNextnumberResponse GetSeries(HeaderPacket headerPacket, NumberingSeriesNextNumberRequest request)
        {
            var response = new NumberingSeriesNextnumberResponse();
            string sqlQuery = string.Empty;

            SqlBuilder builder = new SqlBuilder();

            builder.AppendFormat("SELECT ");
            builder.AppendFormat("T0.BeginStr AS PreFix,");
            builder.AppendFormat("T0.NextNumber,");
            builder.AppendFormat("T0.EndStr AS Suffix, ");
            builder.AppendFormat("T0.NumSize ");
            // The database name is escaped by doubling ']' so it stays inside the brackets, and a
            // null name stays null.
            builder.AppendFormat("FROM [{0}].dbo.NNM1 T0", request.Database == null ? null : request.Database.Replace("]", "]]"));
            builder.AppendFormat("WHERE T0.Series = @Series");

            sqlQuery += builder;

            var command = new DataLayerCommand(sqlQuery);
            // The series number is bound as a parameter and formatted with the invariant culture,
            // so the culture of the server does not change the digits sent.
            command.AddParameter("@Series", request.NumberingSeries.ToString(CultureInfo.InvariantCulture));

            // GetRecord reads a single row for the series. Its prefix, next number, suffix and
            // size are copied into the response, together with the requested database name so the
            // client can tell which database the values came from.
            using (var numbers = DatabaseFactoryController.GetDataLayer(headerPacket.ApiKey).GetRecord(command))
            {
                response.PreFix = numbers.GetValueAsString("Prefix");
                response.NextNumber = numbers.GetValueAsString("NextNumber");
                response.Suffix = numbers.GetValueAsString("Suffix");
                response.NumberSize = numbers.GetValueAsInteger("numSize");
                response.DataBase = request.Database;
            }

            return response;
        }

        #endregion Public Methods 
    }
}
