/*
 * Renders a NOT LIKE predicate as the left expression, NOT LIKE and the pattern expression. Unlike
 * the BETWEEN and IN renderers, it adds no space after the right side.
 */
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Expressions
{
    internal class ExpressionNotLike : GrammarNode
    {
        private readonly TLzCustomExpression _expression;

        public ExpressionNotLike(TLzCustomExpression expression)
        {
            _expression = expression;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            asm.Add(new Expression(_expression.lexpr as TLzCustomExpression));
            asm.AddSpace();
            asm.Add("NOT LIKE");
            asm.AddSpace();
            asm.Add(new Expression(_expression.rexpr as TLzCustomExpression));
            asm.End(this);
        }
    }
}
