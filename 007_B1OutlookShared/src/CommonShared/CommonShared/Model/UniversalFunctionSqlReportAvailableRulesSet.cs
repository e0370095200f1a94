/*
 * SQL report rule sets. The first three serialize to XML as the strings 1 to 3, while Pure and the
 * members after it serialize by name.
 */
using System.Xml.Serialization;
namespace Common.Model
{
    public enum UniversalFunctionSqlReportAvailableRulesSet
    {
        [XmlEnum("1")]
        ReportsForCustomerAndLeads = 1,
        [XmlEnum("2")]
        ReportsForSupplier = 2,
        [XmlEnum("3")]
        ReportsForMyData = 3,
        Pure = 4,
        DoesNotContainExecuteVariables = 5,
        PreparedForUsingExecuteVariables = 6,
    }
}
