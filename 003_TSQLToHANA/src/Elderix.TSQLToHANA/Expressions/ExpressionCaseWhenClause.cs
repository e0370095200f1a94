/*
 * Writes one "WHEN condition THEN result" branch, rendering both parts through Expression; a
 * clause carrying SQL statements throws before anything is written.
 */
using System;
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Expressions
{
    internal class ExpressionCaseWhenClause : GrammarNode
    {
        private readonly TLzCaseWhen _when;

        public ExpressionCaseWhenClause(TLzCaseWhen when)
        {
            _when = when;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            // The loop throws on its first item, so it only ever acts as a check that the list is
            // empty.
            for (var i = 0; i < _when.SqlStatements.Count(); i++)
            {
                var item = _when.SqlStatements.Items[i];
                throw new Exception("Found a SQL statement... odd: " + item);
            }

            asm.AddToken("WHEN");
            asm.AddSpace();
            asm.Add(new Expression(_when.WhenExpr));
            asm.AddSpace();

            asm.AddToken("THEN");
            asm.AddSpace();

            asm.Add(new Expression(_when.ThenExpr));

            asm.End(this);
        }
    }
}
