/*
 * Holds the sales performance figures returned for one business partner in one database. It meets
 * IResponseDatabaseCardCodeObject through Database and CardCode, which identify the partner the
 * figures belong to. All figures are plain values, filled either through the long constructor or
 * through the setters. No member computes anything from them.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class PerformanceDataResponse : IResponseDatabaseCardCodeObject
    {
        public string Database { get; set; }
        public string CardCode { get; set; }
        public BusinessPartnerType BusinessPartnerType { get; set; }
        /// <summary>
        /// Period amounts held as doubles: this year and last year to date, then this month and
        /// last month to date.
        /// </summary>
        public double YearToDate { get; set; }
        public double LastYearToDate { get; set; }
        public double MonthToDate { get; set; }
        public double LastMonthToDate { get; set; }
        /// <summary>
        /// Null under the empty constructor; the full constructor stores the caller's list as
        /// given.
        /// </summary>
        public List<PerformanceDataTopItem> TopItems { get; set; }
        /// <summary>
        /// Averages per document type and for sales opportunities, stored as delivered with no
        /// rounding here.
        /// </summary>
        public double AverageQuotationSize { get; set; }
        public double AverageOrderSize { get; set; }
        public double AverageInvoiceSize { get; set; }
        public double AverageCreditNoteSize { get; set; }
        public double AverageSalesOpportunitiesClosePercentage { get; set; }
        public double AverageSalesOpportunitiesPotential { get; set; }
        /// <summary>
        /// Counts of documents and of sales opportunities, grouped by their state.
        /// </summary>
        public int NumberOfQuotations { get; set; }
        public int NumberOfCopyToQuotations { get; set; }
        public int NumberOfOrders { get; set; }
        public int NumberOfInvoices { get; set; }
        public int NumberOfInvoicesWithCreditNotes { get; set; }
        public int NumberOfSalesOpportunitiesCreated { get; set; }
        public int NumberOfSalesOpportunitiesClosed { get; set; }
        public int NumberOfSalesOpportunitiesWon { get; set; }
        public int NumberOfSalesOpportunitiesLost { get; set; }

        public PerformanceDataResponse()
        {

        }

        /// <summary>
        /// Arguments map one to one onto the properties in declaration order. Many neighbouring
        /// arguments share a type, so swapped arguments still compile without error.
        /// </summary>
        public PerformanceDataResponse(string database, string cardCode, BusinessPartnerType businessPartnerType, double yearToDate, double lastYearToDate, double monthToDate, double lastMonthToDate, List<PerformanceDataTopItem> topItems, double averageQuotationSize, double averageOrderSize, double averageInvoiceSize, double averageCreditNoteSize, double averageSalesOpportunitiesClosePercentage, double averageSalesOpportunitiesPotential, int numberOfQuotations, int numberOfCopyToQuotations, int numberOfOrders, int numberOfInvoices, int numberOfInvoicesWithCreditNotes, int numberOfSalesOpportunitiesCreated, int numberOfSalesOpportunitiesClosed, int numberOfSalesOpportunitiesWon, int numberOfSalesOpportunitiesLost)
        {
            Database = database;
            CardCode = cardCode;
            BusinessPartnerType = businessPartnerType;
            YearToDate = yearToDate;
            LastYearToDate = lastYearToDate;
            MonthToDate = monthToDate;
            LastMonthToDate = lastMonthToDate;
            TopItems = topItems;
            AverageQuotationSize = averageQuotationSize;
            AverageOrderSize = averageOrderSize;
            AverageInvoiceSize = averageInvoiceSize;
            AverageCreditNoteSize = averageCreditNoteSize;
            AverageSalesOpportunitiesClosePercentage = averageSalesOpportunitiesClosePercentage;
            AverageSalesOpportunitiesPotential = averageSalesOpportunitiesPotential;
            NumberOfQuotations = numberOfQuotations;
            NumberOfCopyToQuotations = numberOfCopyToQuotations;
            NumberOfOrders = numberOfOrders;
            NumberOfInvoices = numberOfInvoices;
            NumberOfInvoicesWithCreditNotes = numberOfInvoicesWithCreditNotes;
            NumberOfSalesOpportunitiesCreated = numberOfSalesOpportunitiesCreated;
            NumberOfSalesOpportunitiesClosed = numberOfSalesOpportunitiesClosed;
            NumberOfSalesOpportunitiesWon = numberOfSalesOpportunitiesWon;
            NumberOfSalesOpportunitiesLost = numberOfSalesOpportunitiesLost;
        }
    }
}
