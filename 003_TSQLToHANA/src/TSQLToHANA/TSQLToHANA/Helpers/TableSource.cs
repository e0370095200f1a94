/*
 * Renders a FROM list. Plain tables go to TableSourceObjectNameToken, which also handles joined
 * plain tables. Every other table kind must be a select subquery, which is written in parentheses,
 * preceded by its join keywords and followed by its alias and ON condition.
 */
using Elderix.TSQLToHANA.Action;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using Elderix.TSQLToHANA.Table;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Helpers
{
    internal class TableSource : GrammarNode
    {
        private readonly TLzTableList _table;

        public TableSource(TLzTableList table)
        {
            _table = table;
        }

        public override void Assembly(Assembler asm)
        {
            var i = 0;
            foreach (TLzTable table in _table)
                if (table.TableType != TLzTableType.pftTable)
                {
                    var oj = table.OwnerJoinItem;
                    if (oj != null)
                    {
                        asm.AddSpace();
                        asm.AddToken(JoinHelper.GetJoinStringFromJoinType(oj.JoinType));
                        asm.AddSpace();
                    }

                    if (table.SubQuery is TSelectSqlStatement)
                    {
                        asm.Add("(");
                        asm.Add(new SelectClause(table.SubQuery as TSelectSqlStatement));
                        asm.Add(")");
                        // Square brackets in the alias are swapped for double quotes, so [s]
                        // becomes "s". An alias without brackets is written as is.
                        if (!string.IsNullOrEmpty(table.TableAlias))
                        {
                            asm.AddSpace();
                            asm.Add(table.TableAlias.Replace("[", "\"").Replace("]", "\""));
                        }
                    }
                    else
                    {
                        throw new System.Exception("Unknown SubQuery: " + table.SubQuery);
                    }

                    // Only ON qualifiers are written; a join with another qualifier type gets no
                    // condition here.
                    if (oj != null && oj.JoinQualType == TSelectJoinQual.jqOn)
                    {
                        asm.AddSpace();
                        asm.AddToken("ON");
                        asm.AddSpace();
                        asm.Add(new Expression(oj.JoinQual));
                    }
                    i++;
                }
                else
                {
                    if (table.TableAttr.ServerNameToken != null)
                        throw new System.Exception("Does not support ServerNameToken yet");

                    if (table.TableAttr.ObjectNameToken != null) asm.Add(new TableSourceObjectNameToken(table));

                    // The comma and new line are written only when the table has owner join data
                    // and is not the last entry in the list. i counts tables of both kinds so that
                    // the last-entry test holds.
                    if (table.OwnerJoin != null && table.OwnerJoinItem != null && i != _table.Count() - 1)
                    {
                        asm.AddToken(",");
                        asm.AddSpace();
                        asm.NewLine();
                    }
                    i++;
                }
        }
    }
}
