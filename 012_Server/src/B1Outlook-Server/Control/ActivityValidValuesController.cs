/*
 * Combines activity types and activity subjects into one ActivityValidValues entry per requested
 * database. Both underlying controllers are queried once for the whole request. Their flat results
 * are then split by each item's Database value.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    public class ActivityValidValuesController : IDataGetController<BaseDatabaseRequest, BaseResponse<ActivityValidValues>>
    {
        private readonly ActivitySubjectController _activitySubjectController;
        private readonly ActivityTypeController _activityTypeController;

        public ActivityValidValuesController(IDataLayerInstance dataLayerInstance)
        {
            _activitySubjectController = new ActivitySubjectController(dataLayerInstance);
            _activityTypeController = new ActivityTypeController(dataLayerInstance);
        }

        public BaseResponse<ActivityValidValues> Get(HeaderPacket header, BaseDatabaseRequest request)
        {
            // Types and subjects are each loaded for all databases before the loop, so the loop
            // only filters in memory. An exception from either query ends the whole call without a
            // response.
            var activityType = _activityTypeController.Get(header, request);
            var activitySubect = _activitySubjectController.Get(header, request);
            List<ActivityValidValues> valuesList = new List<ActivityValidValues>();
            foreach (string database in request.DatabasesToGetDataFrom)
            {                
                // Each entry gets two filtered lists, and a database without rows gets empty lists
                // rather than being left out.
                valuesList.Add(new ActivityValidValues(database, activityType.Values.Where(x => x.Database == database).ToList(), activitySubect.Values.Where(x => x.Database == database).ToList()));
            }

            BaseResponse<ActivityValidValues> response = new BaseResponse<ActivityValidValues>(valuesList);

            return response;
        }
    }
}
