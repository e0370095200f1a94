/*
 * Sends a changed activity to one database for update. The interface-typed activity is read back
 * from JSON as a concrete ActivityTransportObject. The chained parameterless constructor sets the
 * UpdateActivity tag.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class UpdateActivityRequest : ISingleDatabaseRequest
    {
        #region ISingleDatabaseRequest Members

        public string DatabaseToWorkWith { get; set; }

        #endregion

        [JsonConverter(typeof(ConcreteTypeConverter<ActivityTransportObject>))]
        public IActivityTransportObject ActivityTransportObject { get; set; }
        public TransferDataType TransferType { get; set; }

        public UpdateActivityRequest(string database, IActivityTransportObject activityTransportObject) : this()
        {
            DatabaseToWorkWith = database;
            ActivityTransportObject = activityTransportObject;
        }

        public UpdateActivityRequest()
        {
            TransferType = TransferDataType.UpdateActivity;
        }
    }
}
