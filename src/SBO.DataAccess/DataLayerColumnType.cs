namespace SBO.DataAccess
{
    /// <summary>The kind of value a result column holds.</summary>
    public enum DataLayerColumnType
    {
        String,
        Integer,
        Double,
        DateTime
    }
}
