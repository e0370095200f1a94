using System;
using System.Collections.Generic;
using System.Text;
using Common.Interfaces;
using Common.Interfaces.Model;

namespace Common.Model {
    public class FeatureRequest : ISingleDatabaseRequest {
        public string DatabaseToWorkWith { get; set; }

        public List<Feature> Features { get; set; }

        public FeatureRequestFilter Filter { get; set; }

        public FeatureRequestTodoItemSettings TodoItemSettings { get; set; }

        public TransferDataType TransferType { get; set; }

        /// <summary>
        /// Stores each argument as passed, so a null filter or null settings object stays null on
        /// the request.
        /// </summary>
        public FeatureRequest(string database, List<Feature> features, FeatureRequestFilter filter, FeatureRequestTodoItemSettings todoItemSettings) : this() {
            DatabaseToWorkWith = database;
            Features = features;
            Filter = filter;
            TodoItemSettings = todoItemSettings;
        }

        public FeatureRequest() {
            TransferType = TransferDataType.GetFeatures;
        }
    }

    public class FeatureRequestTodoItemSettings {
        public DateTime ToDate { get; set; }

        public FeatureRequestTodoItemSettings(DateTime toDate) {
            ToDate = toDate;
        }

        public FeatureRequestTodoItemSettings() {
        }
    }

    /// <summary>
    /// Twelve independent flags, one per record kind. The parameterless constructor leaves all of
    /// them false.
    /// </summary>
    public class FeatureRequestFilter {
        public bool SalesOpportunities { get; set; }
        public bool ArQuotations { get; set; }
        public bool ApQuotations { get; set; }
        public bool ArOrders { get; set; }
        public bool ApOrders { get; set; }
        public bool ArInvoices { get; set; }
        public bool ApInvoices { get; set; }
        public bool ServiceCalls { get; set; }
        public bool Activities { get; set; }
        public bool IncomingPayment { get; set; }
        public bool OutgoingPayment { get; set; }
        public bool ArDelivery { get; set; }

        /// <summary>
        /// The parameter order differs from the property declarations: arDelivery comes right after
        /// apOrders. Positional callers must therefore follow this signature, not the property
        /// list.
        /// </summary>
        public FeatureRequestFilter(bool salesOpportunities, bool arQuotations, bool apQuotations, bool arOrders, bool apOrders, bool arDelivery, bool arInvoices, bool apInvoices, bool serviceCalls, bool activities, bool incomingPayment, bool outgoingPayment) {
            SalesOpportunities = salesOpportunities;
            ArQuotations = arQuotations;
            ApQuotations = apQuotations;
            ArOrders = arOrders;
            ApOrders = apOrders;
            ArDelivery = arDelivery;
            ArInvoices = arInvoices;
            ApInvoices = apInvoices;
            ServiceCalls = serviceCalls;
            Activities = activities;
            IncomingPayment = incomingPayment;
            OutgoingPayment = outgoingPayment;
        }

        public FeatureRequestFilter() {}

        /// <summary>
        /// Emits one character per flag, Y for true and N for false, in the order appended below,
        /// which puts ArDelivery before ApOrders. For example, with only SalesOpportunities and
        /// ServiceCalls set, the result is YNNNNNNNYNNN.
        /// </summary>
        public override string ToString() {
            var filterString = new StringBuilder();

            // Any reader of this string depends on each flag's position, so reordering these
            // appends changes what the string means.
            filterString.Append(SalesOpportunities ? "Y" : "N");
            filterString.Append(ArQuotations ? "Y" : "N");
            filterString.Append(ApQuotations ? "Y" : "N");
            filterString.Append(ArOrders ? "Y" : "N");
            filterString.Append(ArDelivery ? "Y" : "N");
            filterString.Append(ApOrders ? "Y" : "N");
            filterString.Append(ArInvoices ? "Y" : "N");
            filterString.Append(ApInvoices ? "Y" : "N");
            filterString.Append(ServiceCalls ? "Y" : "N");
            filterString.Append(Activities ? "Y" : "N");
            filterString.Append(IncomingPayment ? "Y" : "N");
            filterString.Append(OutgoingPayment ? "Y" : "N");

            return filterString.ToString();
        }
    }
}
