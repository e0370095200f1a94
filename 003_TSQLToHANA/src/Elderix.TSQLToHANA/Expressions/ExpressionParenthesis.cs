/*
 * Writes the left operand and, when a right operand exists, a bare comma followed by it, e.g.
 * "a,b"; despite the parenthesis name it emits no parentheses itself.
 */
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Expressions
{
    internal class ExpressionParenthesis : GrammarNode
    {
        private readonly TLzCustomExpression _expression;

        public ExpressionParenthesis(TLzCustomExpression expression)
        {
            _expression = expression;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            asm.Add(new Expression(_expression.lexpr as TLzCustomExpression));

            if (_expression.rexpr != null)
            {
                asm.Add(",");
                asm.Add(new Expression(_expression.rexpr as TLzCustomExpression));
            }

            asm.End(this);
        }
    }
}
