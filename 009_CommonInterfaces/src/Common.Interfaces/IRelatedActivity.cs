/*
 * Exposes an activity's numeric code and a flag marking it as new.
 */
namespace Common.Interfaces
{
    public interface IRelatedActivity
    {
        int ActivityCode { get; set; }
        bool New { get; set; }
    }
}
