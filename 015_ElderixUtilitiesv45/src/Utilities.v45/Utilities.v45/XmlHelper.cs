/*
 * Flattens an XML document into name and value pairs taken from its leaf elements. Either a
 * NameValueCollection or a separator-joined "name=value" string is returned.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace Elderix.Utilities.v45
{
    public static class XmlHelper
    {
        public static NameValueCollection FlattenXmlAsNameValueCollection(string xml)
        {
            var xElement = XElement.Parse(xml);

            // Descendants excludes the root, so "<a>1</a>" alone gives an empty result. Only
            // elements with no child elements are kept. Names lose their namespace and attributes
            // are ignored.
            var elements = xElement.Descendants().Where(x => !x.HasElements)
                                   .Select(x => new {Name = x.Name.LocalName, x.Value});

            var nameValueCollection = new NameValueCollection();

            foreach (var element in elements)
            {
                // Repeated names add values under one key. For <r><a>1</a><b><a>2</a></b></r>, key
                // a holds 1 and 2, and element b is skipped because it has a child.
                nameValueCollection.Add(element.Name, element.Value);
            }

            return nameValueCollection;
        }

        public static string FlattenXmlAsString(string xml, string separator = "\n")
        {
            var keyValuePairs = FlattenXmlAsNameValueCollection(xml);

            // Each value of a repeated key gets its own pair, so the example above becomes
            // "a=1\na=2", in the order the keys were first added.
            var keyValueStrings = keyValuePairs.AllKeys.SelectMany(key => keyValuePairs.GetValues(key), (key, value) => string.Format("{0}={1}", key, value)).ToArray();

            return string.Join(separator, keyValueStrings);
        }
    }
}
