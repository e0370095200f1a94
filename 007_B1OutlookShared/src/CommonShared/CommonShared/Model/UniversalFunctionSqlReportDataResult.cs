/*
 * SQL report data outcomes: Ok (0), four failures (1 to 4) and Unknown (99). The second group of
 * names are aliases, e.g. SqlError equals ReportSqlFailed (2).
 */
namespace Common.Model
{
    public enum UniversalFunctionSqlReportDataResult
    {
        Ok = 0,
        ReportCodeNotFound = 1,
        ReportSqlFailed = 2,
        TooMuchData = 3,
        NoPermission = 4,
        Unknown = 99,
        Success = Ok,
        SqlReportNotFound = ReportCodeNotFound,
        SqlError = ReportSqlFailed,
        SqlReportReturnReportToLarge = TooMuchData,
        SqlReportNoPermission = NoPermission,
        InternalError = Unknown,
    }
}
