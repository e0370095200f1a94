/*
 * Describes one column of a SQL result: its column name, caption, SqlColumnFormatType, a Sum flag
 * and a GoldenArrowType string. The values come either from the constructor or from the
 * properties.
 */
namespace Common.Model
{
    public class SqlColumnFormat
    {
        public string ColName { get; set; }
        public string Caption { get; set; }
        public SqlColumnFormatType Type { get; set; }
        public bool Sum { get; set; }
        public string GoldenArrowType { get; set; }

        public SqlColumnFormat(string colName, string caption, SqlColumnFormatType type, bool sum, string goldenArrowType)
        {
            ColName = colName;
            Caption = caption;
            Type = type;
            Sum = sum;
            GoldenArrowType = goldenArrowType;
        }

        public SqlColumnFormat()
        {
        }
    }
}
