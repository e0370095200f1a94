/*
 * Request objects for a business partner's timeline. TimelineRequest names the partner by CardCode
 * and type, plus the database, and carries a TimelineRequestFilter. The filter's eleven flags
 * select which document and activity kinds to include, and it can render itself as a compact Y/N
 * string.
 */
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Request.Objects
{
    public class TimelineRequest
    {
        public string CardCode { get; set; }
        /// <summary>
        /// If left unset, BpType is Customer, because Customer has the underlying value 0.
        /// </summary>
        public BusinessPartnerType BpType { get; set; }
        public string Database { get; set; }
        public TimelineRequestFilter Filter { get; set; }

        public TimelineRequest(string cardCode, BusinessPartnerType bpType, string database,
            TimelineRequestFilter filter)
        {
            CardCode = cardCode;
            BpType = bpType;
            Database = database;
            Filter = filter;
        }

        /// <summary>
        /// Leaves CardCode, Database and Filter null.
        /// </summary>
        public TimelineRequest()
        {
        }
    }

    public class TimelineRequestFilter
    {
        public bool SalesOpportunities { get; set; }
        public bool ArQuotations { set; get; }
        public bool ApQuotations { set; get; }
        public bool ArOrders { set; get; }
        public bool ApOrders { set; get; }
        public bool ArInvoices { set; get; }
        public bool ApInvoices { set; get; }
        public bool ServiceCalls { set; get; }
        public bool Activities { set; get; }
        public bool IncomingPayment { set; get; }
        public bool OutgoingPayment { set; get; }

        public TimelineRequestFilter(bool salesOpportunities, bool arQuotations, bool apQuotations, bool arOrders, bool apOrders, bool arInvoices,
            bool apInvoices, bool serviceCalls, bool activities, bool incomingPayment, bool outgoingPayment)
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
        /// All eleven flags stay false, so ToString returns NNNNNNNNNNN.
        /// </summary>
        public TimelineRequestFilter()
        {
        }
        /// <summary>
        /// Emits one character per flag, Y for true and N for false, in the order of the Append
        /// calls, always 11 characters. Example: with only SalesOpportunities and Activities set,
        /// the result is YNNNNNNNYNN. Reordering the Append calls or adding a flag changes what
        /// each position means.
        /// </summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.Append(SalesOpportunities ? "Y" : "N");
            builder.Append(ArQuotations ? "Y" : "N");
            builder.Append(ApQuotations ? "Y" : "N");
            builder.Append(ArOrders ? "Y" : "N");
            builder.Append(ApOrders ? "Y" : "N");
            builder.Append(ArInvoices ? "Y" : "N");
            builder.Append(ApInvoices ? "Y" : "N");
            builder.Append(ServiceCalls ? "Y" : "N");
            builder.Append(Activities ? "Y" : "N");
            builder.Append(IncomingPayment ? "Y" : "N");
            builder.Append(OutgoingPayment ? "Y" : "N");
            return builder.ToString();
        }
    }
}
