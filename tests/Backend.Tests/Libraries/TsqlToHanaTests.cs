/*
 * Runs T-SQL strings through Converter.ConvertToHANA and compares each result with an exact
 * expected HANA string. Most calls go through the Hana helper. One call uses the one-argument
 * overload instead. The expectations cover identifier quoting, three-part name shortening,
 * function renames, join keywords, union bracketing, DUMMY for FROM-less selects, DECLARE/SET
 * blocks, placeholder passthrough and the parse-failure exception. Because Assert.Equal compares
 * strings exactly, the double and trailing spaces in the expected text are part of what is
 * asserted.
 */
using System;
using Elderix.TSQLToHANA;
using Xunit;

namespace Backend.Tests.Libraries
{
    // T-SQL that the controllers write, converted to HANA SQL by 003 over the
    // gudusoft.gsqlparser stand-in (ScriptDom).
    public class TsqlToHanaTests
    {
        /// <summary>
        /// Passes false as the second argument. With false, every expected output in this class
        /// stays on one line. The one-argument call in the first test instead puts an
        /// Environment.NewLine before its INNER JOIN.
        /// </summary>
        private static string Hana(string tsql)
        {
            return Converter.ConvertToHANA(tsql, false);
        }

        /// <summary>
        /// Three-part names such as [SBODEMO].dbo.OCLG lose the middle part and become
        /// "SBODEMO"."OCLG". Column names are double-quoted, while table aliases stay bare and keep
        /// their written case (t2 stays lowercase). ISNULL becomes IFNULL, JOIN becomes INNER JOIN,
        /// and LEFT JOIN becomes LEFT OUTER JOIN. WITH (NOLOCK) is dropped, the quoted alias
        /// 'EmployeeName' becomes an identifier, and 1=1 gains spaces.
        /// </summary>
        [Fact]
        public void NamesJoinsTopAndIsNullAreRewritten()
        {
            // ChooseFromListController.GetDataActivity
            var tsql = "SELECT TOP 100 T0.ClgCode, T1.CardName, ISNULL(T0.AttendEmpl,-1) AS Employee, ISNULL(t2.lastName,'') AS 'EmployeeName'\n" +
                       "FROM [SBODEMO].dbo.OCLG T0\n" +
                       "JOIN [SBODEMO].dbo.OCRD T1 ON (T0.CardCode = T1.CardCode)\n" +
                       "LEFT JOIN [SBODEMO].dbo.OHEM T2 WITH (NOLOCK) ON T0.AttendEmpl = T2.empID\n" +
                       "WHERE 1=1 AND T0.inactive = 'N' ORDER BY T0.ClgCode DESC";

            // @Code parameters pass through unchanged in both WHERE clauses.
            Assert.Equal(
                "SELECT TOP 100 T0.\"ClgCode\", T1.\"CardName\", IFNULL(T0.\"AttendEmpl\", -1) AS \"Employee\", IFNULL(t2.\"lastName\", '') AS \"EmployeeName\" " +
                "FROM \"SBODEMO\".\"OCLG\" T0 INNER JOIN \"SBODEMO\".\"OCRD\" T1 ON (T0.\"CardCode\" = T1.\"CardCode\") " +
                "LEFT OUTER JOIN \"SBODEMO\".\"OHEM\" T2 ON T0.\"AttendEmpl\" = T2.\"empID\" " +
                "WHERE 1 = 1 AND T0.\"inactive\" = 'N' ORDER BY T0.\"ClgCode\" DESC",
                Hana(tsql));

            // TrackingRequestController: a user table; the default (formatted) output breaks lines
            Assert.Equal(
                "SELECT T0.\"U_BOY_ACTIVITY\" FROM \"SBODEMO\".\"@BOY_F3_TRACK\" T0 " + Environment.NewLine +
                "INNER JOIN \"SBODEMO\".\"OCLG\" T1 ON T0.\"U_BOY_ACTIVITY\" = T1.\"ClgCode\" WHERE T0.\"Code\" = @Code",
                Converter.ConvertToHANA("SELECT T0.U_BOY_ACTIVITY FROM [SBODEMO].dbo.[@BOY_F3_TRACK] T0 JOIN [SBODEMO].dbo.[OCLG] T1 ON T0.U_BOY_ACTIVITY = T1.ClgCode WHERE T0.Code = @Code"));

            // COUNT of a column and of distinct values; a full outer join stays one
            Assert.Equal(
                "SELECT COUNT(T0.\"CardCode\"), COUNT(DISTINCT T0.\"CardType\") FROM \"SBODEMO\".\"OCRD\" T0 FULL OUTER JOIN \"SBODEMO\".\"OCPR\" T1 ON T0.\"CardCode\" = T1.\"CardCode\"",
                Hana("SELECT COUNT(T0.CardCode), COUNT(DISTINCT T0.CardType) FROM [SBODEMO].dbo.OCRD T0 FULL OUTER JOIN [SBODEMO].dbo.OCPR T1 ON T0.CardCode = T1.CardCode"));
        }

