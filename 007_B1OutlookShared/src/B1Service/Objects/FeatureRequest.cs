using System;
using System.Collections.Generic;
using System.Text;
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects
{
    /// <summary>
    ///     Represents a feature callback object.
    /// </summary>
    public class FeatureRequest
    {
        /// <summary>
        ///     Gets or sets the data base this request should be sent to (is not nessecary if business is maintained).
        /// </summary>
        public string DataBase { get; set; }

        /// <summary>
        ///     Gets or sets the features that should be bound.
        /// </summary>
        public List<Feature> Features { get; set; }

        /// <summary>
        ///     Gets or sets the filtering.
        /// </summary>
        public FeatureRequestFilter Filter { get; set; }

        /// <summary>
        ///     Gets or sets the to do item settings.
        /// </summary>
        public FeatureRequestTodoItemSettings TodoItemSettings { get; set; }

        #region Constructor/Destructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="FeatureRequest" /> class.
        /// </summary>
        /// <param name="dataBase">The data base.</param>
        /// <param name="features">The features.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="todoItemSettings">The to do item settings.</param>
        public FeatureRequest(string dataBase, List<Feature> features, FeatureRequestFilter filter, FeatureRequestTodoItemSettings todoItemSettings)
        {
            DataBase = dataBase;
            Features = features;
            Filter = filter;
            TodoItemSettings = todoItemSettings;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FeatureRequest" /> class.
        /// </summary>
        public FeatureRequest()
        {
        }

        #endregion
    }

    /// <summary>
    /// Represents feature request settings have a to do item feature.
    /// </summary>
    public class FeatureRequestTodoItemSettings
    {
        /// <summary>
        /// Gets or sets due until date.
        /// </summary>
        public DateTime ToDate
        {
            get; 
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureRequestTodoItemSettings"/> class.
        /// </summary>
        public FeatureRequestTodoItemSettings(DateTime toDate)
        {
            // DateTime is a value type, so ToDate gets its own copy. The parameterless constructor
            // leaves it at DateTime.MinValue.
            ToDate = toDate;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureRequestTodoItemSettings"/> class.
        /// </summary>
        public FeatureRequestTodoItemSettings()
        {
        }
    }

    /// <summary>
    ///     Represents a feature request filter.
    /// </summary>
    public class FeatureRequestFilter
    {
        /// <summary>
        ///     Gets or sets a value indicating whether [get sales opportunities].
        /// </summary>
        public bool SalesOpportunities
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [get ar quotations].
        /// </summary>
        public bool ArQuotations
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [get ap quotations].
        /// </summary>
        public bool ApQuotations
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [get ar orders].
        /// </summary>
        public bool ArOrders
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [get ap orders].
        /// </summary>
        public bool ApOrders
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [get ar invoices].
        /// </summary>
        public bool ArInvoices
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [get ap invoices].
        /// </summary>
        public bool ApInvoices
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [get service calls].
        /// </summary>
        public bool ServiceCalls
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [get activities].
        /// </summary>
        public bool Activities
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [get incoming payment].
        /// </summary>
        public bool IncomingPayment
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [get outgoing payment].
        /// </summary>
        public bool OutgoingPayment
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [get ar delivery].
        /// </summary>
        /// <value>
        /// <c>true</c> if [get ar delivery]; otherwise, <c>false</c>.
        /// </value>
        public bool ArDelivery
        {
            get;
            set;
        }

        #region Constructor/Destructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="FeatureRequestFilter" /> class.
        /// </summary>
        /// <param name="salesOpportunities">if set to <c>true</c> [sales opportunities].</param>
        /// <param name="arQuotations">if set to <c>true</c> [ar quotations].</param>
        /// <param name="apQuotations">if set to <c>true</c> [ap quotations].</param>
        /// <param name="arOrders">if set to <c>true</c> [ar orders].</param>
        /// <param name="apOrders">if set to <c>true</c> [ap orders].</param>
        /// <param name="arDelivery">if set to <c>true</c> [ar delivery].</param>
        /// <param name="arInvoices">if set to <c>true</c> [ar invoices].</param>
        /// <param name="apInvoices">if set to <c>true</c> [ap invoices].</param>
        /// <param name="serviceCalls">if set to <c>true</c> [service calls].</param>
        /// <param name="activities">if set to <c>true</c> [activities].</param>
        /// <param name="incomingPayment">if set to <c>true</c> [incoming payment].</param>
        /// <param name="outgoingPayment">if set to <c>true</c> [outgoing payment].</param>
        public FeatureRequestFilter(bool salesOpportunities, bool arQuotations, bool apQuotations, bool arOrders, bool apOrders, bool arDelivery, bool arInvoices, bool apInvoices, bool serviceCalls, bool activities, bool incomingPayment, bool outgoingPayment)
        {
            // The arguments arrive in the order salesOpportunities, arQuotations, apQuotations,
            // arOrders, apOrders, arDelivery, and then the rest. Every flag is a plain bool, and
            // the parameterless constructor leaves all of them false.
            SalesOpportunities = salesOpportunities;
            ArQuotations = arQuotations;
            ApQuotations = apQuotations;
            ArOrders = arOrders;
            ApOrders = apOrders;
            // ArDelivery is the sixth constructor argument, but ToString emits it fifth, before
            // ApOrders.
            ArDelivery = arDelivery;
            ArInvoices = arInvoices;
            ApInvoices = apInvoices;
            ServiceCalls = serviceCalls;
            Activities = activities;
            IncomingPayment = incomingPayment;
            OutgoingPayment = outgoingPayment;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FeatureRequestFilter" /> class.
        /// </summary>
        public FeatureRequestFilter()
        {
        }

        #endregion
        /// <summary>
        /// Returns the filter flags as a string of Y/N characters.
        /// </summary>
        /// <returns>The filter flags as Y/N characters.</returns>
        public override string ToString()
        {
            // Builds a fixed 12-character string with one Y or N per flag, in the order appended
            // below. Any code that reads the string by position depends on this order, so new
            // flags belong at the end. For example, setting only SalesOpportunities and Activities
            // gives "YNNNNNNNNYNN".
            var sb = new StringBuilder();
            sb.Append(SalesOpportunities ? "Y" : "N");
            sb.Append(ArQuotations ? "Y" : "N");
            sb.Append(ApQuotations ? "Y" : "N");
            sb.Append(ArOrders ? "Y" : "N");
            // Position 5 is ArDelivery and position 6 is ApOrders, which differs from the
            // constructor's argument order.
            sb.Append(ArDelivery ? "Y" : "N");
            sb.Append(ApOrders ? "Y" : "N");
            sb.Append(ArInvoices ? "Y" : "N");
            sb.Append(ApInvoices ? "Y" : "N");
            sb.Append(ServiceCalls ? "Y" : "N");
            sb.Append(Activities ? "Y" : "N");
            sb.Append(IncomingPayment ? "Y" : "N");
            sb.Append(OutgoingPayment ? "Y" : "N");
            return sb.ToString();
        }
    }
}
