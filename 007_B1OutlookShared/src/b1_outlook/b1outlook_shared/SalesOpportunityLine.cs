using System;
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Newtonsoft.Json;
using Common.Interfaces;
using Common.Interfaces.Model;

namespace Common.Model
{
    /// <summary>
    /// Opportunity stage line. JSON carries SalesEmployee, PreExistingLine, the related activities
    /// and the UDF lists. The [JsonIgnore] members are derived or aliases.
    /// </summary>
    public class SalesOpportunityLine : ISalesOpportunityLine, ILineUdfs
    {
        public DateTime ClosingDate { get; set; }

        // ReSharper disable once UnusedMember.Global
        public DateTime StartDate { get; set; }

        // ReSharper disable once UnusedMember.Global
        public int OwnerId { get; set; }

        // ReSharper disable once UnusedMember.Global
        public DocumentObjectType DocumentType { get; set; }

        // ReSharper disable once UnusedMember.Global
        public int DocumentId { get; set; }

        // ReSharper disable once UnusedMember.Global
        public int DocumentNumber { get; set; }

        // ReSharper disable once UnusedMember.Global
        public int LineNumber { get; set; }

        // ReSharper disable once UnusedMember.Global
        public decimal TotalPredictedSalesLocal { get; set; }

        // ReSharper disable once UnusedMember.Global
        public decimal TotalPredictedSalesSystem { get; set; }

        // ReSharper disable once UnusedMember.Global
        public decimal Percentage { get; set; }

        // ReSharper disable once UnusedMember.Global
        public decimal WeightedAmountLocal { get; set; }

        // ReSharper disable once UnusedMember.Global
        public decimal WeightedAmountSystem { get; set; }

        // ReSharper disable once UnusedMember.Global
        public string Remarks { get; set; }

        // ReSharper disable once UnusedMember.Global
        public int SalesEmployee { get; set; }

        /// <summary>
        /// Alias of SalesEmployee. It is ignored so the value is serialized only once, under
        /// SalesEmployee; the constructor's salesPersonId lands there too.
        /// </summary>
        [JsonIgnore]
        public int SalesPersonId => SalesEmployee;

        // 1 for a stage that SAP already holds, 0 for a new one.
        public int PreExistingLine { get; set; }

        // ReSharper disable once UnusedMember.Global
        public int StageId { get; set; }

        /// <summary>
        /// Json.NET cannot instantiate an interface by itself. The converter is handed
        /// RelatedActivity as the concrete type for the IRelatedActivity elements.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IRelatedActivity, RelatedActivity>))]
        public List<IRelatedActivity> RelatedActivitiesAndIfItIsNew { get; set; }

        [JsonIgnore]
        // ReSharper disable once ConvertToAutoPropertyWhenPossible
        // ReSharper disable once UnusedMember.Global
        public int RelatedActivitiesCount { get { return RelatedActivitiesAndIfItIsNew.Count; } }

        /// <summary>
        /// True only while StartDate was never assigned. Lines from the parameterless or the udfs
        /// constructor stay empty until StartDate is set.
        /// </summary>
        [JsonIgnore]
        // ReSharper disable once UnusedMember.Global
        public bool IsAnEmptyLine { get { return StartDate == DateTime.MinValue; } }

        [JsonConverter(typeof(ConcreteTypeConverter<IUdfEx, UdfEx>))]
        public List<IUdfEx> Udfs { get; set; }

        // ReSharper disable once TooManyChainedReferences
        public SalesOpportunityLine(DateTime closingDate, DateTime startDate, int ownerId, DocumentObjectType documentType, int documentId, int documentNumber, int lineNumber, decimal totalPredictedSalesLocal, decimal totalPredictedSalesSystem, decimal percentage, decimal weightedAmountLocal, decimal weightedAmountSystem, string remarks, int salesPersonId, int stageId, List<IRelatedActivity> relatedActivities, List<IUdfEx> udfs)
        {
            ClosingDate = closingDate;
            StartDate = startDate;
            OwnerId = ownerId;
            DocumentType = documentType;
            DocumentId = documentId;
            DocumentNumber = documentNumber;
            LineNumber = lineNumber;
            TotalPredictedSalesLocal = totalPredictedSalesLocal;
            TotalPredictedSalesSystem = totalPredictedSalesSystem;
            Percentage = percentage;
            WeightedAmountLocal = weightedAmountLocal;
            WeightedAmountSystem = weightedAmountSystem;
            Remarks = remarks;
            SalesEmployee = salesPersonId;
            StageId = stageId;
            RelatedActivitiesAndIfItIsNew = relatedActivities;
            Udfs = udfs;
        }

        // ReSharper disable once TooManyChainedReferences
        public SalesOpportunityLine()
        {
        }

        // ReSharper disable once TooManyChainedReferences
        public SalesOpportunityLine(List<IUdfEx> udfs)
            : this()
        {
            // A JSON round trip builds new UdfEx objects, so editing values on this line leaves
            // the caller's list untouched. udfs must not be null: the round trip then yields null
            // and the List constructor throws.
            Udfs = new List<IUdfEx>(JsonConvert.DeserializeObject<List<UdfEx>>(JsonConvert.SerializeObject(udfs)));

            // Blank line: no related activities, DocumentType Unknown and LineNumber -1, with
            // StartDate left at MinValue.
            RelatedActivitiesAndIfItIsNew = new List<IRelatedActivity>();
            DocumentType = DocumentObjectType.Unknown;
            LineNumber = -1;
        }
    }
}
