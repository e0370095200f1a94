/*
 * Holds one database's performance figures: period totals, average document sizes, sales
 * opportunity averages, and counts of documents and opportunities. The class sets no tag and does
 * no arithmetic. Every figure arrives already computed, either through the twenty-argument
 * constructor or through the property setters.
 */
namespace Common.Model
{
    public class MyPerformanceDataResponse
    {
        public string Database { get; set; }
        /// <summary>
        /// The four period figures are doubles, and nothing here checks any relation between them,
        /// such as YearToDate being at least MonthToDate.
        /// </summary>
        public double YearToDate { get; set; }
        public double LastYearToDate { get; set; }
        public double MonthToDate { get; set; }
        public double LastMonthToDate { get; set; }
        /// <summary>
        /// The averages and the close percentage are plain doubles with no range enforced. Whether
        /// the percentage runs from 0 to 1 or from 0 to 100 depends on whoever fills it.
        /// </summary>
        public double AverageQuotationSize { get; set; }
        public double AverageOrderSize { get; set; }
        public double AverageInvoiceSize { get; set; }
        public double AverageCreditNoteSize { get; set; }
        public double AverageSalesOpportunitiesClosePercentage { get; set; }
        public double AverageSalesOpportunitiesPotential { get; set; }
        /// <summary>
        /// The counts are ints, and nothing ties them together, for example
        /// NumberOfSalesOpportunitiesWon plus Lost to Closed.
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

        public MyPerformanceDataResponse()
        {

        }

        /// <summary>
        /// Ten doubles and then nine ints are assigned purely by position. Swapping two neighbours
        /// of the same type, such as monthToDate and lastMonthToDate, compiles and silently stores
        /// wrong figures. Named arguments at the call site prevent that.
        /// </summary>
        public MyPerformanceDataResponse(string database, double yearToDate, double lastYearToDate, double monthToDate, double lastMonthToDate, double averageQuotationSize, double averageOrderSize, double averageInvoiceSize, double averageCreditNoteSize, double averageSalesOpportunitiesClosePercentage, double averageSalesOpportunitiesPotential, int numberOfQuotations, int numberOfCopyToQuotations, int numberOfOrders, int numberOfInvoices, int numberOfInvoicesWithCreditNotes, int numberOfSalesOpportunitiesCreated, int numberOfSalesOpportunitiesClosed, int numberOfSalesOpportunitiesWon, int numberOfSalesOpportunitiesLost)
        {
            Database = database;
            YearToDate = yearToDate;
            LastYearToDate = lastYearToDate;
            MonthToDate = monthToDate;
            LastMonthToDate = lastMonthToDate;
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
