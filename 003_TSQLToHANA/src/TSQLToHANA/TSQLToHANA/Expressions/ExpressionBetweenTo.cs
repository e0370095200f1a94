/*
 * Renders the bounds of a range as low AND high with a trailing space. Both bounds go through
 * Expression after an "as" cast, which yields null for nodes of another type.
 */
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Expressions
{
    internal class ExpressionBetweenTo : GrammarNode
    {
        private readonly TLzCustomExpression _expression;

        public ExpressionBetweenTo(TLzCustomExpression expression)
        {
            _expression = expression;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            asm.Add(new Expression(_expression.lexpr as TLzCustomExpression));
            asm.AddSpace();
            asm.Add("AND");
            asm.AddSpace();
            asm.Add(new Expression(_expression.rexpr as TLzCustomExpression));
            asm.AddSpace();
            asm.End(this);
        }
    }
}
