/*
 * Document kinds keyed by number, where several names share one underlying value.
 */
namespace Common.Model
{
    public enum DocumentType
    {
        Customer = 1,
        Vendor = 2,
        ServiceCall = 3,
        /// <summary>
        /// Aliases compare equal to their targets, so ToString may return either name.
        /// </summary>
        ServiceCalls = ServiceCall,
        BusinessPartner = Customer,
        CreditInvoice = Vendor,
        DebitInvoice = ServiceCall,
    }
}
