/*
 * Collects the valid values for opportunities, meaning competitors, stages, information sources,
 * interest ranges and industries, and groups them per database. Each of the five sub-controllers
 * queries every requested database on its own. Get then splits their combined results back out by
 * matching each item's Database against the requested names. All five share the data layer
 * instance passed to the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class OpportunityValidValuesController : IDataGetController<OpportunityValidValuesRequest, OpportunityValidValuesResponse>
    {
        private readonly OpportunityCompetitorController _opportunityCompetitorController;
        private readonly OpportunityStageController _opportunityStageController;
        private readonly OpportunityInformationSourceController _opportunityInformationSourceController;
        private readonly OpportunityInterstRangeController _opportunityInterstRangeController;
        private readonly OpportunityIndustriesController _opportunityIndustriesController;

        /// <summary>
        /// All five sub-controllers receive the same data layer instance, so their queries go
        /// through one connection source.
        /// </summary>
        public OpportunityValidValuesController(IDataLayerInstance dataLayerInstance)
        {
            _opportunityCompetitorController = new OpportunityCompetitorController(dataLayerInstance);
            _opportunityStageController = new OpportunityStageController(dataLayerInstance);
            _opportunityInformationSourceController = new OpportunityInformationSourceController(dataLayerInstance);
            _opportunityInterstRangeController = new OpportunityInterstRangeController(dataLayerInstance);
            _opportunityIndustriesController = new OpportunityIndustriesController(dataLayerInstance);
        }

        /// <summary>
        /// The request is passed to each sub-controller as its database request, so all five read
        /// the same database list. Stages arrive already filtered to sales stages.
        /// </summary>
        public OpportunityValidValuesResponse Get(HeaderPacket header, OpportunityValidValuesRequest request)
        {
            var competitors = _opportunityCompetitorController.Get(header, request);
            var stages = _opportunityStageController.Get(header, request);
            var informationSources = _opportunityInformationSourceController.Get(header, request);
            var interestsRange = _opportunityInterstRangeController.Get(header, request);
            var industries = _opportunityIndustriesController.Get(header, request);

            var opportunitiesValidValues = new List<OpportunityValidValues>();

            // Items are matched with ordinal string equality on Database. A database listed twice
            // gets two entries here, and each of those entries holds the rows from both of its
            // queries.
            foreach (string database in request.DatabasesToGetDataFrom)
            {
                opportunitiesValidValues.Add(new OpportunityValidValues(database,
                    competitors.Values.Where(x => x.Database == database).ToList(),
                    stages.Values.Where(x => x.Database == database).ToList(),
                    informationSources.Values.Where(x => x.Database == database).ToList(),
                    interestsRange.Values.Where(x => x.Database == database).ToList(),
                    industries.Values.Where(x => x.Database == database).ToList()));
            }

            return new OpportunityValidValuesResponse(opportunitiesValidValues);
        }
    }
}
