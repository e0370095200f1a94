/*
 * Copies an exception's public details, its Data entries and its chain of inner exceptions into a
 * plain object graph that XmlSerializer can write. The constructor walks the chain recursively
 * through SetValues. SerializeExceptionToXml turns the result into an XML fragment rooted at
 * <Exception>, with no XML declaration and no namespace attributes.
 */
namespace Elderix.Utilities.v45.Diagnostics
{
    using System;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "Exception")]
    [Serializable]
    public class SerializableException
    {
        private DataEntry[] _data;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to read the type back.
        /// </summary>
        public SerializableException() { }

        public SerializableException(Exception exception)
        {
            SetValues(exception);
        }

        public string HelpLink { get; set; }

        public int HResult { get; set; }

        public string Message { get; set; }

        public string Source { get; set; }

        public string StackTrace { get; set; }

        public string Type { get; set; }

        public DataEntry[] Data
        {
            // Returns an empty array when nothing was set, so readers never get null.
            get { return _data ?? new DataEntry[] { }; }
            set { _data = value; }
        }

        public SerializableException InnerException { get; set; }

        public static string SerializeExceptionToXml(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            var serializableException = new SerializableException(exception);
            var xmlSerializer = new XmlSerializer(serializableException.GetType());

            using (var textWriter = new System.IO.StringWriter())
            {

                using (var xmlWriter = System.Xml.XmlWriter.Create(textWriter, new System.Xml.XmlWriterSettings
                {
                    OmitXmlDeclaration = true
                }))
                {
                    var nameSpaces = new XmlSerializerNamespaces();
                    // Mapping the empty prefix to the empty namespace stops the default xsi and
                    // xsd declarations from appearing on the root.
                    nameSpaces.Add(string.Empty, string.Empty);
                    xmlSerializer.Serialize(xmlWriter, serializableException, nameSpaces);
                }

                return textWriter.ToString();
            }
        }
        private void SetValues(Exception exception)
        {
            if (exception == null)
            {
                // A null exception leaves every property at its default.
                return;
            }

            HelpLink = exception.HelpLink;
            HResult = exception.HResult;
            Message = exception.Message;
            Source = exception.Source;
            StackTrace = exception.StackTrace;
            // Stores the full type name, for example System.InvalidOperationException.
            Type = exception.GetType().ToString();
            SetData(exception.Data);
            if (exception.InnerException != null)
            {
                // Recurses once per inner exception, so the XML nests one InnerException element
                // for each level of the chain.
                InnerException = new SerializableException(exception.InnerException);
            }
        }

        private void SetData(System.Collections.ICollection collection)
        {
            // An empty Data collection leaves _data null, which the Data getter turns into an
            // empty array.
            if (collection == null || collection.Count == 0)
            {
                return;
            }

            // Each entry becomes a string pair: the key is converted with ToString, and a null
            // value stays null.
            _data = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<System.Collections.DictionaryEntry>(collection), dictionaryEntry =>
            {
                var dataEntry = new DataEntry();
                dataEntry.Key = dictionaryEntry.Key.ToString();
                dataEntry.Value = dictionaryEntry.Value?.ToString();
                return dataEntry;
            }));
        }

        public class DataEntry
        {

            public string Key { get; set; }

            public string Value { get; set; }
        }
    }
}
