namespace SBO.DataAccess.Hana
{
    /// <summary>The conversion a HANA data layer is set up with. With either value T-SQL is converted before it runs.</summary>
    public enum QueryConversion
    {
        AlwaysFirst,
        Upper
    }
}
