/*
 * Enumerates single permissions from None (0) to ReadWrite (50): view, create and update rights,
 * plus ten report groups numbered 37 to 46.
 */
namespace Common.Model
{
    public enum Permission
    {
        /// <summary>
        /// The values run consecutively and are not bit flags. For example, ViewCustomer |
        /// ViewLeads gives 3, which is ViewSuppliers, so a set of permissions cannot be packed into
        /// one value.
        /// </summary>
        None = 0,

        ViewCustomer = 1,
        ViewLeads = 2,
        ViewSuppliers = 3,
        ViewBpBalance = 4,
        UpdateBusinesspartner = 5,
        UpdateContactperson = 6,
        LinkContact = 7,

        ViewSalesOpportunities = 8,
        ViewArQuotation = 9,
        ViewArOrder = 10,
        ViewArInvoice = 11,
        ViewApQuotation = 12,
        ViewApOrder = 13,
        ViewApInvoice = 14,
        ViewServicecalls = 15,
        ViewActivity = 16,
        ViewIncomingPayments = 17,
        ViewOutgoingPayments = 18,

        CreateActivity = 19,
        CreateServiceCall = 20,

        ViewSalesKpis = 21,
        ViewTop5Items = 22,

        ViewUdfs = 23,

        CreateTracking = 24,
        ViewTracking = 25,

        CreateSalesOpportunity = 26,

        CreateCustomers     = 27,
        CreateLeads         = 28,
        CreateSuppliers     = 29,
        CreateBusinessPartners = 30,
        CreateContactPerson = 31,
        
        UpdateUdf = 32,
        
        ViewAbsence = 33,
        CreateAbsence = 34,

        ViewConfidentialEmployeeInformation = 35,

        ViewDeliveries = 36,

        ReportGroup1 = 37,
        ReportGroup2 = 38,
        ReportGroup3 = 39,
        ReportGroup4 = 40,
        ReportGroup5 = 41,
        ReportGroup6 = 42,
        ReportGroup7 = 43,
        ReportGroup8 = 44,
        ReportGroup9 = 45,
        ReportGroup10 = 46,

        CreateDocuments = 47,
        UpdateDocuments = 48,
        /// <summary>
        /// These two are aliases of ViewSalesKpis (21) and ViewTop5Items (22); Read and ReadWrite
        /// carry the numbering on at 49 and 50.
        /// </summary>
        PerformanceDataStats = ViewSalesKpis,
        PerformanceDataTopSales = ViewTop5Items,
        Read = 49,
        ReadWrite = 50,
    }
}
