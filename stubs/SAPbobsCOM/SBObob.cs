// Stand-in for SAP's DI API (SAPbobsCOM), in memory: the bridge object and its recordset. A permission query
// reads the user's permission from the company database (USR3, per user and permission id) and gives it as the
// number its callers take (3 full, 1 read only, 6 none); a permission the company holds no row for gives no row.
using System.Collections.Generic;

namespace SAPbobsCOM
{
    public class SBObob
    {
        private readonly Company _company;

        internal SBObob(Company company)
        {
            _company = company;
        }

        public Recordset GetSystemPermission(string userName, string permissionId)
        {
            var permission = _company.ReadValue("SELECT CASE T0.\"Permission\" WHEN 'F' THEN 3 WHEN 'R' THEN 1 WHEN 'N' THEN 6 END " +
                "FROM \"USR3\" T0 JOIN \"OUSR\" T1 ON T1.\"USERID\" = T0.\"UserLink\" WHERE T1.\"USER_CODE\" = ? AND T0.\"PermId\" = ?",
                userName, permissionId);
            return new Recordset(new Dictionary<string, object> { { "Permission", permission } });
        }
    }

    public interface IRecordset
    {
        Fields Fields { get; }
    }

    // The current row's values by column; at the end (no rows) each column's value is null.
    public class Recordset : IRecordset
    {
        private readonly Dictionary<string, object> _row;

        internal Recordset(Dictionary<string, object> row)
        {
            _row = row;
        }

        public Fields Fields => new Fields(_row, true);
    }
}
