/*
 * Has no zero member, so default(ExitCode) matches neither named value.
 */
namespace B1ClientConnector.Shared.Model
{
    public enum ExitCode
    {
        DatabaseAvailable = 1,
        DatabaseNotAvailable = 2
    }
}
