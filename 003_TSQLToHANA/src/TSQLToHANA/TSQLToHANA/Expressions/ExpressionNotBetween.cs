/*
 * Renders NOT BETWEEN the same way ExpressionBetween renders BETWEEN: the left expression, the
 * keywords and the right expression, each followed by a space. The range itself is left to the
 * rendering of the right expression.
 */
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Expressions
{
    internal class ExpressionNotBetween : GrammarNode
    {
        private readonly TLzCustomExpression _expression;

        public ExpressionNotBetween(TLzCustomExpression expression)
        {
            _expression = expression;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            asm.Add(new Expression(_expression.lexpr as TLzCustomExpression));
            asm.AddSpace();
            asm.Add("NOT BETWEEN");
            asm.AddSpace();
            asm.Add(new Expression(_expression.rexpr as TLzCustomExpression));
            asm.AddSpace();
            asm.End(this);
        }
    }
}
