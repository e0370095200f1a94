/*
 * Writes a table name as a quoted identifier followed by its alias, if any, with the alias's
 * square brackets turned into double quotes, so [t] gives "t". No database or join part is
 * written.
 */
using Elderix.TSQLToHANA.Action;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using Elderix.TSQLToHANA.Helpers;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Table
{
    internal class TableSourceDatabase : GrammarNode
    {
        private readonly TLzTable _table;

        public TableSourceDatabase(TLzTable table)
        {
            _table = table;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Add(new Identifier(_table.TableName));
            if (string.IsNullOrEmpty(_table.TableAlias)) return;

            asm.AddSpace();
            asm.Add(_table.TableAlias.Replace("[", "\"").Replace("]", "\""));
        }
    }
}
