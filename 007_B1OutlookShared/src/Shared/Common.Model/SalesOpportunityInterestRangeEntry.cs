/*
 * Holds one interest line of a sales opportunity together with its user-defined fields. The Udfs
 * list is interface-typed, and its converter attribute names UdfEx as the concrete type.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;
using Elderix.Utilities.Serialization;
using Newtonsoft.Json;

namespace Common.Model
{
    /// <summary>
    /// One interest of a sales opportunity (OPR4).
    /// </summary>
    public class SalesOpportunityInterestRangeEntry : ISalesOpportunityInterestRangeEntry
    {
        public int InterestId { get; set; }
        public int LineId { get; set; }
        /// <summary>
        /// LineNumber only mirrors LineId. JsonIgnore keeps it out of the JSON so the same value is
        /// not written twice.
        /// </summary>
        [JsonIgnore]
        public int LineNumber => LineId;
        public bool IsPrimaryInterest { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfEx, UdfEx>))]
        public List<IUdfEx> Udfs { get; set; }

        public SalesOpportunityInterestRangeEntry(int interestId, int lineId, bool isPrimaryInterest, List<IUdfEx> udfs)
        {
            InterestId = interestId;
            LineId = lineId;
            IsPrimaryInterest = isPrimaryInterest;
            Udfs = udfs;
        }

        public SalesOpportunityInterestRangeEntry(List<IUdfEx> udfs)
        {
            // This constructor sets LineId to -1 instead of 0, while InterestId stays 0 and
            // IsPrimaryInterest stays false.
            LineId = -1;
            Udfs = udfs;
        }

        public SalesOpportunityInterestRangeEntry()
        {
            // Only this constructor creates a list. The others store the list they are passed,
            // which may be null.
            Udfs = new List<IUdfEx>();
        }
    }
}
