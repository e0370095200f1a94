/*
 * Production order states 1 to 4; Plannned is an alias of Planned.
 */
namespace Common.Model
{
    public enum ProductionOrderStatus
    {
        Planned = 1,
        Released,
        Closed,
        Cancelled,
        Plannned = Planned,
    }
}
