/*
 * Writes a joined table on a new line: the join keywords, an optional quoted database prefix, the
 * quoted table name, its alias and, for ON joins, the condition.
 */
using Elderix.TSQLToHANA.Action;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using Elderix.TSQLToHANA.Helpers;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Table
{
    internal class TableSourceJoined : GrammarNode
    {
        private readonly TLzTable _table;

        public TableSourceJoined(TLzTable table)
        {
            _table = table;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            var join = _table.OwnerJoinItem;

            asm.AddSpace();
            asm.NewLine();
            asm.AddToken(JoinHelper.GetJoinStringFromJoinType(join.JoinType));
            asm.AddSpace();

            if (_table.TableAttr.DatabaseNameToken != null)
            {
                var db = _table.TableAttr.DatabaseNameToken.AsPrettyText;
                if (db.StartsWith("[") && db.EndsWith("]") && db.Length > 2) db = db.Substring(1, db.Length - 2);

                asm.Add(@"""" + db + @""".");
            }

            var schema = _table.TableAttr.SchemaNameToken;
            asm.Add(new Identifier(_table.TableName));
            if (!string.IsNullOrEmpty(_table.TableAlias))
            {
                asm.AddSpace();
                asm.Add(_table.TableAlias.Replace("[", "\"").Replace("]", "\""));
            }

            // Indentation is raised only around the ON condition and lowered before End, so any
            // new line inside the condition sits one level deeper than the joined table.
            asm.IncreaseIndentation();

            // Joins with any other qualifier type get no condition.
            if (join.JoinQualType == TSelectJoinQual.jqOn)
            {
                asm.AddSpace();
                asm.AddToken("ON");
                asm.AddSpace();
                asm.Add(new Expression(join.JoinQual));
            }

            asm.DecreaseIndentation();
            asm.End(this);
        }
    }
}