        /// <summary>
        /// DATEADD(dd, n, x) becomes ADD_DAYS(x, n), which moves the amount after the date.
        /// GETDATE() becomes NOW(), and lowercase and/or come out uppercase. The expected text has
        /// three spaces before OR and two trailing spaces, and both are asserted.
        /// </summary>
        [Fact]
        public void DateFunctionsBecomeHanaFunctions()
        {
            // AbsenceController
            Assert.Equal(
                "SELECT T0.\"line\" AS \"LineId\" FROM \"SBODEMO\".\"HEM1\" T0 WHERE T0.\"fromDate\" BETWEEN NOW() AND ADD_DAYS(NOW(), 7)   " +
                "OR T0.\"fromDate\" BETWEEN ADD_DAYS(NOW(), -4) AND NOW()  ",
                Hana("SELECT T0.line AS LineId FROM [SBODEMO].dbo.HEM1 T0 WHERE T0.fromDate BETWEEN GETDATE() and DATEADD(dd, 7, GETDATE()) " +
                     "or T0.fromDate BETWEEN DATEADD(dd, -4, GETDATE()) and GETDATE()"));
            // The unit picks the function: month gives ADD_MONTHS and year gives ADD_YEARS, each
            // with the same argument swap. DATEDIFF(day, a, b) becomes DAYS_BETWEEN(a, b) and
            // keeps the operand order.
            Assert.Equal(
                "SELECT ADD_MONTHS(T0.\"DocDate\", 1), ADD_YEARS(NOW(), -1), DAYS_BETWEEN(T0.\"DocDate\", NOW()) FROM \"SBODEMO\".\"OINV\" T0",
                Hana("SELECT DATEADD(month, 1, T0.DocDate), DATEADD(year, -1, GETDATE()), DATEDIFF(day, T0.DocDate, GETDATE()) FROM [SBODEMO].dbo.OINV T0"));
        }

