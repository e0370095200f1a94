/*
 * Serializes an object to an XML string with XmlSerializer. It uses the instance's runtime type so
 * that derived types write their own members, and it falls back to T when the instance is null.
 */
using System.IO;
using System.Xml.Serialization;

namespace Elderix.Utilities.Serialization
{
    public static class XmlSerializationHelper
    {
        public static string ToXml<T>(T instance)
        {
            var serializer = new XmlSerializer(instance?.GetType() ?? typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, instance);
                return writer.ToString();
            }
        }
    }
}
