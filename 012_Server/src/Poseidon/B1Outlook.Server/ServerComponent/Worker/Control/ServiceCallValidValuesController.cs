/*
 * Builds the service-call lookup lists for each requested database. Six sub-controllers, all
 * created over the same data layer, run against the same header and request. Their results are
 * then split by each value's Database field, so the response holds a separate set of origins,
 * problem types, sub-types, call types, statuses and queues per database, in the order the request
 * lists the databases.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;
using Connector.Web.Shared.Model;

namespace ServerComponent.Worker.Control
{
    public class ServiceCallValidValuesController : IDataGetController<ServiceCallValidValuesRequest, ServiceCallValidValuesResponse>
    {

        /// <summary>
        /// Each sub-controller owns its own query; this class only fans the request out to them and
        /// regroups what they return.
        /// </summary>
        private readonly ServiceCallOriginsController _serviceCallOriginsController;
        private readonly ServiceCallProblemTypeController _serviceCallProblemTypeController;
        private readonly ServiceCallProblemSubTypeController _serviceCallProblemSubTypeController;
        private readonly ServiceCallCallTypeController _serviceCallCallTypeController;
        private readonly ServiceCallStatusesController _serviceCallStatusesController;
        private readonly ServiceCallQueueController _serviceCallQueueController;

        public ServiceCallValidValuesController(IDataLayerInstance dataLayerInstance)
        {
			_serviceCallOriginsController = new ServiceCallOriginsController(dataLayerInstance);
            _serviceCallProblemTypeController = new ServiceCallProblemTypeController(dataLayerInstance);
            _serviceCallProblemSubTypeController = new ServiceCallProblemSubTypeController(dataLayerInstance);
            _serviceCallCallTypeController = new ServiceCallCallTypeController(dataLayerInstance);
            _serviceCallStatusesController = new ServiceCallStatusesController(dataLayerInstance);
            _serviceCallQueueController = new ServiceCallQueueController(dataLayerInstance);
        }

        /// <summary>
        /// All six lookups run before any grouping, so an exception from any one of them leaves
        /// this call and no partial response is built.
        /// </summary>
        public ServiceCallValidValuesResponse Get(HeaderPacket header, ServiceCallValidValuesRequest request)
        {
            var serviceCallOriginsResponse = _serviceCallOriginsController.Get(header, request);
            var serviceCallProblemTypesResponse = _serviceCallProblemTypeController.Get(header, request);
            var serviceCallProblemSubTypesResponse = _serviceCallProblemSubTypeController.Get(header, request);
            var serviceCallCallTypesResponse = _serviceCallCallTypeController.Get(header, request);
            var serviceCallStatusesReponse = _serviceCallStatusesController.Get(header, request);
            var serviceCallQueuesReponse = _serviceCallQueueController.Get(header, request);

            var serviceCallValidValuesPerDatabase = new List<ServiceCallValidValues>();
            // A requested database with no values still gets an entry with six empty lists, and a
            // database listed twice yields two identical entries.
            foreach (var database in request.DatabasesToGetDataFrom)
            {
                // With databases A and B, origin values tagged A go only into A's entry; values
                // tagged with a database not in the request are dropped.
                serviceCallValidValuesPerDatabase.Add(new ServiceCallValidValues(
                    database,
                    serviceCallOriginsResponse.Values.Where(x => x.Database == database).ToList(),
                    serviceCallProblemTypesResponse.Values.Where(x => x.Database == database).ToList(),
                    serviceCallProblemSubTypesResponse.Values.Where(x => x.Database == database).ToList(),
                    serviceCallCallTypesResponse.Values.Where(x => x.Database == database).ToList(),
                    serviceCallStatusesReponse.Values.Where(x => x.Database == database).ToList(),
                    serviceCallQueuesReponse.Values.Where(x => x.Database == database).ToList()
                    )
                );
            }

            return new ServiceCallValidValuesResponse(serviceCallValidValuesPerDatabase);
        }
    }
}
