namespace Common.Model
{
  /// <summary>
  /// Flags choosing which object kinds are included in a BusinessPartnerMatchRequest. Beyond the
  /// OpenObjectRequestFilter set, it adds Customers, Suppliers and Leads, and has no ToString. The
  /// parameterless constructor leaves every flag false.
  /// </summary>
  public class InformationRequestFilter
  {
    #region Public Properties

    public bool Customers { get; set; }

    public bool Suppliers { get; set; }

    public bool Leads { get; set; }

    public bool SalesOpportunities { get; set; }

    public bool ArQuotations { get; set; }

    public bool ApQuotations { get; set; }

    public bool ArOrders { get; set; }

    public bool ApOrders { get; set; }

    public bool ArInvoices { get; set; }

    public bool ApInvoices { get; set; }

    public bool ServiceCalls { get; set; }

    public bool Activities { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="customers">Business partner customer</param>
    /// <param name="suppliers">Business partner supplier</param>
    /// <param name="leads">Business partner lead</param>
    /// <param name="salesOpportunities">Sales Opportunities</param>
    /// <param name="arQuotations">Sales Quotations</param>
    /// <param name="apQuotations">Purchase Quotations</param>
    /// <param name="arOrders">Sales Orders</param>
    /// <param name="apOrders">Purchase Orders</param>
    /// <param name="arInvoices">Sales Invoice</param>
    /// <param name="apInvoices">Purchase Invoice</param>
    /// <param name="serviceCalls">Service Calls</param>
    /// <param name="activities">Activities</param>
    public InformationRequestFilter(bool customers, bool suppliers, bool leads, bool salesOpportunities, bool arQuotations, bool apQuotations, bool arOrders, bool apOrders, bool arInvoices, bool apInvoices, bool serviceCalls, bool activities)
    {
      // Arguments are positional bools, so swapping two at a call site still compiles. Keep the
      // parameter order in step with the callers.
      Customers = customers;
      Suppliers = suppliers;
      Leads = leads;
      SalesOpportunities = salesOpportunities;
      ArQuotations = arQuotations;
      ApQuotations = apQuotations;
      ArOrders = arOrders;
      ApOrders = apOrders;
      ArInvoices = arInvoices;
      ApInvoices = apInvoices;
      ServiceCalls = serviceCalls;
      Activities = activities;
    }

    /// <summary>
    /// Constructor intended to be used or the serialization 
    /// </summary>
    public InformationRequestFilter()
    {
    }

    #endregion
  }
}
