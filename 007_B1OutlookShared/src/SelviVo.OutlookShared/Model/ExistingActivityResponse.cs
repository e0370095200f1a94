/*
 * Returns the activities found in one database. It sets no tag, and the parameterless constructor
 * leaves the list null.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class ExistingActivityResponse
    {
        public string Database { get; set; }
        /// <summary>
        /// The converter is given the element interface and the concrete ActivityTransportObject,
        /// so it builds each list item as that class.
        /// </summary>
        [JsonConverter(typeof(Elderix.Utilities.Serialization.ConcreteTypeConverter<IActivityTransportObject, ActivityTransportObject>))]
        public List<IActivityTransportObject> ActivityTransportObjects { get; set; }

        public ExistingActivityResponse(string database, List<IActivityTransportObject> activityTransportObjects)
        {
            Database = database;
            ActivityTransportObjects = activityTransportObjects;
        }

        public ExistingActivityResponse()
        {

        }
    }
}
