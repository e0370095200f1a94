/*
 * Writes an UPDATE statement: the keyword, an optional TOP, the table source, and SET with each
 * assignment expression separated by commas. An optional WHERE follows on a new line. The table
 * part and the assignments share one indentation level, while WHERE gets its own.
 */
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using Elderix.TSQLToHANA.Helpers;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class UpdateClause : GrammarNode
    {
        readonly TUpdateSqlStatement _statement;

        public UpdateClause(TUpdateSqlStatement updateSql)
        {
            _statement = updateSql;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);
            asm.AddToken("UPDATE");
            asm.IncreaseIndentation();

            if (_statement.TopClause != null)
            {
                asm.Add(new TopClause(_statement.TopClause));
                asm.AddSpace();
            }

            asm.AddSpace();
            asm.Add(new TableSource(_statement.Tables));
            asm.AddSpace();
            asm.AddToken("SET");
            asm.AddSpace();

            // count advances in step with i, so the comma check compares the current position with
            // the last index; with three fields, only the first and second are followed by ", ".
            int count = 0;
            for (int i = 0; i < _statement.Fields.Count(); i++)
            {
                // Each field's FieldExpr is written whole, so an assignment such as a = a + 1
                // passes through Expression as one node.
                asm.Add(new Expression(_statement.Fields.get_Fields(i).FieldExpr));
                if (count != _statement.Fields.Count() - 1)
                {
                    asm.AddToken(",");
                    asm.AddSpace();
                }

                count++;
            }

            asm.DecreaseIndentation();

            if (_statement.WhereClause != null)
            {
                asm.AddSpace();
                asm.NewLine();
                asm.AddToken("WHERE");
                asm.IncreaseIndentation();
                asm.AddSpace();
                asm.Add(new Expression(_statement.WhereClause));
                asm.DecreaseIndentation();
            }

           
            asm.End(this);
        }
    }
}
