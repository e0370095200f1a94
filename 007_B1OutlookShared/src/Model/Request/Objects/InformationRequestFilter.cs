/*
 * Holds twelve yes/no switches for the kinds of records to include in a search, plus a list of
 * database names. Compared with the open-object filter it adds customers, suppliers and leads, and
 * has no string encoding.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class InformationRequestFilter {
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

        // For General Request
        public List<string> Databases { get; set; }

        //Constructors
        public InformationRequestFilter() { }

        /// <summary>
        /// Takes the twelve flags in declared order, then the database list. Two swapped boolean
        /// arguments still compile, so callers must keep the order.
        /// </summary>
        public InformationRequestFilter(bool customers, bool suppliers, bool leads, bool salesOpportunities,
            bool arQuotations, bool apQuotations, bool arOrders, bool apOrders, bool arInvoices, bool apInvoices,
            bool serviceCalls, bool activities, List<string> databases) {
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
            Databases = databases;
        }
    }
}
