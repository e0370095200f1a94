/*
 * Status filters from All (0) to Lost (4); each Only* name is an alias of its plain member.
 */
namespace Common.Model.DataExplorer
{
    public enum StatusEnum
    {
        All = 0,
        Open,
        Closed,
        Won,
        Lost,
        OnlyOpened = Open,
        OnlyClosed = Closed,
        OnlyWon = Won,
        OnlyLost = Lost,
    }
}
