/*
 * Builds a performance summary of one business partner's documents by running SQL directly against
 * a named company database. PerformanceRequest chooses table names from the partner type, works
 * out the current and prior year-to-date and month-to-date ranges, and then runs up to two
 * queries, each gated by a permission on the request: a top-five item list and a statistics row.
 * GetStats assembles that row as a single SELECT made of scalar subqueries, and it uses
 * BuildSqlSumPart for the four net-amount columns. Any value whose permission is missing stays at
 * its default (an empty list or zero), so a response is always returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using Elderix.Utilities;
using Newtonsoft.Json;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
    public class PerformanceDataController
    {
        /// <summary>
        /// Returns a response whose figures are zero or empty unless the matching permission is
        /// present, and throws ArgumentOutOfRangeException for a partner type other than customer,
        /// lead or vendor.
        /// </summary>
        public static PerformanceDataResponse PerformanceRequest(string apiKey, PerformanceDataRequest performanceRequest)
        {
            // Each range runs from a period start through today, and each prior range is shifted
            // back by the same amount. On the 15th of March, the YTD range is 1 January to 15
            // March, LASTYTD is 1 January to 15 March of the year before, MTD is 1 to 15 March and
            // LASTMTD is 1 to 15 February.
            var todayFull = DateTime.Today;
            var thisYearStart = new DateTime(todayFull.Year, 1, 1);
            var thisYearEnd = todayFull;
            var thisMonthStart = new DateTime(todayFull.Year, todayFull.Month, 1);
            var thisMonthEnd = todayFull;

            var lastYearStart = thisYearStart.AddYears(-1);
            var lastYearEnd = todayFull.AddYears(-1);
            // AddMonths and AddYears clamp to the end of a shorter month, so on the 31st of March
            // lastMonthEnd falls on the last day of February.
            var lastMonthStart = thisMonthStart.AddMonths(-1);
            var lastMonthEnd = todayFull.AddMonths(-1);

            string sqlQuotTable, sqlQuotLineTable, sqlOrderTable, sqlInvoiceTable, sqlInvoiceLineTable, sqlCreditNoteTable;

            // Customers and leads share one set of table names, and vendors get a second set.
            // These names are spliced into every query below, so one SQL text serves both sides.
            switch (performanceRequest.BusinessPartnerType)
            {
                case BusinessPartnerType.Customer:
                case BusinessPartnerType.Lead:
                    sqlQuotTable = "OQUT";
                    sqlQuotLineTable = "QUT1";
                    sqlOrderTable = "ORDR";
                    sqlInvoiceTable = "OINV";
                    sqlInvoiceLineTable = "INV1";
                    sqlCreditNoteTable = "ORIN";
                    break;
                case BusinessPartnerType.Vendor:
                    sqlQuotTable = "OPQT";
                    sqlQuotLineTable = "PQT1";
                    sqlOrderTable = "OPOR";
                    sqlInvoiceTable = "OPCH";
                    sqlInvoiceLineTable = "PCH1";
                    sqlCreditNoteTable = "ORPC";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Doubling "]" keeps the name inside the [..] identifier quoting used in every query.
            // A null name stays null. The response still echoes the request's original, unescaped
            // value.
            var database = performanceRequest.Database == null ? null : performanceRequest.Database.Replace("]", "]]");
            // Both the data layer and its factory type are resolved from the API key. The factory
            // type only decides whether the isolation-level statement is prepended.
            var instance = DatabaseFactoryController.GetDataLayer(apiKey);
            var factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

            var topItems = new List<PerformanceDataTopItem>();

            //Top 5 Lists
            if (performanceRequest.Permissions.Any(x => x.Permission == Permission.SalesMasterTopItem))
            {
                var sqlSelectTopFiveItems = new SqlBuilder();

                // On MsSql the batch first lowers the isolation level, so the reads neither wait
                // on nor take shared locks and may see uncommitted rows.
                if (factoryType == FactoryType.MsSql)
                    sqlSelectTopFiveItems.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");

                sqlSelectTopFiveItems.AppendFormat("SELECT ");
                // The description is the item code, " - ", and the item name looked up from OITM.
                // The outer ISNULL turns a missing item row into an empty name, so the
                // concatenation does not yield NULL.
                sqlSelectTopFiveItems.AppendFormat("TOP 5 T0.ItemCode + ' - '+ISNULL((SELECT ISNULL(TS0.ItemName,'') FROM [{0}].dbo.OITM TS0 WHERE TS0.ItemCode = T0.ItemCode), '') AS Description, SUM(T0.LineTotal) AS Total", database);
                sqlSelectTopFiveItems.AppendFormat("FROM [{0}].dbo.{1} T0 JOIN [{0}].dbo.{2} T1 ON T0.DocEntry = T1.DocEntry ", database, sqlInvoiceLineTable, sqlInvoiceTable);
                // Lines without an item code are excluded. The filter uses the calendar year of
                // the document date, so this list covers the whole current year rather than the
                // YTD range used by the statistics.
                sqlSelectTopFiveItems.AppendFormat("WHERE T0.ItemCode IS NOT NULL AND T1.CardCode = @CardCode AND YEAR(T1.DocDate) = @ThisYear");
                // Grouping per item and sorting by summed line total, descending, makes TOP 5
                // return the five items with the largest totals.
                sqlSelectTopFiveItems.AppendFormat("GROUP BY T0.ItemCode ORDER BY SUM(T0.LineTotal) DESC");

                var cmdSelectTopFiveItems = new DataLayerCommand(sqlSelectTopFiveItems.ToString());
                cmdSelectTopFiveItems.AddParameter("@CardCode", performanceRequest.CardCode);
                cmdSelectTopFiveItems.AddParameter("@ThisYear", DateTime.Today.Year);

                using (var readerSelectTopFiveItems = instance.GetRecords(cmdSelectTopFiveItems))
                {
                    foreach (var row in readerSelectTopFiveItems.Rows)
                    {
                        topItems.Add(new PerformanceDataTopItem(row.GetValueAsString("Description"), row.GetValueAsDouble("Total")));
                    }
                }
            }

            // Zero defaults stand when the statistics permission is absent. When it is present,
            // GetStats overwrites every one of them through its out parameters.
            double
                yearToDateAmount = 0,
                lastYearToDateAmount = 0,
                monthToDateAmount = 0,
                lastMonthToDateAmount = 0,
                quotationAverage = 0,
                orderAverage = 0,
                invoiceAverage = 0,
                invoiceCreditNoteAverage = 0,
                salesOpportunityClosePercentageAverage = 0,
                salesOpportunityPotentialAverage = 0;

            int
                quotationInvoicedCount = 0,
                quotationCount = 0,
                orderCount = 0,
                invoiceCount = 0,
                invoiceCreditNoteCount = 0,
                salesOpportunityCount = 0,
                salesOpportunityClosedCount = 0,
                salesOpportunityWonCount = 0,
                salesOpportunityLostCount = 0;

            //Statistics
            if (performanceRequest.Permissions.Any(x => x.Permission == Permission.SalesMasterStats))
            {
                GetStats(
                    performanceRequest,
                    factoryType,
                    database,
                    sqlInvoiceTable,
                    sqlInvoiceLineTable,
                    sqlCreditNoteTable,
                    sqlQuotTable,
                    sqlQuotLineTable,
                    sqlOrderTable,
                    thisYearStart,
                    thisYearEnd,
                    lastYearStart,
                    lastYearEnd,
                    thisMonthStart,
                    thisMonthEnd,
                    lastMonthStart,
                    lastMonthEnd,
                    instance,
                    out yearToDateAmount,
                    out lastYearToDateAmount,
                    out monthToDateAmount,
                    out lastMonthToDateAmount,
                    out quotationAverage,
                    out orderAverage,
                    out invoiceAverage,
                    out invoiceCreditNoteAverage,
                    out salesOpportunityClosePercentageAverage,
                    out salesOpportunityPotentialAverage,
                    out quotationCount,
                    out quotationInvoicedCount,
                    out orderCount,
                    out invoiceCount,
                    out invoiceCreditNoteCount,
                    out salesOpportunityCount,
                    out salesOpportunityClosedCount,
                    out salesOpportunityWonCount,
                    out salesOpportunityLostCount
                    );
            }

            return new PerformanceDataResponse(
                performanceRequest.Database,
                performanceRequest.CardCode,
                performanceRequest.BusinessPartnerType,
                yearToDateAmount,
                lastYearToDateAmount,
                monthToDateAmount,
                lastMonthToDateAmount,
                topItems,
                quotationAverage,
                orderAverage,
                invoiceAverage,
                invoiceCreditNoteAverage,
                salesOpportunityClosePercentageAverage,
                salesOpportunityPotentialAverage,
                quotationCount,
                quotationInvoicedCount,
                orderCount,
                invoiceCount,
                invoiceCreditNoteCount,
                salesOpportunityCount,
                salesOpportunityClosedCount,
                salesOpportunityWonCount,
                salesOpportunityLostCount
                );
        }

        /// <summary>
        /// Runs one query that returns one row for the request's CardCode and copies its columns
        /// into the out parameters. Averages and counts span all of the partner's documents with no
        /// date filter. Only the four net amounts are limited to the date ranges passed in.
        /// </summary>
        private static void GetStats(PerformanceDataRequest performanceRequest, FactoryType factoryType, string database, string invoiceTable, string invoiceLineTable, string creditNoteTable, string quotationTable, string quotationLineTable, string orderTable, DateTime yearStart, DateTime yearToDate, DateTime lastYearStart, DateTime lastYearToDate, DateTime monthStart, DateTime monthToDate, DateTime lastMonthStart, DateTime lastMonthToDate, DataLayerInstance instance, out double yearToDateAmount, out double lastYearToDateAmount, out double monthToDateAmount, out double lastMonthToDateAmount, out double averageQuotationSize, out double averageOrderSize, out double averageInvoiceSize, out double averageCreditNoteSize, out double averageSalesOpportunitiesClosePercentage, out double averageSalesOpportunitiesPotential, out int numberOfQuotations, out int numberOfCopyToQuotations, out int numberOfOrders, out int numberOfInvoices, out int numberOfInvoicesWithCreditNotes, out int numberOfSalesOpportunitiesCreated, out int numberOfSalesOpportunitiesClosed, out int numberOfSalesOpportunitiesWon, out int numberOfSalesOpportunitiesLost)
        {
            var sqlSelectData = new SqlBuilder();

            if (factoryType == FactoryType.MsSql)
                sqlSelectData.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");

            sqlSelectData.AppendFormat("SELECT");
            // AVERAGES
            sqlSelectData.AppendFormat("(SELECT AVG(T0.DocTotal) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS averageQuotationSize, ", database, quotationTable);
            sqlSelectData.AppendFormat("(SELECT AVG(T0.DocTotal) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS averageOrderSize, ", database, orderTable);
            sqlSelectData.AppendFormat("(SELECT AVG(T0.DocTotal) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS averageInvoiceSize, ", database, invoiceTable);
            sqlSelectData.AppendFormat("(SELECT AVG(T0.DocTotal) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS averageCreditNoteSize, ", database, creditNoteTable);

            // SUMMMATIONS
            sqlSelectData.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS numberOfQuotations, ", database, quotationTable);
            sqlSelectData.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode AND (SELECT COUNT(*) FROM [{0}].dbo.{2} TS0 WHERE TS0.DocEntry = T0.DocEntry AND TS0.TargetType <> -1) <> 0) AS numberOfCopyToQuotations, ", database, quotationTable, quotationLineTable);
            sqlSelectData.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS numberOfOrders, ", database, orderTable);
            sqlSelectData.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode) AS numberOfInvoices, ", database, invoiceTable);
            sqlSelectData.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.{1} T0 WHERE T0.CardCode = @CardCode AND (SELECT COUNT(*) FROM [{0}].dbo.{2} TS0 WHERE TS0.DocEntry = T0.DocEntry AND TS0.TargetType <> -1) <> 0) AS numberOfInvoicesWithCreditNotes, ", database, invoiceTable, invoiceLineTable);

            // These out parameters are assigned up front because C# requires every out parameter
            // to be set before return, and the vendor path below never reads them from the query.
            averageSalesOpportunitiesClosePercentage = 0;
            averageSalesOpportunitiesPotential = 0;
            numberOfSalesOpportunitiesCreated = 0;
            numberOfSalesOpportunitiesClosed = 0;
            numberOfSalesOpportunitiesWon = 0;
            numberOfSalesOpportunitiesLost = 0;

            if (performanceRequest.BusinessPartnerType != BusinessPartnerType.Vendor)
            {
                // SALES OPPORTUNITY AVERAGES
                sqlSelectData.AppendFormat("(SELECT AVG(T0.CloPrcnt) FROM [{0}].dbo.OOPR T0 WHERE T0.CardCode = @CardCode) AS averageSalesOpportunitiesClosePercentage, ", database);
                sqlSelectData.AppendFormat("(SELECT AVG(T0.MaxSumLoc) FROM [{0}].dbo.OOPR T0 WHERE T0.CardCode = @CardCode) AS averageSalesOpportunitiesPotential, ", database);

                // SALES OPPORTUNITY SUMMATIONS
                sqlSelectData.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OOPR T0 WHERE T0.CardCode = @CardCode) AS numberOfSalesOpportunitiesCreated, ", database);
                // A closed opportunity is any row with a CloseDate. Won and lost are counted
                // separately by Status 'W' and 'L', so closed need not equal won plus lost.
                sqlSelectData.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OOPR T0 WHERE T0.CardCode = @CardCode AND T0.CloseDate IS NOT NULL) AS numberOfSalesOpportunitiesClosed, ", database);
                sqlSelectData.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OOPR T0 WHERE T0.CardCode = @CardCode AND T0.Status = 'W') AS numberOfSalesOpportunitiesWon, ", database);
                sqlSelectData.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OOPR T0 WHERE T0.CardCode = @CardCode AND T0.Status = 'L') AS numberOfSalesOpportunitiesLost, ", database);
            }

            //YEAR
            BuildSqlSumPart(sqlSelectData, database, invoiceTable, creditNoteTable, yearStart, yearToDate, "YTD,");
            BuildSqlSumPart(sqlSelectData, database, invoiceTable, creditNoteTable, lastYearStart, lastYearToDate, "LASTYTD,");

            //MONTH
            BuildSqlSumPart(sqlSelectData, database, invoiceTable, creditNoteTable, monthStart, monthToDate, "MTD,");
            BuildSqlSumPart(sqlSelectData, database, invoiceTable, creditNoteTable, lastMonthStart, lastMonthToDate, "LASTMTD ");

            var cmdSelectData = new DataLayerCommand(sqlSelectData.ToString());
            // @CardCode is the only parameter here. The dates are written into the SQL text as
            // literals by BuildSqlSumPart.
            cmdSelectData.AddParameter("@CardCode", performanceRequest.CardCode);

            // GetRecord reads a single row. Every column is a scalar subquery, so the SELECT
            // without FROM produces exactly one row.
            using (var readerSelectData = instance.GetRecord(cmdSelectData))
            {
                // Column names read here must match the aliases written above exactly, including
                // the identifiers passed to BuildSqlSumPart without their separators.
                yearToDateAmount = readerSelectData.GetValueAsDouble("YTD");
                lastYearToDateAmount = readerSelectData.GetValueAsDouble("LASTYTD");
                monthToDateAmount = readerSelectData.GetValueAsDouble("MTD");
                lastMonthToDateAmount = readerSelectData.GetValueAsDouble("LASTMTD");

                averageQuotationSize = readerSelectData.GetValueAsDouble("averageQuotationSize");
                averageOrderSize = readerSelectData.GetValueAsDouble("averageOrderSize");
                averageInvoiceSize = readerSelectData.GetValueAsDouble("averageInvoiceSize");
                averageCreditNoteSize = readerSelectData.GetValueAsDouble("averageCreditNoteSize");

                numberOfQuotations = readerSelectData.GetValueAsInteger("numberOfQuotations");
                numberOfCopyToQuotations = readerSelectData.GetValueAsInteger("numberOfCopyToQuotations");
                numberOfOrders = readerSelectData.GetValueAsInteger("numberOfOrders");
                numberOfInvoices = readerSelectData.GetValueAsInteger("numberOfInvoices");
                numberOfInvoicesWithCreditNotes = readerSelectData.GetValueAsInteger("numberOfInvoicesWithCreditNotes");

                if (performanceRequest.BusinessPartnerType != BusinessPartnerType.Vendor)
                {
                    averageSalesOpportunitiesClosePercentage = readerSelectData.GetValueAsDouble("averageSalesOpportunitiesClosePercentage");
                    averageSalesOpportunitiesPotential = readerSelectData.GetValueAsDouble("averageSalesOpportunitiesPotential");
                    numberOfSalesOpportunitiesCreated = readerSelectData.GetValueAsInteger("numberOfSalesOpportunitiesCreated");
                    numberOfSalesOpportunitiesClosed = readerSelectData.GetValueAsInteger("numberOfSalesOpportunitiesClosed");
                    numberOfSalesOpportunitiesWon = readerSelectData.GetValueAsInteger("numberOfSalesOpportunitiesWon");
                    numberOfSalesOpportunitiesLost = readerSelectData.GetValueAsInteger("numberOfSalesOpportunitiesLost");
                }
            }
        }

        /// <summary>
        /// Appends a column equal to the partner's invoice DocTotal sum minus its credit-note
        /// DocTotal sum within the range, aliased by identifier. For example, invoices of 1000 and
        /// credit notes of 150 in the range give 850.
        /// </summary>
        private static void BuildSqlSumPart(SqlBuilder sql, string database, string invoiceTable, string creditNoteTable, DateTime from, DateTime to, string identifier)
        {
            // ISNULL(..., 0) turns an empty period's NULL sum into 0, so the subtraction still
            // yields a number when either table has no rows. BETWEEN includes both end dates.
            var template = "ISNULL((SELECT SUM(T0.DocTotal) FROM [" + database + "].dbo.{0} T0 WHERE T0.CardCode = @CardCode AND T0.DocDate BETWEEN '{1}' AND '{2}'),0)";

            // Dates are formatted as yyyyMMdd string literals, a form SQL Server parses the same
            // way regardless of language settings. The database name is already in the template,
            // so only the table and the two dates are substituted.
            sql.AppendFormat("(" +
                             string.Format(template, invoiceTable, from.ToString("yyyyMMdd"), to.ToString("yyyyMMdd")) +
                             "-" +
                             string.Format(template, creditNoteTable, from.ToString("yyyyMMdd"), to.ToString("yyyyMMdd")) +
                             ") AS " +
                             identifier);
        }
    }
}
