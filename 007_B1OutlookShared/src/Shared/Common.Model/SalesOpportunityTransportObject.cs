/*
 * Carries a sales opportunity's data: header values such as partner, owner, dates, status and
 * potentials, plus stages, interest ranges, user-defined fields, activities and UDF update
 * requests. Every list property is typed by an interface. A ConcreteTypeConverter attribute on
 * each list names the class to use for it. The full constructor first runs the parameterless one,
 * which gives all five lists empty instances, and then overwrites three of them with its
 * arguments.
 */
using System;
using System.Collections.Generic;
using Common.Interfaces.Model;
using Elderix.Utilities.Serialization;
using Newtonsoft.Json;

namespace Common.Model
{
    public class SalesOpportunityTransportObject : ISalesOpportunityTransportObject
    {
        public string Database { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public int ContactCode { get; set; }
        public int SalesPerson { get; set; }
        public int Owner { get; set; }
        public string OpportunityName { get; set; }
        public int PrimaryKey { get; set; }
        public StatusType Status { get; set; }
        public DateTime StartDate { get; set; }
        public string Remarks { get; set; }
        public DateTime PredictedClosingDate { get; set; }
        public int Industry { get; set; }
        public int InformationSource { get; set; }
        /// <summary>
        /// Stages holds ISalesOpportunityLine items, and the converter is given
        /// SalesOpportunityLine as the matching class.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<ISalesOpportunityLine, SalesOpportunityLine>))]
        public List<ISalesOpportunityLine> Stages { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<ISalesOpportunityInterestRangeEntry, SalesOpportunityInterestRangeEntry>))]
        public List<ISalesOpportunityInterestRangeEntry> B1InterestRanges { get; set; }
        /// <summary>
        /// No constructor parameter sets PrimaryInterest, so it stays 0 unless assigned afterwards.
        /// </summary>
        public int PrimaryInterest { get; set; }
        public decimal ClosingPercentage { get; set; }
        public int InterestRate { get; set; }
        public decimal ProbabilityOfProfit { get; set; }
        public decimal PotentialInLocal { get; set; }
        public decimal PotentialInSystem { get; set; }
        public string ChannelPotentialCode { get; set; }
        public string ChannelPotentialName { get; set; }
        public int ChannelPotentialContact { get; set; }
        public string ProjectCode { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfEx, UdfEx>))]
        public List<IUdfEx> Udfs { get; set; }
        /// <summary>
        /// Activities and UdfUpdateRequests have no constructor parameters either. After the full
        /// constructor they are always the empty lists created by this().
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IB1Activity, B1Activity>))]
        public List<IB1Activity> Activities { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfUpdateRequest, UdfUpdateRequest>))]
        public List<IUdfUpdateRequest> UdfUpdateRequests { get; set; }

        /// <summary>
        /// Chaining to this() runs the list initialisation before the assignments below.
        /// </summary>
        public SalesOpportunityTransportObject(string database, string cardCode, string cardName, int contactCode, int salesPerson,
            int owner, string opportunityName, int primaryKey, StatusType status, DateTime startDate, string remarks,
            DateTime predictedClosingDate, int industry, int informationSource, List<ISalesOpportunityLine> stages,
            List<ISalesOpportunityInterestRangeEntry> b1InterestRanges, decimal closingPercentage, int interestRate,
            decimal probabilityOfProfit, decimal potentialInLocal, decimal potentialInSystem, string channelPotentialCode,
            string channelPotentialName, int channelPotentialContact, string projectCode, List<IUdfEx> udfs) : this()
        {
            Database = database;
            CardCode = cardCode;
            CardName = cardName;
            ContactCode = contactCode;
            SalesPerson = salesPerson;
            Owner = owner;
            OpportunityName = opportunityName;
            PrimaryKey = primaryKey;
            Status = status;
            StartDate = startDate;
            Remarks = remarks;
            PredictedClosingDate = predictedClosingDate;
            Industry = industry;
            InformationSource = informationSource;
            // Stages, B1InterestRanges and Udfs take their arguments as given. A null argument
            // replaces the empty list with null.
            Stages = stages;
            B1InterestRanges = b1InterestRanges;
            ClosingPercentage = closingPercentage;
            InterestRate = interestRate;
            ProbabilityOfProfit = probabilityOfProfit;
            PotentialInLocal = potentialInLocal;
            PotentialInSystem = potentialInSystem;
            ChannelPotentialCode = channelPotentialCode;
            ChannelPotentialName = channelPotentialName;
            ChannelPotentialContact = channelPotentialContact;
            ProjectCode = projectCode;
            Udfs = udfs;
        }

        /// <summary>
        /// Gives every list a fresh empty instance. When Json.NET reads with this constructor,
        /// lists absent from the JSON stay empty rather than null.
        /// </summary>
        public SalesOpportunityTransportObject()
        {
            Stages = new List<ISalesOpportunityLine>();
            B1InterestRanges = new List<ISalesOpportunityInterestRangeEntry>();
            Udfs = new List<IUdfEx>();
            Activities = new List<IB1Activity>();
            UdfUpdateRequests = new List<IUdfUpdateRequest>();
        }
    }
}
