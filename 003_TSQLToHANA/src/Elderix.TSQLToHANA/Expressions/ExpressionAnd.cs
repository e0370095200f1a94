/*
 * Writes a logical AND as the left operand, the keyword, then the right operand, rendering each
 * operand recursively through Expression.
 */
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Expressions
{
    internal class ExpressionAnd : GrammarNode
    {
        private readonly TLzCustomExpression _expression;

        public ExpressionAnd(TLzCustomExpression expression)
        {
            _expression = expression;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            asm.Add(new Expression((TLzCustomExpression)(object)_expression.lexpr));
            asm.AddSpace();
            asm.AddToken("AND");
            // Breakable comes after the keyword, marking a point where a formatting assembler may
            // wrap; the base assembler ignores it.
            asm.Breakable();
            asm.AddSpace();
            asm.Add(new Expression((TLzCustomExpression)(object)_expression.rexpr));

            asm.End(this);
        }
    }
}
