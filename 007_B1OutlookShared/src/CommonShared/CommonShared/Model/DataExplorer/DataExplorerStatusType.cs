/*
 * Two status filter sets: AllOpenClose (1) and OpenWonLost (2).
 */
namespace Common.Model.DataExplorer
{
    public enum DataExplorerStatusType
    {
        AllOpenClose    = 1,
        OpenWonLost
    }
}
