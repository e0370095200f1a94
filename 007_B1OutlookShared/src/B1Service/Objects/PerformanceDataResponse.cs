using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents the response containing the performance statistics of a business partner.
    /// </summary>
    public class PerformanceDataResponse : IResponseDatabaseCardCodeObject
    {
        #region Properties

        /// <summary>
        /// Gets or sets the source database.
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Gets or sets the card code.
        /// </summary>
        public string CardCode { get; set; }

        /// <summary>
        /// Gets or sets the business parnter type.
        /// </summary>
        public BusinessPartnerType BusinessPartnerType { get; set; }

        /// <summary>
        /// Gets or sets the the year to date sales statistic.
        /// </summary>
        public double YearToDate { get; set; }

        /// <summary>
        /// Gets or sets the the last year to date sales statistic.
        /// </summary>
        public double LastYearToDate { get; set; }

        /// <summary>
        /// Gets or sets the the month to date sales statistic.
        /// </summary>
        public double MonthToDate { get; set; }

        /// <summary>
        /// Gets or sets the the last month to date sales statistic.
        /// </summary>
        public double LastMonthToDate { get; set; }

        /// <summary>
        /// Gets or sets the list of top items.
        /// </summary>
        public List<PerformanceDataTopItem> TopItems { get; set; }

        /// <summary>
        /// Gets or sets the average quotation size.
        /// </summary>
        public double AverageQuotationSize { get; set; }

        /// <summary>
        /// Gets or sets the average order size.
        /// </summary>
        public double AverageOrderSize { get; set; }

        /// <summary>
        /// Gets or sets the average invoice size.
        /// </summary>
        public double AverageInvoiceSize { get; set; }

        /// <summary>
        /// Gets or sets the average credit note size.
        /// </summary>
        public double AverageCreditNoteSize { get; set; }

        /// <summary>
        /// Gets or sets the average sales opportunities close (%).
        /// </summary>
        public double AverageSalesOpportunitiesClosePercentage { get; set; }

        /// <summary>
        /// Gets or sets the average sales opportunities potential.
        /// </summary>
        public double AverageSalesOpportunitiesPotential { get; set; }

        /// <summary>
        /// Gets or sets the number of quotations.
        /// </summary>
        public int NumberOfQuotations { get; set; }

        /// <summary>
        /// Gets or sets the number of copy to quotations.
        /// </summary>
        public int NumberOfCopyToQuotations { get; set; }

        /// <summary>
        /// Gets or sets the number of orders.
        /// </summary>
        public int NumberOfOrders { get; set; }

        /// <summary>
        /// Gets or sets the number of invoices.
        /// </summary>
        public int NumberOfInvoices { get; set; }

        /// <summary>
        /// Gets or sets the number of invoices with credit notes.
        /// </summary>
        public int NumberOfInvoicesWithCreditNotes { get; set; }

        /// <summary>
        /// Gets or sets the number of sales opportunities created.
        /// </summary>
        public int NumberOfSalesOpportunitiesCreated { get; set; }

        /// <summary>
        /// Gets or sets the number of sales opportunities closed.
        /// </summary>
        public int NumberOfSalesOpportunitiesClosed { get; set; }

        /// <summary>
        /// Gets or sets the number of sales opportunities won.
        /// </summary>
        public int NumberOfSalesOpportunitiesWon { get; set; }

        /// <summary>
        /// Gets or sets the number of sales opportunities lost.
        /// </summary>
        public int NumberOfSalesOpportunitiesLost { get; set; }

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PerformanceDataResponse" /> class.
        /// </summary>
        public PerformanceDataResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PerformanceDataResponse" /> class.
        /// </summary>
        /// <param name="database">The source database.</param>
        /// <param name="cardCode">The card code.</param>
        /// <param name="businessPartnerType">Type of the business partner.</param>
        /// <param name="yearToDate">The year to date sales statistic.</param>
        /// <param name="lastYearToDate">The last year to date sales statistic.</param>
        /// <param name="monthToDate">The month to date sales statistic.</param>
        /// <param name="lastMonthToDate">The last month to date sales statistic.</param>
        /// <param name="topItems">The list of top items.</param>
        /// <param name="averageQuotationSize">The average quotation size.</param>
        /// <param name="averageOrderSize">The average order size.</param>
        /// <param name="averageInvoiceSize">The average invoice size.</param>
        /// <param name="averageCreditNoteSize">The average credit note size.</param>
        /// <param name="averageSalesOpportunitiesClosePercentage">The average sales opportunities close (%).</param>
        /// <param name="averageSalesOpportunitiesPotential">The average sales opportunities potential.</param>
        /// <param name="numberOfQuotations">The number of quotations.</param>
        /// <param name="numberOfCopyToQuotations">The number of copy to quotations.</param>
        /// <param name="numberOfOrders">The number of orders.</param>
        /// <param name="numberOfInvoices">The number of invoices.</param>
        /// <param name="numberOfInvoicesWithCreditNotes">The number of invoices with credit notes.</param>
        /// <param name="numberOfSalesOpportunitiesCreated">The number of sales opportunities created.</param>
        /// <param name="numberOfSalesOpportunitiesClosed">The number of sales opportunities closed.</param>
        /// <param name="numberOfSalesOpportunitiesWon">The number of sales opportunities won.</param>
        /// <param name="numberOfSalesOpportunitiesLost">The number of sales opportunities lost.</param>
        public PerformanceDataResponse(string database, string cardCode, BusinessPartnerType businessPartnerType, double yearToDate, double lastYearToDate, double monthToDate, double lastMonthToDate, List<PerformanceDataTopItem> topItems, double averageQuotationSize, double averageOrderSize, double averageInvoiceSize, double averageCreditNoteSize, double averageSalesOpportunitiesClosePercentage, double averageSalesOpportunitiesPotential, int numberOfQuotations, int numberOfCopyToQuotations, int numberOfOrders, int numberOfInvoices, int numberOfInvoicesWithCreditNotes, int numberOfSalesOpportunitiesCreated, int numberOfSalesOpportunitiesClosed, int numberOfSalesOpportunitiesWon, int numberOfSalesOpportunitiesLost)
        {
            // The constructor takes twenty-three values in a fixed positional order. Many adjacent
            // parameters share a type (doubles for the sales figures, ints for the counts), so
            // swapping two of them still compiles. Passing arguments by name avoids silent
            // mix-ups. Database and CardCode identify which partner the figures belong to.
            Database = database;
            CardCode = cardCode;
            BusinessPartnerType = businessPartnerType;
            // The four to-date figures are stored as given. No difference or ratio between this
            // period and the last is computed here.
            YearToDate = yearToDate;
            LastYearToDate = lastYearToDate;
            MonthToDate = monthToDate;
            LastMonthToDate = lastMonthToDate;
            // TopItems is kept by reference. Null and an empty list are both accepted.
            TopItems = topItems;
            AverageQuotationSize = averageQuotationSize;
            AverageOrderSize = averageOrderSize;
            AverageInvoiceSize = averageInvoiceSize;
            AverageCreditNoteSize = averageCreditNoteSize;
            // The close percentage is stored as provided, with no range check or scaling.
            AverageSalesOpportunitiesClosePercentage = averageSalesOpportunitiesClosePercentage;
            AverageSalesOpportunitiesPotential = averageSalesOpportunitiesPotential;
            // The counts are independent ints. Nothing here requires won plus lost to equal
            // closed, or closed to stay within created.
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

        #endregion
    }
}
