/*
 * Builds a performance summary for one business partner from the company database. It covers the
 * top-selling items for the current year plus document averages, counts, opportunity figures and
 * net amounts for four date windows. PerformanceRequest picks the sales or purchase table set from
 * the partner type and escapes the database name. It then gets the data layer and factory type for
 * the API key. Each block runs only when the request carries the matching permission, and skipped
 * figures stay zero. GetStats issues one SELECT built from scalar subqueries, and BuildSqlSumPart
 * appends the four net-amount columns last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using SBO;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Holds no state; every call works out its own date windows and builds its own SQL.
    /// </summary>
    public static class PerformanceDataController
    {
        /// <summary>
        /// Returns a response that echoes the request's database, card code and partner type. It
        /// throws ArgumentOutOfRangeException for any partner type other than customer,
        /// lead/prospect or supplier, before the database is touched.
        /// </summary>
        public static PerformanceDataResponse PerformanceRequest(string apiKey, PerformanceDataRequest performanceRequest)
        {
            // Define variables
            var now = DateTime.Today;
            // Windows include today: year-to-date runs from the first day of the year to today,
            // and month-to-date from the first day of the month to today.
            var thisYearStart = new DateTime(now.Year, 1, 1);
            var thisYearEnd = now;
            var thisMonthStart = new DateTime(now.Year, now.Month, 1);
            var thisMonthEnd = now;

            var lastYearStart = thisYearStart.AddYears(-1);
            // The comparison window ends on the same day one year back, so it spans as many days
            // as the current one. AddYears clamps an invalid day, so 29 February maps to 28
            // February.
            var lastYearEnd = now.AddYears(-1);
            var lastMonthStart = thisMonthStart.AddMonths(-1);
            // AddMonths also clamps, so day 31 maps to day 30 when the previous month has 30 days.
            var lastMonthEnd = now.AddMonths(-1);

            // The switch below fills these. Customers and leads share one table set and suppliers
            // use the other, so every later query follows the partner type.
            string tableInvoices;
            string tableCreditNotes;
            string tableInvoiceLines;
            string tableQuotations;
            string tableQuotationLines;
            string tableOrders;

            switch (performanceRequest.BusinessPartnerType)
            {
                case BusinessPartnerType.Customer:
                case BusinessPartnerType.LeadOrProspect:
                    tableInvoices = "OINV";
                    tableInvoiceLines = "INV1";
                    tableCreditNotes = "ORIN";
                    tableQuotations = "OQUT";
                    tableQuotationLines = "QUT1";
                    tableOrders = "ORDR";
                    break;
                case BusinessPartnerType.Supplier:
                    tableInvoices = "OPCH";
                    tableInvoiceLines = "PCH1";
                    tableCreditNotes = "ORPC";
                    tableQuotations = "OPQT";
                    tableQuotationLines = "PQT1";
                    tableOrders = "OPOR";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Doubling ']' keeps the name valid inside the [..] brackets used in every query; for
            // example, a]b becomes a]]b. A null database stays null.
            var database = performanceRequest.DatabaseToWorkWith?.Replace("]", "]]");
            // Both lookups are keyed by the API key. factoryType decides the isolation prefix and
            // how the stats command is turned into text.
            var instance = DatabaseFactoryController.GetDataLayer(apiKey);
            var factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

            // Without the top-sales permission this list stays empty rather than null.
            var topItems = new List<PerformanceDataTopItem>();

            if (performanceRequest.Permissions.Any(x => x.Permission == Permission.PerformanceDataTopSales))
            {
                // Create select query
                var topItemSql = new SqlBuilder();

                if (factoryType == FactoryType.MsSql2012)
                {
                    // Only MsSql2012 gets the READ UNCOMMITTED prefix, so these reads do not wait
                    // on locks held by other transactions.
                    topItemSql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
                }

                topItemSql.AppendFormat("SELECT ");
                // ISNULL is applied twice, so an item code with no OITM row, or with a null name,
                // yields an empty description instead of NULL.
                topItemSql.AppendFormat("TOP 5 T0.ItemCode, ISNULL((SELECT ISNULL(TS0.ItemName,'') FROM [{0}].dbo.OITM TS0 WHERE TS0.ItemCode = T0.ItemCode), '') AS Description, SUM(T0.LineTotal) AS Total", database);
                topItemSql.AppendFormat("FROM [{0}].dbo.{1} T0 JOIN [{0}].dbo.{2} T1 ON T0.DocEntry = T1.DocEntry ", database, tableInvoiceLines, tableInvoices);
                // Only lines with an item code count, on documents of this card code dated in the
                // current calendar year.
                topItemSql.AppendFormat("WHERE T0.ItemCode IS NOT NULL AND T1.CardCode = @CardCode AND YEAR(T1.DocDate) = @ThisYear");
                topItemSql.AppendFormat("AND T1.CANCELED = 'N'");
                // TOP 5 combined with descending order of the summed line total returns at most
                // five items, largest first.
                topItemSql.AppendFormat("GROUP BY T0.ItemCode ORDER BY SUM(T0.LineTotal) DESC");

                // Create query and add parameters
                IDataLayerCommand getTopItemsCommand = new DataLayerCommand(topItemSql.ToString());

                // The card code and year are passed as parameters; only the database and table
                // names are spliced into the text.
                getTopItemsCommand.AddParameter("@CardCode", performanceRequest.CardCode);
                getTopItemsCommand.AddParameter("@ThisYear", DateTime.Today.Year);

                // The record set is disposed once its rows are read. Rows keep the query order, so
                // topItems stays ranked largest first.
                using (var topItemRecords = instance.GetRecords(getTopItemsCommand, QueryParsingOptions.ParameterSupport))
                {
                    foreach (var record in topItemRecords.Rows)
                    {
                        var itemCode = record.GetValueAsString("ItemCode");
                        var description = record.GetValueAsString("Description");

                        // The label is the item code, a newline, then the description; an item
                        // with no name ends in the newline alone.
                        topItems.Add(new PerformanceDataTopItem(itemCode + Environment.NewLine + description, record.GetValueAsDouble("Total")));
                    }
                }
            }

            // These zeros are what the response carries when the stats permission is missing.
            double thisYearToDate = 0,
                lastYearToDate = 0,
                thisMonthToDate = 0,
                lastMonthToDate = 0,
                averageQuotationSize = 0,
                averageOrderSize = 0,
                averageInvoiceSize = 0,
                averageCreditNoteSize = 0,
                averageSalesOpportunitiesClosePercentage = 0,
                averageSalesOpportunitiesPotential = 0;

            int numberOfQuotations = 0,
                numberOfCopyToQuotations = 0,
                numberOfOrders = 0,
                numberOfInvoices = 0,
                numberOfInvoicesWithCreditNotes = 0,
                numberOfSalesOpportunitiesCreated = 0,
                numberOfSalesOpportunitiesClosed = 0,
                numberOfSalesOpportunitiesWon = 0,
                numberOfSalesOpportunitiesLost = 0;

            // GetStats assigns every one of these outputs from a single database round trip.
            if (performanceRequest.Permissions.Any(x => x.Permission == Permission.PerformanceDataStats))
            {
                // Request stats
                GetStats(performanceRequest,
                         factoryType,
                         database,
                         tableInvoices,
                         tableInvoiceLines,
                         tableCreditNotes,
                         tableQuotations,
                         tableQuotationLines,
                         tableOrders,
                         thisYearStart,
                         thisYearEnd,
                         lastYearStart,
                         lastYearEnd,
                         thisMonthStart,
                         thisMonthEnd,
                         lastMonthStart,
                         lastMonthEnd,
                         instance,
                         out thisYearToDate,
                         out lastYearToDate,
                         out thisMonthToDate,
                         out lastMonthToDate,
                         out averageQuotationSize,
                         out averageOrderSize,
                         out averageInvoiceSize,
                         out averageCreditNoteSize,
                         out averageSalesOpportunitiesClosePercentage,
                         out averageSalesOpportunitiesPotential,
                         out numberOfQuotations,
                         out numberOfCopyToQuotations,
                         out numberOfOrders,
                         out numberOfInvoices,
                         out numberOfInvoicesWithCreditNotes,
                         out numberOfSalesOpportunitiesCreated,
                         out numberOfSalesOpportunitiesClosed,
                         out numberOfSalesOpportunitiesWon,
                         out numberOfSalesOpportunitiesLost);
            }

            // The unescaped DatabaseToWorkWith is echoed, not the bracket-escaped copy used in the
            // SQL.
            var performanceDataResponse = new PerformanceDataResponse(performanceRequest.DatabaseToWorkWith,
                                                                      performanceRequest.CardCode,
                                                                      performanceRequest.BusinessPartnerType,
                                                                      thisYearToDate,
                                                                      lastYearToDate,
                                                                      thisMonthToDate,
                                                                      lastMonthToDate,
                                                                      topItems,
                                                                      averageQuotationSize,
                                                                      averageOrderSize,
                                                                      averageInvoiceSize,
                                                                      averageCreditNoteSize,
                                                                      averageSalesOpportunitiesClosePercentage,
                                                                      averageSalesOpportunitiesPotential,
                                                                      numberOfQuotations,
                                                                      numberOfCopyToQuotations,
                                                                      numberOfOrders,
                                                                      numberOfInvoices,
                                                                      numberOfInvoicesWithCreditNotes,
                                                                      numberOfSalesOpportunitiesCreated,
                                                                      numberOfSalesOpportunitiesClosed,
                                                                      numberOfSalesOpportunitiesWon,
                                                                      numberOfSalesOpportunitiesLost);
            return performanceDataResponse;
        }

        /// <summary>
        /// Builds one SELECT with no FROM whose columns are scalar subqueries, runs it as a single
        /// record, and copies each named column into the out parameters. Each AS alias written in
        /// the SQL must match the name read back below, so renaming one side alone breaks the read.
        /// </summary>
        private static void GetStats(PerformanceDataRequest performanceRequest, 
                                     FactoryType factoryType,
                                     string database, 
                                     string invoiceTable, 
                                     string invoiceLineTable, 
                                     string creditNoteTable,
                                     string quotationTable,
                                     string quotationLineTable,
                                     string orderTable,
                                     DateTime yearStart, 
                                     DateTime yearToDate,
                                     DateTime lastYearStart, 
                                     DateTime lastYearToDate,
                                     DateTime monthStart,
                                     DateTime monthToDate, 
                                     DateTime lastMonthStart, 
                                     DateTime lastMonthToDate, 
                                     DataLayerInstance instance, 
                                     out double yearToDateAmount,
                                     out double lastYearToDateAmount, 
                                     out double monthToDateAmount, 
                                     out double lastMonthToDateAmount, 
                                     out double averageQuotationSize,
                                     out double averageOrderSize,
                                     out double averageInvoiceSize,
                                     out double averageCreditNoteSize,
                                     out double averageSalesOpportunitiesClosePercentage,
                                     out double averageSalesOpportunitiesPotential,
                                     out int numberOfQuotations,
                                     out int numberOfCopyToQuotations,
                                     out int numberOfOrders,
                                     out int numberOfInvoices, 
                                     out int numberOfInvoicesWithCreditNotes,
                                     out int numberOfSalesOpportunitiesCreated, 
                                     out int numberOfSalesOpportunitiesClosed, 
                                     out int numberOfSalesOpportunitiesWon, 
                                     out int numberOfSalesOpportunitiesLost)
        {
            // Each column fragment ends in ", " so the next column can follow directly.
            var sql = new SqlBuilder();

            if (factoryType == FactoryType.MsSql2012)
            {
                // This is the same MsSql2012-only isolation prefix as in the top-items query.
                sql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            sql.AppendFormat("SELECT");

            // Document size is DocTotal - VatSum + DpmAmnt - TotalExpns - RoundDif. For example, a
            // total of 1190 with VAT of 190 and no down payment, expenses or rounding gives 1000.
            // These averages have no CANCELED filter.
            sql.AppendFormat("(SELECT AVG(T0.DocTotal-T0.VatSum+T0.DpmAmnt-T0.TotalExpns-T0.RoundDif) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS averageQuotationSize, ", database, quotationTable);
            sql.AppendFormat("(SELECT AVG(T0.DocTotal-T0.VatSum+T0.DpmAmnt-T0.TotalExpns-T0.RoundDif) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS averageOrderSize, ", database, orderTable);
            sql.AppendFormat("(SELECT AVG(T0.DocTotal-T0.VatSum+T0.DpmAmnt-T0.TotalExpns-T0.RoundDif) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS averageInvoiceSize, ", database, invoiceTable);
            sql.AppendFormat("(SELECT AVG(T0.DocTotal-T0.VatSum+T0.DpmAmnt-T0.TotalExpns-T0.RoundDif) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS averageCreditNoteSize, ", database, creditNoteTable);
            sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS numberOfQuotations, ", database, quotationTable);
            // A quotation counts once if at least one of its lines has a TargetType other than -1.
            // The inner line count is only tested against zero, so several such lines still add
            // one.
            sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode AND (SELECT COUNT(*) FROM [{0}].dbo.{2} TS0 WHERE TS0.DocEntry = T0.DocEntry AND TS0.TargetType <> -1) <> 0) AS numberOfCopyToQuotations, ", database, quotationTable, quotationLineTable);
            sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS numberOfOrders, ", database, orderTable);
            // Unlike the quotation and order counts, the invoice counts leave out cancelled
            // documents.
            sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode AND T0.CANCELED = 'N') AS numberOfInvoices, ", database, invoiceTable);
            // Applies the same line test as the quotation count, here to the lines of
            // non-cancelled invoices.
            sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode AND T0.CANCELED = 'N' AND (SELECT COUNT(*) FROM [{0}].dbo.{2} TS0 WHERE TS0.DocEntry = T0.DocEntry AND TS0.TargetType <> -1) <> 0 AND T0.CANCELED = 'N') AS numberOfInvoicesWithCreditNotes, ", database, invoiceTable, invoiceLineTable);

            // Out parameters must be assigned on every path. Presetting these means suppliers,
            // whose query has no opportunity columns, get zeros.
            averageSalesOpportunitiesClosePercentage = 0;
            averageSalesOpportunitiesPotential = 0;
            numberOfSalesOpportunitiesCreated = 0;
            numberOfSalesOpportunitiesClosed = 0;
            numberOfSalesOpportunitiesWon = 0;
            numberOfSalesOpportunitiesLost = 0;

            // Opportunity columns are added only for non-suppliers. The read below uses the same
            // test, so it never asks for a column that was not selected.
            if (performanceRequest.BusinessPartnerType != BusinessPartnerType.Supplier)
            {
                sql.AppendFormat("(SELECT AVG(T0.CloPrcnt) FROM [{0}].dbo.OOPR T0 WHERE T0.CardCode = @CardCode) AS averageSalesOpportunitiesClosePercentage, ", database);
                sql.AppendFormat("(SELECT AVG(T0.MaxSumLoc) FROM [{0}].dbo.OOPR T0 WHERE T0.CardCode = @CardCode) AS averageSalesOpportunitiesPotential, ", database);
                sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OOPR T0 WHERE T0.CardCode = @CardCode) AS numberOfSalesOpportunitiesCreated, ", database);
                // Closed means a CloseDate is set, while won and lost test Status 'W' and 'L'.
                // Each count is its own filter, so won plus lost need not equal closed.
                sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OOPR T0 WHERE T0.CardCode = @CardCode AND T0.CloseDate IS NOT NULL) AS numberOfSalesOpportunitiesClosed, ", database);
                sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OOPR T0 WHERE T0.CardCode = @CardCode AND T0.Status = 'W') AS numberOfSalesOpportunitiesWon, ", database);
                sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OOPR T0 WHERE T0.CardCode = @CardCode AND T0.Status = 'L') AS numberOfSalesOpportunitiesLost, ", database);
            }

            // The four net-amount columns must come last, because earlier columns end in commas.
            // Each identifier carries its own separator, and LASTMTD ends in a space so the column
            // list closes without a trailing comma.
            BuildSqlSumPart(sql, database, invoiceTable, creditNoteTable, yearStart, yearToDate, "YTD,");
            BuildSqlSumPart(sql, database, invoiceTable, creditNoteTable, lastYearStart, lastYearToDate, "LASTYTD,");
            BuildSqlSumPart(sql, database, invoiceTable, creditNoteTable, monthStart, monthToDate, "MTD,");
            BuildSqlSumPart(sql, database, invoiceTable, creditNoteTable, lastMonthStart, lastMonthToDate, "LASTMTD ");

            // Only @CardCode is a parameter; the database, table names and date bounds are already
            // part of the text.
            IDataLayerCommand totalSalesCmd = new DataLayerCommand(sql.ToString());
            totalSalesCmd.AddParameter("@CardCode", performanceRequest.CardCode);

            string commandEnginePreparedCommand;

            // The command is turned into a string according to the database type before it runs.
            // Any factory type other than MsSql2012 or Hana2012 throws
            // ArgumentOutOfRangeException.
            switch (factoryType)
            {
                case FactoryType.MsSql2012:
                    commandEnginePreparedCommand = totalSalesCmd.CommandTextWithPreparedParameters;
                    break;
                case FactoryType.Hana2012:
                    commandEnginePreparedCommand = totalSalesCmd.CommandTextAsHanaSql;
                    // After the HANA text is produced, every "||" in it is replaced with "+".
                    commandEnginePreparedCommand = commandEnginePreparedCommand.Replace("||", "+");
                    break;
                default:
                    throw new ArgumentOutOfRangeException("factoryType", factoryType, null);
            }

            // GetRecord reads a single row, which fits because every selected column is a scalar
            // subquery.
            using (var record = instance.GetRecord(commandEnginePreparedCommand, QueryParsingOptions.FullSupport))
            {
                // These names must match the identifiers passed to BuildSqlSumPart, minus their
                // trailing comma or space.
                yearToDateAmount = record.GetValueAsDouble("YTD");
                lastYearToDateAmount = record.GetValueAsDouble("LASTYTD");
                monthToDateAmount = record.GetValueAsDouble("MTD");
                lastMonthToDateAmount = record.GetValueAsDouble("LASTMTD");
                // Averages and counts are read by their AS aliases from the subqueries above.
                averageQuotationSize = record.GetValueAsDouble("averageQuotationSize");
                averageOrderSize = record.GetValueAsDouble("averageOrderSize");
                averageInvoiceSize = record.GetValueAsDouble("averageInvoiceSize");
                averageCreditNoteSize = record.GetValueAsDouble("averageCreditNoteSize");
                numberOfQuotations = record.GetValueAsInteger("numberOfQuotations");
                numberOfCopyToQuotations = record.GetValueAsInteger("numberOfCopyToQuotations");
                numberOfOrders = record.GetValueAsInteger("numberOfOrders");
                numberOfInvoices = record.GetValueAsInteger("numberOfInvoices");
                numberOfInvoicesWithCreditNotes = record.GetValueAsInteger("numberOfInvoicesWithCreditNotes");

                // This test matches the one that appended the opportunity columns, so the read and
                // the query stay in step.
                if (performanceRequest.BusinessPartnerType != BusinessPartnerType.Supplier)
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

        private static void BuildSqlSumPart(SqlBuilder sql, string database, string invoiceTable, string creditNoteTable, DateTime @from, DateTime to, string identifier)
        {
            // ISNULL(...,0) turns an empty period into 0. Invoices of 1000 with no credit notes
            // give 1000 - 0 = 1000, and a period with neither gives 0 rather than NULL. The
            // database name is concatenated first, leaving {0} for the table and {1} and {2} for
            // the bounds.
            var sumSql = @"ISNULL((SELECT SUM(T0.DocTotal-T0.VatSum+T0.DpmAmnt-T0.TotalExpns-T0.RoundDif) FROM [" + database + @"].dbo.{0} T0 WHERE T0.CardCode = @CardCode AND T0.CANCELED = 'N' AND T0.DocDate BETWEEN '{1}' AND '{2}'),0)";
            // Bounds are written as quoted yyyyMMdd literals and BETWEEN includes both ends.
            // Because the windows start from DateTime.Today, the bounds carry no time of day.
            sql.AppendFormat("(" + string.Format(sumSql, invoiceTable, @from.ToString("yyyyMMdd"), to.ToString("yyyyMMdd")) + "-" + string.Format(sumSql, creditNoteTable, @from.ToString("yyyyMMdd"), to.ToString("yyyyMMdd")) + ") AS " + identifier);
        }
    }
}
