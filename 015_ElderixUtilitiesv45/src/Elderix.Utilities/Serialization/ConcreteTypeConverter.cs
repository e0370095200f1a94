using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Elderix.Utilities.Serialization
{
    /// <summary>
    /// Reads a property typed as an interface as the concrete class TConcrete.
    /// </summary>
    public class ConcreteTypeConverter<TConcrete> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Accepts any type, so attach it to the one property it is meant for; in a
            // serializer's converter list it would claim every type.
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<TConcrete>(reader);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }

    /// <summary>
    /// Reads a property typed as TInterface, or as a list of TInterface, as the concrete class TConcrete.
    /// </summary>
    public class ConcreteTypeConverter<TInterface, TConcrete> : JsonConverter where TConcrete : TInterface
    {
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // True for List<TInterface>, IList<TInterface>, IEnumerable<TInterface> and object;
            // those targets get a list, any other gets a single TConcrete.
            if (!objectType.IsAssignableFrom(typeof(List<TInterface>)))
            {
                return serializer.Deserialize<TConcrete>(reader);
            }
            var items = serializer.Deserialize<List<TConcrete>>(reader);
            // A JSON null gives null, not an empty list; the items are cast into a new
            // List<TInterface>.
            return items?.Cast<TInterface>().ToList();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
