// Stand-in for SAP's DI API (SAPbobsCOM), in memory: the bridge object and its recordset. The stand-in's
// company holds no user permissions, so a permission query gives a recordset without rows.
using System.Collections.Generic;

namespace SAPbobsCOM
{
    public class SBObob
    {
        internal SBObob()
        {
        }

        public Recordset GetSystemPermission(string userName, string permissionId)
        {
            return new Recordset(new Dictionary<string, object> { { "Permission", null } });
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
