/*
 * Grid or chart layout for an SQL report, serialized to XML as "1" or "2".
 */
namespace B1Outlook.Shared.Model.Shared
{
    using System.Xml.Serialization;
    public enum UniversalFunctionSqlReportLayoutType
    {
        [XmlEnum("1")]
        Grid = 1,
        [XmlEnum("2")]
        Chart = 2,
    }
}
