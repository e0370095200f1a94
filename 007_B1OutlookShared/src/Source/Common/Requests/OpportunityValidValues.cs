/*
 * Groups the lookup lists for opportunities (competitors, sales stages, information sources,
 * interest ranges, industries) that one database supplies. It carries the same
 * OpportunityValidValues tag as its request and response types, so that tag alone does not tell
 * them apart.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class OpportunityValidValues
    {
        public List<B1Competitor> Competitors { get; set; }

        public List<B1SalesStage> Stages { get; set; }

        public List<B1InformationSource> InformationSources { get; set; }

        public List<B1InterestRange> InterestRanges { get; set; }

        public List<B1Industry> Industries { get; set; }

        /// <summary>
        /// Names the database these lists came from, so a response holding one entry per database
        /// keeps them separate.
        /// </summary>
        public string Database { get; set; }

        public TransferDataType TransferType { get; set; }

        public OpportunityValidValues(string database, List<B1Competitor> competitors, List<B1SalesStage> stages, List<B1InformationSource> informationSources,
            List<B1InterestRange> interestRanges, List<B1Industry> industries) : this()
        {
            Database = database;
            Competitors = competitors;
            Stages = stages;
            InformationSources = informationSources;
            InterestRanges = interestRanges;
            Industries = industries;
        }

        public OpportunityValidValues()
        {
            TransferType = TransferDataType.OpportunityValidValues;
        }
    }
}
