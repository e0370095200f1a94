/*
 * Sends a list of related activity entries to one database with the GetRelatedActivities transfer
 * type. That type is set by the parameterless constructor, which the two-argument one chains to.
 */
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Common.Interfaces;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model {
    public class RelatedActivitiesRequest : ISingleDatabaseRequest {
        /// <summary>
        /// The converter is given IRelatedActivity as the element interface and RelatedActivity as
        /// its concrete type for this list.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IRelatedActivity, RelatedActivity>))]
        public List<IRelatedActivity> RelatedActivities { get; set; }

        public string DatabaseToWorkWith { get; set; }

        public TransferDataType TransferType { get; set; }

        public RelatedActivitiesRequest(List<IRelatedActivity> relatedActivities, string databaseToWorkWith) : this() {
            RelatedActivities = relatedActivities;
            DatabaseToWorkWith = databaseToWorkWith;
        }

        public RelatedActivitiesRequest() {
            TransferType = TransferDataType.GetRelatedActivities;
        }
    }
}