        [Fact]
        public void ConcatenationCastCaseAndPredicatesAreRewritten()
        {
            // ChooseFromListController search and BusinessPartnerMatchController
            Assert.Equal(
                "SELECT TOP 100 DISTINCT T0.\"CardCode\", CAST(T0.\"Free_Text\" AS NVARCHAR(4000)) AS \"Remarks\", " +
                "CASE WHEN T0.\"CardType\" <> 'S' THEN (SELECT COUNT(*) FROM \"SBODEMO\".\"OQUT\" TS0 WHERE TS0.\"CardCode\" = T0.\"CardCode\") ELSE 0 END AS \"OpenSalesQuotation\" " +
                "FROM \"SBODEMO\".\"OCRD\" T0 WHERE (UPPER(T0.\"CardName\") LIKE UPPER('%' || @SearchTerm || '%') OR CAST(T0.\"DocEntry\" AS NVARCHAR(20)) = @SearchTerm) " +
                "AND T0.\"CardType\" IN ('C','L')  AND T0.\"CardCode\" NOT IN (SELECT \"U_BOY_BPCODE\" FROM \"SBODEMO\".\"@BOY_F3_TRACK\") " +
                "AND EXISTS (SELECT 1 FROM \"SBODEMO\".\"OCPR\" T1 WHERE T1.\"CardCode\" = T0.\"CardCode\") AND T0.\"validFor\" IS NOT NULL  AND T0.\"Balance\" + 1 > 0",
                Hana("SELECT DISTINCT TOP 100 T0.CardCode, CAST(T0.Free_Text AS NVARCHAR(4000)) AS Remarks, " +
                     "CASE WHEN T0.CardType <> 'S' THEN (SELECT COUNT(*) FROM [SBODEMO].dbo.OQUT TS0 WHERE TS0.CardCode = T0.CardCode) ELSE 0 END AS OpenSalesQuotation " +
                     "FROM [SBODEMO].dbo.OCRD T0 WHERE (UPPER(T0.CardName) LIKE UPPER('%'+@SearchTerm+'%') OR CAST(T0.DocEntry AS NVARCHAR(20)) = @SearchTerm) " +
                     "AND T0.CardType IN ('C', 'L') AND T0.CardCode NOT IN (SELECT U_BOY_BPCODE FROM [SBODEMO].dbo.[@BOY_F3_TRACK]) " +
                     "AND EXISTS (SELECT 1 FROM [SBODEMO].dbo.OCPR T1 WHERE T1.CardCode = T0.CardCode) AND T0.validFor IS NOT NULL AND T0.Balance + 1 > 0"));

            // A custom SQL report that rounds
            Assert.Equal(
                "SELECT CAST(T0.\"Balance\" AS DECIMAL(19,2)) AS \"Balance\", CAST(T0.\"Balance\" AS DECIMAL(19)) AS \"Rounded\" FROM \"SBODEMO\".\"OCRD\" T0",
                Hana("SELECT CAST(T0.Balance AS DECIMAL(19, 2)) AS Balance, CAST(T0.Balance AS NUMERIC(19)) AS Rounded FROM [SBODEMO].dbo.OCRD T0"));
        }

        /// <summary>
        /// The whole UNION ALL comes back wrapped in parentheses with a trailing space. The first
        /// branch has no FROM, so it gains FROM DUMMY followed by two spaces. The unqualified
        /// CardCode in the second branch is quoted like qualified columns.
        /// </summary>
        [Fact]
        public void UnionAllIsBracketedAndSelectWithoutFromReadsDummy()
        {
            // OpenObjectRequestController
            Assert.Equal(
                "(SELECT NULL AS \"EmailTracked\", -999 AS \"ObjType\", 0.0 AS \"Amount\" FROM DUMMY  UNION ALL " +
                "SELECT 0 AS \"EmailTracked\", T0.\"ObjType\" AS \"ObjType\", CASE WHEN T0.\"DocTotalFC\" <> 0 THEN T0.\"DocTotalFC\" ELSE T0.\"DocTotal\" END AS \"Amount\" " +
                "FROM \"SBODEMO\".\"OQUT\" T0 INNER JOIN \"SBODEMO\".\"OSLP\" T1 ON T0.\"SlpCode\" = T1.\"SlpCode\" WHERE \"CardCode\" = @CardCode AND T0.\"DocStatus\" = 'O') ",
                Hana("SELECT NULL AS EmailTracked, -999 AS ObjType, 0.0 AS Amount " +
                     "UNION ALL SELECT 0 AS EmailTracked, T0.ObjType AS ObjType, CASE WHEN T0.DocTotalFC <> 0 THEN T0.DocTotalFC ELSE T0.DocTotal END AS Amount " +
                     "FROM [SBODEMO].dbo.OQUT T0 JOIN [SBODEMO].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode WHERE CardCode = @CardCode AND T0.DocStatus = 'O'"));
        }

