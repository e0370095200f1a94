/*
 * Writes a DELETE statement: the DELETE keyword, an optional TOP clause, FROM with the table
 * source, then an optional WHERE on its own line. The table part and the WHERE condition each get
 * one extra indentation level while they are written. Begin and End on the assembler frame the
 * whole statement.
 */
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using Elderix.TSQLToHANA.Helpers;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class DeleteClause : GrammarNode
    {
        readonly TDeleteSqlStatement _statement;

        public DeleteClause(TDeleteSqlStatement statement)
        {
            _statement = statement;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);
            asm.AddToken("DELETE");
            asm.IncreaseIndentation();
            if (_statement.TopClause != null)
            {
                asm.Add(new TopClause(_statement.TopClause));
                asm.AddSpace();
            }

            asm.AddSpace();
            asm.AddToken("FROM");
            asm.AddSpace();
            asm.Add(new TableSource(_statement.Tables));
            asm.DecreaseIndentation();

            // Without a WHERE clause, the statement ends right after the table source.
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
