/*
 * Holds eleven on/off switches choosing which kinds of records appear on a business partner
 * timeline. ToString packs them into a fixed-order Y/N string. Both constructors only set the
 * flags, and the empty one leaves every flag false.
 */
using System.Text;

namespace Common.Model
{
  public class TimelineRequestFilter
  {
    #region Public Properties

    public bool SalesOpportunities { get; set; }

    public bool ArQuotations { get; set; }

    public bool ApQuotations { get; set; }

    public bool ArOrders { get; set; }

    public bool ApOrders { get; set; }

    public bool ArInvoices { get; set; }

    public bool ApInvoices { get; set; }

    public bool ServiceCalls { get; set; }

    public bool Activities { get; set; }

    /// <summary>
    /// The two payment flags come after the nine flags shared with OpenObjectRequestFilter, and
    /// ToString writes them last as well.
    /// </summary>
    public bool IncomingPayment { get; set; }

    public bool OutgoingPayment { get; set; }
    #endregion

    #region Constructors
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="salesOpportunities"></param>
    /// <param name="arQuotations"></param>
    /// <param name="apQuotations"></param>
    /// <param name="arOrders"></param>
    /// <param name="apOrders"></param>
    /// <param name="arInvoices"></param>
    /// <param name="apInvoices"></param>
    /// <param name="serviceCalls"></param>
    /// <param name="activities"></param>
    /// <param name="incomingPayment"></param>
    /// <param name="outgoingPayment"></param>
    public TimelineRequestFilter(bool salesOpportunities, bool arQuotations, bool apQuotations, bool arOrders, bool apOrders, bool arInvoices, bool apInvoices, bool serviceCalls, bool activities, bool incomingPayment, bool outgoingPayment)
    {
      SalesOpportunities = salesOpportunities;
      ArQuotations = arQuotations;
      ApQuotations = apQuotations;
      ArOrders = arOrders;
      ApOrders = apOrders;
      ArInvoices = arInvoices;
      ApInvoices = apInvoices;
      ServiceCalls = serviceCalls;
      Activities = activities;
      IncomingPayment = incomingPayment;
      OutgoingPayment = outgoingPayment;
    }

    /// <summary>
    /// Constructor intended to be used or the serialization 
    /// </summary>
    public TimelineRequestFilter()
    {
    }

    #endregion

    #region ToString

    /// <summary>
    /// ToString
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // Builds an eleven-character code, one character per flag, with Y for true and N for false.
      StringBuilder returnString = new StringBuilder();

      // The first nine characters follow the same order as OpenObjectRequestFilter.ToString, so
      // the same nine flags give the same prefix.
      returnString.Append(SalesOpportunities ? "Y" : "N");
      returnString.Append(ArQuotations ? "Y" : "N");
      returnString.Append(ApQuotations ? "Y" : "N");
      returnString.Append(ArOrders ? "Y" : "N");
      returnString.Append(ApOrders ? "Y" : "N");
      returnString.Append(ArInvoices ? "Y" : "N");
      returnString.Append(ApInvoices ? "Y" : "N");
      returnString.Append(ServiceCalls ? "Y" : "N");
      returnString.Append(Activities ? "Y" : "N");
      // Character order follows the order of these appends. For example, with only ArInvoices and
      // IncomingPayment true, the code is "NNNNNYNNNYN", with Y at the sixth and tenth positions.
      returnString.Append(IncomingPayment ? "Y" : "N");
      returnString.Append(OutgoingPayment ? "Y" : "N");

      // An all-false filter returns eleven N characters.
      return returnString.ToString();
    }

    #endregion

  }
}
