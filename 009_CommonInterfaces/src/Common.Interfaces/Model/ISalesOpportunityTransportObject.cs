/*
 * Header contract: database, card code, contact, industry, information source, name, owner, sales
 * person, start and predicted closing dates, primary key, remarks and a StatusType status, plus
 * lists of ISalesOpportunityLine stages, interest range entries, IB1Activity links and UDF update
 * requests, and a PrimaryInterest number; every member is read-write.
 */
using System;
using System.Collections.Generic;
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface ISalesOpportunityTransportObject
    {
        string Database { get; set; }
        string CardCode { get; set; }
        int ContactCode { get; set; }
        int Industry { get; set; }
        int InformationSource { get; set; }
        string OpportunityName { get; set; }
        int Owner { get; set; }
        DateTime PredictedClosingDate { get; set; }
        int PrimaryKey { get; set; }
        string Remarks { get; set; }
        int SalesPerson { get; set; }
        DateTime StartDate { get; set; }
        StatusType Status { get; set; }
        List<ISalesOpportunityLine> Stages { get; set; }
        List<ISalesOpportunityInterestRangeEntry> B1InterestRanges { get; set; }
        int PrimaryInterest { get; set; }
        List<IB1Activity> Activities { get; set; }
        List<IUdfUpdateRequest> UdfUpdateRequests { get; set; }
    }
}