        /// <summary>
        /// The bracketed column list becomes double-quoted names. The spaces around the VALUES
        /// parameters survive as written.
        /// </summary>
        [Fact]
        public void InsertUpdateAndDeleteKeepTheirParameters()
        {
            // TrackingRequestController, LinkedInIdController
            Assert.Equal(
                "INSERT INTO \"SBODEMO\".\"@BOY_F3_TRACK\" (\"Code\", \"Name\", \"U_BOY_TRACKEDDATE\") VALUES ( @Code, @Name, @TrackedDate )",
                Hana("INSERT INTO [SBODEMO].dbo.[@BOY_F3_TRACK] ( [Code], [Name], [U_BOY_TRACKEDDATE]) VALUES ( @Code, @Name, @TrackedDate )"));
            // Unqualified columns are quoted on both sides of SET and in WHERE.
            Assert.Equal(
                "UPDATE \"SBODEMO\".\"OCPR\" SET \"U_BOY_LINKEDIN\" = @LinkedInId WHERE \"CntctCode\" = @CntctCode AND \"CardCode\" = @CardCode",
                Hana("UPDATE [SBODEMO].dbo.OCPR SET U_BOY_LINKEDIN = @LinkedInId WHERE CntctCode = @CntctCode AND CardCode = @CardCode"));
            // The input's trailing space does not reach the output.
            Assert.Equal(
                "DELETE FROM \"SBODEMO\".\"@BOY_F3_TRACK\" WHERE \"U_BOY_EMAILGUID\" = @Guid",
                Hana("DELETE FROM [SBODEMO].dbo.[@BOY_F3_TRACK] WHERE U_BOY_EMAILGUID = @Guid "));
        }

        /// <summary>
        /// The DECLARE and its following SET merge into one DECLARE with a default. The statements
        /// are wrapped in DO BEGIN … END, with Environment.NewLine after BEGIN and before END, so
        /// the expected text follows the platform's line ending. In the next assertion, IF EXISTS …
        /// SELECT ELSE SELECT becomes a single SELECT CASE WHEN EXISTS. In it,
        /// INFORMATION_SCHEMA.TABLES becomes "TABLES", each bare SELECT reads DUMMY, and the outer
        /// query reads Dummy.
        /// </summary>
        [Fact]
        public void DeclareSetAndIfBecomeHanaBlocks()
        {
            Assert.Equal(
                "DO BEGIN" + Environment.NewLine +
                "DECLARE Code NVARCHAR(50) = 'C1';SELECT T0.\"CardName\" FROM \"SBODEMO\".\"OCRD\" T0 WHERE T0.\"CardCode\" = @Code;" + Environment.NewLine +
                "END",
                Hana("DECLARE @Code NVARCHAR(50); SET @Code = 'C1'; SELECT T0.CardName FROM [SBODEMO].dbo.OCRD T0 WHERE T0.CardCode = @Code"));

            // DatabaseInformationHelper
            Assert.Equal(
                "SELECT CASE WHEN EXISTS (SELECT 1 FROM \"TABLES\" WHERE \"TABLE_NAME\" = 'CINF') THEN (SELECT 'Y' FROM DUMMY )  ELSE (SELECT 'N' FROM DUMMY ) END FROM Dummy",
                Hana(" IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='CINF') SELECT 'Y' ELSE SELECT 'N' "));
        }

        [Fact]
        public void PlaceholdersPassThrough()
        {
            // Curly-brace tokens stay unquoted, even in the table position after the schema, where
            // dbo is still dropped. Braces inside a string literal are left as they are.
            Assert.Equal(
                "SELECT {Fields} FROM \"SBODEMO\".{Table} T0 WHERE T0.\"CardCode\" = {CardCode} AND T0.\"Name\" = '{not a placeholder}'",
                Hana("SELECT {Fields} FROM [SBODEMO].dbo.{Table} T0 WHERE T0.CardCode = {CardCode} AND T0.Name = '{not a placeholder}'"));
        }

        [Fact]
        public void UnparsableSqlRaisesTheConvertersError()
        {
            // Assert.Throws matches only the exact type System.Exception, not subclasses. The
            // input ends at WHERE with no condition.
            var error = Assert.Throws<Exception>(() => Hana("SELECT T0.CardCode FROM [SBODEMO].dbo.OCRD T0 WHERE"));

            // Only the prefix is checked, so the parser's detail text after it may vary.
            Assert.StartsWith("SQL could not be parsed: ", error.Message);
        }
    }
}
