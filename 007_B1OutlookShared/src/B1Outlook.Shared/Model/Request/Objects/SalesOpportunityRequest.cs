/*
 * Gathers everything for one sales opportunity: partner and contact, sales employee and owner,
 * name, status, start and closing dates, industry, interests, one line, a linked activity and a
 * list of user-defined-field updates. Properties can be set one by one or all at once through the
 * constructor.
 */
using System;
using System.Collections.Generic;
using B1Outlook.Shared.Model.Shared;
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class SalesOpportunityRequest {
        public string DataBase { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public string ContactPerson { get; set; }
        public B1SalesEmployee SalesPerson { get; set; }
        public B1Employee Owner { get; set; }
        public string OpportunityName { get; set; }
        public StatusType Status { get; set; }
        public DateTime StartDate { get; set; }
        public string Remarks { get; set; }
        public DateTime PredictedClosingDate { get; set; }
        public int Industry { get; set; }
        public int MainInterestId { get; set; }
        public List<B1InterestRange> B1InterestRanges { get; set; }
        public SalesOpportunityLine SalesOpportunityLine { get; set; }
        public B1Activity Activity { get; set; }
        public List<UdfUpdateRequest> UdfUpdateRequests { get; set; }

        /// <summary>
        /// Copies the seventeen arguments to their properties; the selectedActivity argument
        /// becomes the Activity property. Lists and objects are stored by reference, and no value
        /// is validated or compared, including the two dates.
        /// </summary>
        public SalesOpportunityRequest(string dataBase, string cardCode, string cardName, string contactPerson, B1SalesEmployee salesPerson, B1Employee owner, string opportunityName, StatusType status, DateTime startDate, string remarks, DateTime predictedClosingDate, int industry, int mainInterestId, List<B1InterestRange> b1InterestRanges, SalesOpportunityLine salesOpportunityLine, B1Activity selectedActivity, List<UdfUpdateRequest> udfUpdateRequests) {
            DataBase = dataBase;
            CardCode = cardCode;
            CardName = cardName;
            ContactPerson = contactPerson;
            SalesPerson = salesPerson;
            Owner = owner;
            OpportunityName = opportunityName;
            Status = status;
            StartDate = startDate;
            Remarks = remarks;
            PredictedClosingDate = predictedClosingDate;
            Industry = industry;
            MainInterestId = mainInterestId;
            B1InterestRanges = b1InterestRanges;
            SalesOpportunityLine = salesOpportunityLine;
            Activity = selectedActivity;
            UdfUpdateRequests = udfUpdateRequests;
        }

        /// <summary>
        /// Built this way, both dates are DateTime.MinValue, Industry and MainInterestId are zero,
        /// Status is its enum default and every reference property is null.
        /// </summary>
        public SalesOpportunityRequest() {}
    }
}
