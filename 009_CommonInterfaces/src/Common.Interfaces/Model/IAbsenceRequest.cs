/*
 * A single-database request whose settable TransportObject carries the absence information.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IAbsenceRequest : ISingleDatabaseRequest
    {
        IAbsenceInformation TransportObject { get; set; }
    }
}
