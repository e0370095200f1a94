/*
 * Bundles a database name with its lists of activity types and activity subjects. The full
 * constructor chains to the parameterless one, so TransferType is TransferActivityValidValues on
 * both paths.
 */
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class ActivityValidValues : IActivityValidValues
    {
        public string Database { get; set; }
        /// <summary>
        /// Both lists hold interface elements, so each list uses the converter given its matching
        /// concrete element class when Newtonsoft.Json reads it back.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IActivityType, ActivityType>))]
        public List<IActivityType> ActivityTypes { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IActivitySubject, ActivitySubject>))]
        public List<IActivitySubject> ActivitySubjects { get; set; }
        public TransferDataType TransferType { get; set; }

        public ActivityValidValues(string database, List<IActivityType> activityTypes, List<IActivitySubject> activitySubjects) : this()
        {
            Database = database;
            ActivityTypes = activityTypes;
            ActivitySubjects = activitySubjects;
        }

        public ActivityValidValues()
        {
            TransferType = TransferDataType.TransferActivityValidValues;
        }
    }
}
