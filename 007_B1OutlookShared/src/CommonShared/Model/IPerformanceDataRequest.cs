/*
 * Extends a single-database request with a business partner type, a card code and a list of
 * permissions.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public interface IPerformanceDataRequest : ISingleDatabaseRequest
    {
        BusinessPartnerType BusinessPartnerType { get; set; }

        string CardCode { get; set; }

        List<Permissions> Permissions { get; set; }

    }
}
