/*
 * Extends ISingleDatabaseRequest; AddContactPersonController reads the database from
 * ContactPersonTransportObject instead.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface INewContactRequest : ISingleDatabaseRequest
    {
        IContactPersonTransportObject ContactPersonTransportObject { get; set; }
    }
}
