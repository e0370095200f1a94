/*
 * Request contract pairing a database name with a user identification object.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IMyOpenObjectsRequest
    {
        string DatabaseToWorkWith { get; set; }
        IUserIdentificationObject UserIdentificationObject { get; set; }
    }
}
