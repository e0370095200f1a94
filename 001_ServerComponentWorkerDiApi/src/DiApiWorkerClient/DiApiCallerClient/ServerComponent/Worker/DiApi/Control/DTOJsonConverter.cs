/*
 * Deserializes JSON into SapDocument, SApOrderDocument or the ISapDocument interface, matching the
 * requested type by its full name. ReadJson loads the object into a JObject first. For a concrete
 * type it creates a fresh instance and fills it through PopulateNew. For the interface it reads
 * the "ObjectType" field to choose which concrete type to create. Writing falls back to default
 * serialization because CanWrite is false.
 */
using Common.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServerComponent.Worker.DiApi.Utilities;
using System;

namespace ServerComponent.Worker.DiApi.Control
{
    [Obsolete("Not complete")]
    internal class DTOJsonConverter : JsonConverter
    {
        /// <summary>
        /// Full names are computed once, so CanConvert and ReadJson compare strings; the interface
        /// is matched by a literal name instead.
        /// </summary>
        private static readonly string SAP_FULLNAME = typeof(SapDocument).FullName;
        private static readonly string SAPORDER_FULLNAME = typeof(SApOrderDocument).FullName;

        public override bool CanConvert(Type objectType)
        {
            if (objectType.FullName == SAP_FULLNAME || objectType.FullName == SAPORDER_FULLNAME || objectType.FullName == "Common.Model.ISapDocument")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loading the whole object first lets fields such as ObjectType be inspected before a
            // target is chosen.
            JObject jsonObject = JObject.Load(reader);

            if (objectType.FullName == SAP_FULLNAME)
            {
                return PopulateNew(jsonObject, new SapDocument(), serializer);
            }
            else if (objectType.FullName == SAPORDER_FULLNAME)
            {
                return PopulateNew(jsonObject, new SApOrderDocument(), serializer);
            }
            else if (objectType.FullName == "Common.Model.ISapDocument" && FieldExists("ObjectType", jsonObject) )
            {
                // For example, ObjectType SALESORDER yields SApOrderDocument, and any other value
                // yields SapDocument.
                if(jsonObject["ObjectType"].ToObject<ObjectType>() == ObjectType.SALESORDER)
                {
                    return new SApOrderDocument();
                }
                else
                {
                    return new SapDocument();
                }
            }

            // Reached for an interface request whose JSON lacks ObjectType, or for any other type.
            throw new NotSupportedException(string.Format("Type {0} unexpected.", objectType));
        }

        /// <summary>
        /// With false here, Newtonsoft does not call WriteJson, so output uses the default
        /// contract.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }

        private static object PopulateNew(JObject jsonObject, object target, JsonSerializer serializer)
        {
            // A new reader over the loaded JObject lets Populate fill the given instance with the
            // same serializer settings.
            using (JsonReader objectReader = jsonObject.CreateReader())
            {
                serializer.Populate(objectReader, target);
            }
            return target;
        }

        private bool FieldExists(string fieldName, JObject jObject)
        {
            // The JObject indexer returns null only for an absent key, so a property holding JSON
            // null still counts as present.
            return jObject[fieldName] != null;
        }
    }
}
