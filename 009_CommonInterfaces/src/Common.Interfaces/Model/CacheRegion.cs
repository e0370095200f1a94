namespace Common.Interfaces.Model
{
    /// <summary>
    /// The regions of the server's cache; clearing a region drops what it holds.
    /// </summary>
    public enum CacheRegion
    {
        PopupWindowsDatasource,
        Udf,
        ValidValues,
        ActivityTypes,
        TenMinutes,
        ThirtyMinutes
    }
}
