/*
 * Describes one available SQL report: its code, display name and layout type. The parameterless
 * constructor leaves the strings null and the layout type at its default enum value.
 */
namespace Common.Model
{
    public class UniversalFunctionSqlReportAvailableEntry
    {
        public UniversalFunctionSqlReportAvailableEntry(string reportCode, string reportName, UniversalFunctionSqlReportLayoutType reportLayoutType)
        {
            ReportCode = reportCode;
            ReportName = reportName;
            ReportLayoutType = reportLayoutType;
        }

        public UniversalFunctionSqlReportAvailableEntry()
        {
        }

        public string ReportCode { get; set; }

        public string ReportName { get; set; }

        public UniversalFunctionSqlReportLayoutType ReportLayoutType { get; set; }
    }
}
