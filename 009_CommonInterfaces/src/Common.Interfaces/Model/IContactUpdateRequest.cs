/*
 * Extends ISingleDatabaseRequest with one contact person transport object to update.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IContactUpdateRequest : ISingleDatabaseRequest
    {
        IContactPersonTransportObject ContactPersonTransportObject { get; set; }
    }
}
