/*
 * Returns one document through an interface-typed property. The attribute lets Json.NET rebuild it
 * through ConcreteTypeConverter with SapDocument as the concrete class. Unlike the request types,
 * it carries no TransferType.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class GetDocumentResponse
    {
        [JsonConverter(typeof(ConcreteTypeConverter<SapDocument>))]
        public ISapDocument TransportObject { get; set; }

        public GetDocumentResponse(ISapDocument transportObject)
        {
            TransportObject = transportObject;
        }

        public GetDocumentResponse()
        { }
    }
}
