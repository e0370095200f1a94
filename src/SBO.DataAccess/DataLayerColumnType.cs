namespace SBO.DataAccess
{
    /// <summary>The kind of value a result column holds (numbered like Common.Model.SqlColumnFormatType, which callers cast it to).</summary>
    public enum DataLayerColumnType
    {
        String = 1,
        Integer = 2,
        Double = 3,
        DateTime = 4
    }
}
