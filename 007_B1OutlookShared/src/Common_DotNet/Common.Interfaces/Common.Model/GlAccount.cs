/*
 * Describes one ledger account of a database by code, name, display code and an integer GroupMask.
 * The five-argument constructor copies each value to its property, and the empty one leaves
 * GroupMask zero.
 */
namespace Common.Model
{
    public class GlAccount
    {
        public string AcctCode { get; set; }
        public string AcctName { get; set; }
        public string DisplayCode { get; set; }
        public int GroupMask { get; set; }
        public string Database { get; set; }

        public GlAccount() { }

        public GlAccount(string acctCode, string acctName, string displayCode, int groupMask, string database)
        {
            AcctCode = acctCode;
            AcctName = acctName;
            DisplayCode = displayCode;
            GroupMask = groupMask;
            Database = database;
        }
    }

}
