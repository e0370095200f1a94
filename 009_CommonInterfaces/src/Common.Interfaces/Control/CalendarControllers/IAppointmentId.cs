/*
 * Declares no members, so it acts only as a type marker.
 */
namespace Common.Interfaces.Control.CalendarControllers
{
    public interface IAppointmentId
    {
    }
}
