/*
 * Declares an interface with no members, so implementing it adds no obligations.
 */
namespace Common.Interfaces.Model
{
    public interface IAppointmentModel
    {
    }
}
