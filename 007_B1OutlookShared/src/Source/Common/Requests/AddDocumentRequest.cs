/*
 * Request to add a document in the named database. The parameterless constructor stamps
 * TransferType, and the two-argument constructor chains to it so that both paths set the same tag.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class AddDocumentRequest : IDocumentRequest
    {
        public TransferDataType TransferType { get; set; }

        public string DatabaseToWorkWith { get; set; }

        /// <summary>
        /// On deserialization the interface-typed document is created as a concrete SapDocument.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<SapDocument>))]
        public ISapDocument TransferObject { get; set; }

        public AddDocumentRequest(string database, ISapDocument transferObject) : this()
        {
            DatabaseToWorkWith = database;
            TransferObject = transferObject;
        }

        public AddDocumentRequest()
        {
            TransferType = TransferDataType.AddDocumentRequest;
        }
    }
}
