/*
 * Runs the data layer's HANA provider against a live PostgreSQL database and checks three paths.
 * T-SQL with a named parameter is converted before it runs. SQL passed with
 * QueryParsingOptions.SkipParsing runs unchanged through GetRecords, GetRecord and
 * GetValueAsInteger. A failing statement surfaces as an exception whose message carries the SQL.
 * Each test builds a new DataLayerInstance through CreateHanaDataLayer, so the tests share no
 * instance.
 */
using System;
using System.Linq;
using SBO;
using SBO.DataAccess;
using SBO.DataAccess.Hana;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// The data layer's HANA path on the PostgreSQL stand-in. Needs PostgreSQL running and stubs/hana/load.sh
    /// loaded (user sbo, password sbo, port 5432, as load.sh sets them).
    /// </summary>
    public class DataLayerTests
    {
        private static DataLayerInstance CreateHanaDataLayer()
        {
            var connectionInformation = new HanaDataLayerProviderConnectionInformation("localhost:5432", "SBODEMOUS", "sbo", "sbo");
            return new DataLayerInstance(new HanaDataLayerProvider(connectionInformation, new QueryOption(QueryConversion.Upper), null));
        }

        [Fact]
        public void ParameterisedTSqlIsConvertedAndReturnsTheSeedRows()
        {
            // The bracketed database with the dbo prefix and the unquoted mixed-case names are
            // T-SQL forms that only reach the database after conversion. Expecting exactly two
            // rows in CardCode order also checks that the @CardType value reached the query.
            var command = new DataLayerCommand("SELECT T0.CardCode, T0.CardName FROM [SBODEMOUS].dbo.OCRD T0 WHERE T0.CardType = @CardType ORDER BY T0.CardCode");
            command.AddParameter("@CardType", "C");

            using (var reader = CreateHanaDataLayer().GetRecords(command))
            {
                var rows = reader.Rows.Select(row => row.GetValueAsString("CardCode") + " " + row.GetValueAsString("CardName")).ToList();

                Assert.Equal(new[] { "C20000 Norm Thompson", "C23900 Parameter Technology" }, rows);
            }
        }

        [Fact]
        public void NativeSqlWithTheSkipOptionIsNotConverted()
        {
            var dataLayer = CreateHanaDataLayer();

            // The converter refuses CALL; run as it is, it lists the companies.
            using (var reader = dataLayer.GetRecords(new DataLayerCommand("CALL \"SBOCOMMON\".\"TMSP_GETCOMPLIST\""), QueryParsingOptions.SkipParsing))
            {
                Assert.Equal(new[] { "SBODEMOUS" }, reader.Rows.Select(row => row.GetValueAsString("dbName")).ToArray());
            }

            var command = new DataLayerCommand("SELECT TOP 1 \"Name\" FROM \"OCPR\" WHERE \"CardCode\" = @CardCode AND \"Active\" = 'Y' ORDER BY \"CntctCode\"");
            command.AddParameter("@CardCode", "C20000");

            using (var record = dataLayer.GetRecord(command, QueryParsingOptions.SkipParsing))
            {
                // HasRow is asserted first, so an empty result fails on its own check rather than
                // on the value read below.
                Assert.True(record.HasRow);
                Assert.Equal("Bill Levine", record.GetValueAsString("Name"));
            }

            Assert.Equal(1000190, dataLayer.GetValueAsInteger("SELECT \"Version\" FROM \"SBOCOMMON\".\"SINF\"", QueryParsingOptions.SkipParsing));
        }

        [Fact]
        public void AFailingQueryRaisesAnErrorThatNamesTheSql()
        {
            const string sql = "SELECT \"NoSuchColumn\" FROM \"OCRD\"";

            // ThrowsAny accepts any exception type, because only the message is checked here.
            var exception = Assert.ThrowsAny<Exception>(() => CreateHanaDataLayer().GetRecords(sql, QueryParsingOptions.SkipParsing));

            Assert.Contains(sql, exception.Message);
        }
    }
}
