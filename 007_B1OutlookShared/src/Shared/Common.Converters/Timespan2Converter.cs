/*
 * Writes a TimeSpan2 to JSON as its tick count and reads it back from that number. For example,
 * 36000000000 ticks is one hour.
 */
using System;
using Newtonsoft.Json;

namespace Common.Converters
{
    /// <summary>
    /// Writes a TimeSpan2 as its ticks and reads it back.
    /// </summary>
    public class Timespan2Converter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TimeSpan2);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null reads back as default(TimeSpan2), a zero span. Convert.ToInt64 also
            // accepts numeric strings.
            return reader.Value == null ? default(TimeSpan2) : TimeSpan2.FromTicks(Convert.ToInt64(reader.Value));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((TimeSpan2)value).Ticks);
        }
    }
}
