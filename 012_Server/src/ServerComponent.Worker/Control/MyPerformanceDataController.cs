/*
 * Computes one salesperson's performance figures for either the sales chain or the purchase chain
 * of documents and returns them in a single MyPerformanceDataResponse. PerformanceRequest works
 * out four date windows and picks the table names from the feature type. GetStats then builds one
 * SELECT made of scalar subqueries, each filtered by the caller's SalesPersonId as @SlpCode, runs
 * it as a single record and copies the named columns into out parameters. BuildSqlSumPart adds
 * each period's net amount column, which is invoices minus credit notes. The column aliases
 * written into the SQL must match the names read back from the record.
 */
using System;
using Elderix.Utilities;
using Common.Model;
using SBO;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.Control
{
    public static class MyPerformanceDataController
    {
        /// <summary>
        /// Only sboQuotation and sboPurchaseQuotation are accepted, and any other feature throws
        /// ArgumentOutOfRangeException before the database is touched. The database name is passed
        /// through into the response next to the figures.
        /// </summary>
        public static MyPerformanceDataResponse PerformanceRequest(string apiKey, string database, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureType)
        {
            // Today is read once, so all four windows share one reference day. The current windows
            // end today, and the previous windows end on the same day shifted back, so last month
            // and last year cover the same stretch of their period as the current ones.
            DateTime today = DateTime.Today;
            DateTime firstDayOfThisYear = new DateTime(today.Year, 1, 1);
            DateTime thisDay = today;

            DateTime thisMonthStart = new DateTime(today.Year, today.Month, 1);
            DateTime thisMonthToDate = today;

            DateTime lastYearStart = firstDayOfThisYear.AddYears(-1);
            // AddYears and AddMonths clamp to the end of shorter months. On 29 February, last
            // year's bound becomes 28 February, and on 31 March, last month's bound becomes the
            // last day of February.
            DateTime lastYearToDate = today.AddYears(-1);
            DateTime lastMonthStart = thisMonthStart.AddMonths(-1);
            DateTime lastMonthToDate = today.AddMonths(-1);

            string invoiceTable;
            string invoiceLineTable;
            string orderTable;
            string quotationTable;
            string creditNoteTable;
            string quotationLineTable;

            // The two feature types map to parallel sets of header and line tables. These names
            // are inserted into the SQL text as they stand, so they come only from this switch.
            switch (featureType)
            {
                case FeatureAsEnum.sboQuotation:
                    quotationTable = "OQUT";
                    quotationLineTable = "QUT1";
                    orderTable = "ORDR";
                    invoiceTable = "OINV";
                    invoiceLineTable = "INV1";
                    creditNoteTable = "ORIN";
                    break;

                case FeatureAsEnum.sboPurchaseQuotation:
                    quotationTable = "OPQT";
                    quotationLineTable = "PQT1";
                    orderTable = "OPOR";
                    invoiceTable = "OPCH";
                    invoiceLineTable = "PCH1";
                    creditNoteTable = "ORPC";
                    break;
                    
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The data layer and the factory type are both looked up by apiKey. The factory type
            // decides which SQL dialect GetStats produces.
            DataLayerInstance instance = DatabaseFactoryController.GetDataLayer(apiKey);

            FactoryType factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

            // These zeros are only initial values; GetStats overwrites every one of them through
            // its out parameters.
            double lastYearToDateAmount = 0, yearToDateAmount = 0,
                   lastMonthToDateAmount = 0, monthToDateAmount = 0,
                   averageQuotationSize = 0, averageOrderSize = 0, averageInvoiceSize = 0, averageCreditNoteSize = 0,
                   averageSalesOpportunitiesClosePercentage = 0, averageSalesOpportunitiesPotential = 0;
            int numberOfQuotations = 0, numberOfCopyToQuotations = 0, numberOfOrders = 0, numberOfInvoices = 0, numberOfInvoicesWithCreditNotes = 0,
                numberOfSalesOpportunitiesCreated = 0, numberOfSalesOpportunitiesClosed = 0, numberOfSalesOpportunitiesWon = 0, numberOfSalesOpportunitiesLost = 0;

            GetStats(userIdentificationObject, featureType, factoryType, database, invoiceTable, invoiceLineTable,
                creditNoteTable,
                quotationTable, quotationLineTable,
                orderTable, firstDayOfThisYear, thisDay,
                lastYearStart, lastYearToDate,
                thisMonthStart, thisMonthToDate,
                lastMonthStart, lastMonthToDate, instance, out yearToDateAmount, out lastYearToDateAmount,
                out monthToDateAmount, out lastMonthToDateAmount, out averageQuotationSize, out averageOrderSize,
                out averageInvoiceSize, out averageCreditNoteSize, out averageSalesOpportunitiesClosePercentage, out averageSalesOpportunitiesPotential,
                out numberOfQuotations, out numberOfCopyToQuotations,
                out numberOfOrders,
                out numberOfInvoices, out numberOfInvoicesWithCreditNotes,
                out numberOfSalesOpportunitiesCreated, out numberOfSalesOpportunitiesClosed, out numberOfSalesOpportunitiesWon, out numberOfSalesOpportunitiesLost);


            MyPerformanceDataResponse result = new MyPerformanceDataResponse(
                database,
                yearToDateAmount, lastYearToDateAmount,
                monthToDateAmount, lastMonthToDateAmount,
                averageQuotationSize, averageOrderSize, averageInvoiceSize, averageCreditNoteSize, averageSalesOpportunitiesClosePercentage, averageSalesOpportunitiesPotential,
                numberOfQuotations, numberOfCopyToQuotations,
                numberOfOrders,
                numberOfInvoices, numberOfInvoicesWithCreditNotes,
                numberOfSalesOpportunitiesCreated, numberOfSalesOpportunitiesClosed, numberOfSalesOpportunitiesWon, numberOfSalesOpportunitiesLost);


            return result;
        }

        /// <summary>
        /// Builds and runs one query that returns a single row. Every figure is limited to
        /// documents whose SlpCode equals the user's SalesPersonId. The averages and counts cover
        /// all of the salesperson's documents with no date filter, and only the four period sums
        /// use the date windows.
        /// </summary>
        static void GetStats(UserIdentificationObject userIdentificationObject,
            FeatureAsEnum featureType,
            FactoryType factoryType,
            string database, string invoiceTable, string invoiceLineTable,
            string creditNoteTable,
            string quotationTable, string quotationLineTable,
            string orderTable,
            DateTime yearStart, DateTime yearToDate,
            DateTime lastYearStart, DateTime lastYearToDate, DateTime monthStart, DateTime monthToDate,
            DateTime lastMonthStart, DateTime lastMonthToDate,
            DataLayerInstance instance,
            out double yearToDateAmount, out double lastYearToDateAmount, out double monthToDateAmount, out double lastMonthToDateAmount,
            out double averageQuotationSize, out double averageOrderSize, out double averageInvoiceSize, out double averageCreditNoteSize, out double averageSalesOpportunitiesClosePercentage, out double averageSalesOpportunitiesPotential,
            out int numberOfQuotations, out int numberOfCopyToQuotations,
            out int numberOfOrders, out int numberOfInvoices, out int numberOfInvoicesWithCreditNotes,
            out int numberOfSalesOpportunitiesCreated, out int numberOfSalesOpportunitiesClosed, out int numberOfSalesOpportunitiesWon, out int numberOfSalesOpportunitiesLost)
        {
            // Doubling "]" keeps the name inside the [..] quoting used by every subquery. A null
            // database stays null.
            database = database?.Replace("]", "]]");

            SqlBuilder sql = new SqlBuilder();

            // For SQL Server only, the isolation-level statement is placed ahead of the SELECT in
            // the same command text. The read then does not wait on locks held by concurrent
            // writers and may see uncommitted rows.
            if (factoryType == FactoryType.Sql)
            {
                sql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            sql.AppendFormat("SELECT");

            // Every average uses the net amount DocTotal - VatSum + DpmAmnt - TotalExpns -
            // RoundDif. For example, a total of 1250 with 250 VAT, no down payment, 20 in expenses
            // and no rounding gives 980.
            sql.AppendFormat("(SELECT AVG(T0.DocTotal-T0.VatSum+T0.DpmAmnt-T0.TotalExpns-T0.RoundDif) FROM [{0}].dbo.{1} T0 WHERE T0.SlpCode = @SlpCode) AS averageQuotationSize, ",
                database,
                quotationTable);

            sql.AppendFormat("(SELECT AVG(T0.DocTotal-T0.VatSum+T0.DpmAmnt-T0.TotalExpns-T0.RoundDif) FROM [{0}].dbo.{1} T0 WHERE T0.SlpCode = @SlpCode) AS averageOrderSize, ",
               database,
               orderTable);


            sql.AppendFormat("(SELECT AVG(T0.DocTotal-T0.VatSum+T0.DpmAmnt-T0.TotalExpns-T0.RoundDif) FROM [{0}].dbo.{1} T0 WHERE T0.SlpCode = @SlpCode) AS averageInvoiceSize, ",
                database,
                invoiceTable);

            sql.AppendFormat("(SELECT AVG(T0.DocTotal-T0.VatSum+T0.DpmAmnt-T0.TotalExpns-T0.RoundDif) FROM [{0}].dbo.{1} T0 WHERE T0.SlpCode = @SlpCode) AS averageCreditNoteSize, ",
                database,
                creditNoteTable);


            sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.SlpCode = @SlpCode) AS numberOfQuotations, ",
                database, quotationTable);

            // A quotation is counted when at least one of its rows in the line table, joined on
            // DocEntry, has a TargetType other than -1.
            sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.SlpCode = @SlpCode AND (SELECT COUNT(*) FROM [{0}].dbo.{2} TS0 WHERE TS0.DocEntry = T0.DocEntry AND TS0.TargetType <> -1) <> 0) AS numberOfCopyToQuotations, ",
               database, quotationTable, quotationLineTable);

            sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.SlpCode = @SlpCode) AS numberOfOrders, ", database, orderTable);

            // Invoice counts leave out rows where CANCELED is not 'N', while the quotation and
            // order counts include them.
            sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.SlpCode = @SlpCode AND T0.CANCELED = 'N' ) AS numberOfInvoices, ", database, invoiceTable);

            // Applies the same line-table test used for quotations, here to invoices whose
            // CANCELED is 'N'.
            sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.SlpCode = @SlpCode AND T0.CANCELED = 'N' AND (SELECT COUNT(*) FROM [{0}].dbo.{2} TS0 WHERE TS0.DocEntry = T0.DocEntry AND TS0.TargetType <> -1 AND T0.CANCELED = 'N') <> 0) AS numberOfInvoicesWithCreditNotes, ",
                database, invoiceTable, invoiceLineTable);


            // All out parameters must be assigned before the method returns. The purchase path
            // never adds or reads these columns, so they stay at zero there.
            averageSalesOpportunitiesClosePercentage = 0;
            averageSalesOpportunitiesPotential = 0;
            numberOfSalesOpportunitiesCreated = 0;
            numberOfSalesOpportunitiesClosed = 0;
            numberOfSalesOpportunitiesWon = 0;
            numberOfSalesOpportunitiesLost = 0;

            if (featureType == FeatureAsEnum.sboQuotation)
            {
                // The opportunity columns come from OOPR and are added only for the sales feature.
                // Like the subqueries before them, each one ends with ", ".
                sql.AppendFormat("(SELECT AVG(T0.CloPrcnt) FROM [{0}].dbo.OOPR T0 WHERE T0.SlpCode = @SlpCode) AS averageSalesOpportunitiesClosePercentage, ", database);

                sql.AppendFormat("(SELECT AVG(T0.MaxSumLoc) FROM [{0}].dbo.OOPR T0 WHERE T0.SlpCode = @SlpCode) AS averageSalesOpportunitiesPotential, ", database);

                sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OOPR T0 WHERE T0.SlpCode = @SlpCode) AS numberOfSalesOpportunitiesCreated, ", database);

                // An opportunity counts as closed when CloseDate is set. Won and lost are Status
                // 'W' and 'L', counted separately from closed.
                sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OOPR T0 WHERE T0.SlpCode = @SlpCode AND T0.CloseDate IS NOT NULL) AS numberOfSalesOpportunitiesClosed, ", database);

                sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OOPR T0 WHERE T0.SlpCode = @SlpCode AND T0.Status = 'W') AS numberOfSalesOpportunitiesWon, ", database);

                sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OOPR T0 WHERE T0.SlpCode = @SlpCode AND T0.Status = 'L') AS numberOfSalesOpportunitiesLost, ", database);
            }


            // The four period columns must come last. Each earlier subquery ends with ", ", and
            // the identifiers carry the separators themselves, with "LASTMTD " having no comma so
            // the select list ends there.
            BuildSqlSumPart(sql, database, invoiceTable, creditNoteTable, yearStart, yearToDate, "YTD,");
            BuildSqlSumPart(sql, database, invoiceTable, creditNoteTable, lastYearStart, lastYearToDate, "LASTYTD,");
            BuildSqlSumPart(sql, database, invoiceTable, creditNoteTable, monthStart, monthToDate, "MTD,");
            BuildSqlSumPart(sql, database, invoiceTable, creditNoteTable, lastMonthStart, lastMonthToDate, "LASTMTD ");

            // @SlpCode is the only bound parameter; the table names, database name and dates are
            // formatted into the text.
            IDataLayerCommand command = new DataLayerCommand(sql.ToString());
            command.AddParameter("@SlpCode", userIdentificationObject.SalesPersonId);

            string sqlCommand;

            // The final command text depends on the dialect. For Hana, every "||" in the converted
            // text is replaced by "+". Any other factory type throws.
            switch (factoryType)
            {
                case FactoryType.Sql :
                    sqlCommand = command.CommandTextWithPreparedParameters;
                    break;
                case FactoryType.Hana :
                    sqlCommand = command.CommandTextAsHanaSql;
                    sqlCommand = sqlCommand.Replace("||", "+");
                    break;

                    default:
                    throw new ArgumentOutOfRangeException("factoryType", factoryType, null);
            }

            // The query yields one row, and the record is disposed once the values are copied. The
            // column names read here must match the aliases built above.
            using (IDataLayerRecord record = instance.GetRecord(sqlCommand, QueryParsingOptions.Parsed))
            {
                yearToDateAmount = record.GetValueAsDouble("YTD");
                lastYearToDateAmount = record.GetValueAsDouble("LASTYTD");
                monthToDateAmount = record.GetValueAsDouble("MTD");
                lastMonthToDateAmount = record.GetValueAsDouble("LASTMTD");

                averageQuotationSize = record.GetValueAsDouble("averageQuotationSize");
                averageOrderSize = record.GetValueAsDouble("averageOrderSize");
                averageInvoiceSize = record.GetValueAsDouble("averageInvoiceSize");
                averageCreditNoteSize = record.GetValueAsDouble("averageCreditNoteSize");

                numberOfQuotations = record.GetValueAsInteger("numberOfQuotations");
                numberOfCopyToQuotations = record.GetValueAsInteger("numberOfCopyToQuotations");
                numberOfOrders = record.GetValueAsInteger("numberOfOrders");
                numberOfInvoices = record.GetValueAsInteger("numberOfInvoices");
                numberOfInvoicesWithCreditNotes = record.GetValueAsInteger("numberOfInvoicesWithCreditNotes");

                // The opportunity columns are read only when they were added to the query, which
                // is only for the sales feature.
                if (featureType == FeatureAsEnum.sboQuotation)
                {
                    averageSalesOpportunitiesClosePercentage = record.GetValueAsDouble("averageSalesOpportunitiesClosePercentage");
                    averageSalesOpportunitiesPotential = record.GetValueAsDouble("averageSalesOpportunitiesPotential");
                    numberOfSalesOpportunitiesCreated = record.GetValueAsInteger("numberOfSalesOpportunitiesCreated");
                    numberOfSalesOpportunitiesClosed = record.GetValueAsInteger("numberOfSalesOpportunitiesClosed");
                    numberOfSalesOpportunitiesWon = record.GetValueAsInteger("numberOfSalesOpportunitiesWon");
                    numberOfSalesOpportunitiesLost = record.GetValueAsInteger("numberOfSalesOpportunitiesLost");
                }
            }
        }

        /// <summary>
        /// Appends "(invoice sum - credit note sum) AS identifier" for one date window. Each sum
        /// covers the salesperson's documents with CANCELED = 'N' whose DocDate falls between from
        /// and to, inclusive at both ends, using the same net amount as the averages. ISNULL turns
        /// an empty window into 0. For example, invoices summing to 1000 give 1000 - 0 = 1000 with
        /// no credit notes, and 800 if credit notes add up to 200.
        /// </summary>
        static void BuildSqlSumPart(SqlBuilder sql, string database, string invoiceTable, string creditNoteTable,
            DateTime from, DateTime to, string identifier)
        {

            // The database is concatenated in directly, having been escaped already by GetStats.
            // That leaves {0} for the table name and {1} and {2} for the dates, all filled by
            // string.Format below.
            string query = "ISNULL((SELECT SUM(T0.DocTotal-T0.VatSum+T0.DpmAmnt-T0.TotalExpns-T0.RoundDif) FROM [" + database + "].dbo.{0} T0 WHERE T0.SlpCode = @SlpCode AND T0.CANCELED = 'N' " +
                                "AND T0.DocDate BETWEEN '{1}' AND '{2}'),0)";

            // Dates are written as yyyyMMdd literals, so any time part is dropped. The identifier
            // is appended verbatim, including its trailing comma or space.
            sql.AppendFormat("(" +
                             string.Format(query,
                                 invoiceTable,
                                 from.ToString("yyyyMMdd"),
                                 to.ToString("yyyyMMdd")) +
                             "-" +
                             string.Format(query,
                                                     creditNoteTable,
                                 from.ToString("yyyyMMdd"),
                                 to.ToString("yyyyMMdd")) +
                             ") AS " + identifier);
        }
    }
}
