/*
 * Asks one database to set one user-defined field, by alias and type, on a card or contact person.
 */
using Common.Model;
using System;

namespace Common.Interfaces.Model
{
    public interface IUdfUpdateRequest : ISingleDatabaseRequest
    {
        string CardCode { get; set; }

        int ContactPersonCode { get; set; }

        UdfType Type { get; set; }

        string Alias { get; set; }

        object Value { get; set; }
    }
}
