namespace SBO.DataAccess.Hana
{
    /// <summary>How a HANA data layer converts T-SQL (QueryConversion.AlwaysFirst when not given).</summary>
    public class QueryOption
    {
        public QueryOption()
            : this(QueryConversion.AlwaysFirst)
        {
        }

        public QueryOption(QueryConversion conversion)
        {
            Conversion = conversion;
        }

        public QueryConversion Conversion { get; }
    }
}
