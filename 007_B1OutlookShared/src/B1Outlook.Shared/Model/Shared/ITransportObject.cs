/*
 * Common shape for objects sent to the server: database, business partner, contact and the lists
 * of user-defined field updates and values.
 */
using System.Collections.Generic;

using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Shared
{
    public interface ITransportObject
    {
        string DataBase { get; set; }
        string CardCode { get; set; }
        string CardName { get; set; }
        int ContactCode { get; set; }

        List<UdfUpdateRequest> UdfUpdateRequests { get; set; }
        List<UdfValue>  UdfValues { get; set; }
    }
}
