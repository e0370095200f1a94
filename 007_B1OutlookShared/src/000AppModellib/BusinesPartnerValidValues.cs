/*
 * Groups a database's business partner groups and key-name property values. The full constructor
 * chains to the parameterless one, which sets the TransferBusinessPartnerValidValues tag.
 */
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class BusinesPartnerValidValues
    {
        public string Database { get; set; }
        public TransferDataType TransferType { get; set; }
        public List<BpGroup> BusinessPartnerGroups { get; set; }
        /// <summary>
        /// Only this list has interface elements, so only it needs the converter; BpGroup entries
        /// are a concrete class and deserialize directly.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IKeyNameValidValue, KeyNameValidValue>))]
        public List<IKeyNameValidValue> BusinessPartnerProperties { get; set; }

        /// <summary>
        /// The arguments take the properties first and the groups second, the reverse of the order
        /// in which the properties are declared.
        /// </summary>
        public BusinesPartnerValidValues(string database, List<IKeyNameValidValue> businessPartnerProperties, List<BpGroup> businessPartnerGroups) : this()
        {
            Database = database;
            BusinessPartnerProperties = businessPartnerProperties;
            BusinessPartnerGroups = businessPartnerGroups;
        }

        public BusinesPartnerValidValues()
        {
            TransferType = TransferDataType.TransferBusinessPartnerValidValues;
        }
    }
}
