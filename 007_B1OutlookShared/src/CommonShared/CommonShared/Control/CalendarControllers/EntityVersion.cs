/*
 * Pairs an entity ID with a version value, both set once in the constructor and read-only
 * afterwards.
 */
using Common.Interfaces.Control.CalendarControllers;

namespace Common.Control.CalendarControllers
{
    public class EntityVersion<TEntityId, TVersion> : IEntityVersion<TEntityId, TVersion>
    {
        public TEntityId Id      { get; }
        public TVersion  Version { get; }

        public EntityVersion(TEntityId id, TVersion version) {
            this.Id      = id;
            this.Version = version;
        }
    }
}
