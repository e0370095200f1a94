namespace Common.Model.DataExplorer
{
    public enum StatusEnum
    {
        All = 0,
        Open,
        Closed,
        Won,
        Lost
    }
}
