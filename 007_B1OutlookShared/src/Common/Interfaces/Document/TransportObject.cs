/*
 * Describes an object passed between layers. It names a database, a card code and name, a contact
 * code, and lists of UDF update requests and values.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public interface ITransportObject
    {
        string Database { get; set; }
        string CardCode { get; set; }
        string CardName { get; set; }
        int ContactCode { get; set; }
        List<UdfUpdateRequest> UdfUpdateRequests { get; set; }
        List<UdfValue> UdfValues { get; set; }
    }
}
