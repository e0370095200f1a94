/*
 * Declares two enums. The first holds feature identifiers grouped by hundreds, e.g. 100 to 104 for
 * sales, 200 to 203 for purchasing and 900 to 904 for creation, with SqlReport at 1000. The second
 * holds feature categories numbered from 10 to 100 in steps of ten.
 */
namespace Common.Model
{
    public enum FeatureAsEnum
    {
        MyTodoItems = 1,
        MyOpenSalesOpportunities = 100,
        MyOpenSalesQuotations = 101,
        MyOpenSalesOrders = 102,
        MyOpenSalesInvoices = 103,
        SalesKpi = 104,
        MyOpenPurchaseQuotations = 200,
        MyOpenPurchaseOrders = 201,
        MyOpenPurchaseInvoices = 202,
        PurchaseKpi = 203,
        Approvals = 300,
        StateOfBusiness = 301,
        AbsenceOverview = 400,
        UpdateEmployeeMasterData = 401,
        MyCustomers = 500,
        MyOpenActivities = 501,
        BpKpiAverageNumberOfDaysSinceLastContactWithBp = 502,
        MyOpenServiceCalls = 600,
        PaymentsForTodayIn = 700,
        PaymentsForTodayOut = 701,
        SalesInvoicesOverdue = 702,
        PurchaseInvoicesOverdue = 703,
        CreateActivity = 900,
        CreateServiceCall = 901,
        CreateSalesOpportunity = 902,
        RegisterAbsense = 903,
        CreateBusinessPartner = 904,

        SqlReport = 1000,
        /// <summary>
        /// Every member from here down is an alias of an earlier member, e.g. KPI_SALES equals
        /// SalesKpi (104), so casts and switches cannot tell an alias from its original.
        /// </summary>
        ABSENCE_OVERVIEW = AbsenceOverview,
        KPI_PURCHASE = PurchaseKpi,
        KPI_SALES = SalesKpi,
        MY_OPEN_ACTIVITIES = MyOpenActivities,
        MY_OPEN_OPPORTUNITIES = MyOpenSalesOpportunities,
        MY_OPEN_PURCHASE_INVOICE = MyOpenPurchaseInvoices,
        MY_OPEN_PURCHASE_ORDERS = MyOpenPurchaseOrders,
        MY_OPEN_PURCHASE_QUOTATIONS = MyOpenPurchaseQuotations,
        MY_OPEN_QUOTATIONS = MyOpenSalesQuotations,
        MY_OPEN_SALES_INVOICE = MyOpenSalesInvoices,
        MY_OPEN_SALES_ORDERS = MyOpenSalesOrders,
        MY_OPEN_SERVICE_CALLS = MyOpenServiceCalls,
        TODO_ITEMS = MyTodoItems,
        /// <summary>
        /// sboQuotation and sboPurchaseQuotation alias the KPI members (104 and 203), not the
        /// quotation members at 101 and 200.
        /// </summary>
        sboQuotation = SalesKpi,
        sboPurchaseQuotation = PurchaseKpi,
    }

    public enum FeatureType
    {
        GeneralFeature = 10,
        SalesFeature = 20,
        PurchaseFeature = 30,
        ServiceAndActivity = 40,
        FinanceFeature = 50,
        CeoFeature = 60,
        HumanResourcesFeature = 70,
        IntegrationFeature = 80,
        CreationFeature = 90,
        ReportingFeature = 100
    }
}
