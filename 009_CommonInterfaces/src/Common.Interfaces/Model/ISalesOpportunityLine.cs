/*
 * Line contract with start and closing dates, owner, document type, id and number, line number,
 * predicted local total, percentage, remarks, stage and a pre-existing marker; SalesPersonId is
 * read-only, every other member read-write.
 */
using System;
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface ISalesOpportunityLine
    {
        DateTime ClosingDate { get; set; }
        DateTime StartDate { get; set; }
        int OwnerId { get; set; }
        DocumentObjectType DocumentType { get; set; }
        int DocumentId { get; set; }
        int DocumentNumber { get; set; }
        int LineNumber { get; set; }
        decimal TotalPredictedSalesLocal { get; set; }
        decimal Percentage { get; set; }
        string Remarks { get; set; }
        int SalesPersonId { get; }
        int StageId { get; set; }
        int PreExistingLine { get; set; }
    }
}
