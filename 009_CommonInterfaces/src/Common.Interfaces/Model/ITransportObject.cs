/*
 * Carries the customer data shared by transport objects: database, card code and name, contact,
 * and user-defined-field updates and values.
 */
using System.Collections.Generic;

namespace Common.Interfaces.Model
{
    public interface ITransportObject
    {
        string Database { get; set; }
        string CardCode { get; set; }
        string CardName { get; set; }
        int ContactCode { get; set; }
        List<IUdfUpdateRequest> UdfUpdateRequests { get; set; }
        List<IUdfValue> UdfValues { get; set; }
    }
}
