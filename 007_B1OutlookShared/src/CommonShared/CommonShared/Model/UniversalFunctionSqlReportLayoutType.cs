/*
 * Grid (1) or Chart (2) report layout, serialized to XML as 1 and 2.
 */
using System.Xml.Serialization;
namespace Common.Model
{
    public enum UniversalFunctionSqlReportLayoutType
    {
        [XmlEnum("1")]
        Grid = 1,
        [XmlEnum("2")]
        Chart = 2
    }
}
