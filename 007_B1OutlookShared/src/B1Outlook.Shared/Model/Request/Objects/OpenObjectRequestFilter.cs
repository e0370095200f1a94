/*
 * Holds nine yes/no switches, one per kind of open object, and ToString encodes them as a
 * fixed-order string of Y and N characters.
 */
using System.Text;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class OpenObjectRequestFilter {
        public bool SalesOpportunities { get; set; }
        public bool ArQuotations { get; set; }
        public bool ApQuotations { get; set; }
        public bool ArOrders { get; set; }
        public bool ApOrders { get; set; }
        public bool ArInvoices { get; set; }
        public bool ApInvoices { get; set; }
        public bool ServiceCalls { get; set; }
        public bool Activities { get; set; }

        public OpenObjectRequestFilter(bool salesOpportunities, bool arQuotations, bool apQuotations, bool arOrders,
            bool apOrders, bool arInvoices, bool apInvoices, bool serviceCalls, bool activities) {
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
        /// With no arguments every switch is false, so ToString yields nine N characters.
        /// </summary>
        public OpenObjectRequestFilter() { }

        // Methods
        public override string ToString() {
            // Builds exactly nine characters, one per flag, in the order of the appends, so any
            // reader of the string depends on that position order. Example: with only ArQuotations
            // and Activities true, the result is NYNNNNNNY.
            var retVal = new StringBuilder();

            retVal.Append(SalesOpportunities ? "Y" : "N");
            retVal.Append(ArQuotations ? "Y" : "N");
            retVal.Append(ApQuotations ? "Y" : "N");
            retVal.Append(ArOrders ? "Y" : "N");
            retVal.Append(ApOrders ? "Y" : "N");
            retVal.Append(ArInvoices ? "Y" : "N");
            retVal.Append(ApInvoices ? "Y" : "N");
            retVal.Append(ServiceCalls ? "Y" : "N");
            retVal.Append(Activities ? "Y" : "N");

            return retVal.ToString();
        }
    }
}
