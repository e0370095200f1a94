/*
 * Exposes an entity's Id and Version as read-only, generic-typed properties.
 */
namespace Common.Interfaces.Control.CalendarControllers
{
    public interface IEntityVersion<TEntityId, TVersion>
    {
        TEntityId Id { get; }
        TVersion Version { get; }
    }
}
