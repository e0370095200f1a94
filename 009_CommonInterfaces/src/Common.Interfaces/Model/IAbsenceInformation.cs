/*
 * Declares no members, so it acts only as a type marker.
 */
namespace Common.Interfaces.Model
{
    public interface IAbsenceInformation
    {
    }
}
