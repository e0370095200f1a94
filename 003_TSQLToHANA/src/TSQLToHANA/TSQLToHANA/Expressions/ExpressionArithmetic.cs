/*
 * Renders a binary arithmetic expression and turns the T-SQL "+" into HANA string concatenation
 * "||" unless either operand looks like an integer. The integer checks recurse: an operand that is
 * itself an arithmetic expression is wrapped in a new ExpressionArithmetic and asked about its own
 * sides, so an integer literal nested in a chain keeps "+". Only text that int.TryParse accepts
 * counts as an integer, so 2.5, or a number outside the Int32 range, does not.
 */
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Expressions
{
    internal class ExpressionArithmetic : GrammarNode
    {
        private readonly TLzCustomExpression _expression;

        public ExpressionArithmetic(TLzCustomExpression customExpression)
        {
            _expression = customExpression;
        }

        public override void Assembly(Control.Assembler asm)
        {
            asm.Begin(this);
            var leftExpression = (TLzCustomExpression)_expression.lexpr;
            var rightExpression = (TLzCustomExpression)_expression.rexpr;

            // For example, 'a' + name has no integer side, so it becomes 'a' || name. By contrast,
            // 1 + x keeps "+" and x - y keeps "-", because the operator is not "+".
            if (IsLeftTypeInt() || IsRightTypeInt() || _expression.opname.AsPrettyText != "+")
            {
                asm.Add(new Expression(leftExpression));
                asm.AddSpace();
                asm.Add(_expression.opname.AsPrettyText);
                asm.Breakable();
                asm.AddSpace();
                asm.Add(new Expression(rightExpression));
            }
            else
            {
                var newExpression = new Expression(leftExpression);
                asm.Add(newExpression);
                asm.AddSpace();
                asm.Add("||");
                asm.Breakable();
                asm.AddSpace();
                asm.Add(new Expression(rightExpression));
            }

            asm.End(this);
        }

        public bool IsLeftTypeInt()
        {
            if (_expression.lexpr is TLzCustomExpression expression)
                return IsExpressionOrSubExpressionInt(expression);

            int result;
            return int.TryParse(_expression.lexpr.AsPrettyText, out result);
        }

        public bool IsRightTypeInt()
        {
            // A missing right side counts as not an integer.
            if (_expression.rexpr == null)
                return false;

            if (_expression.rexpr is TLzCustomExpression expression)
                return IsExpressionOrSubExpressionInt(expression);

            int result;
            return int.TryParse(_expression.rexpr.AsPrettyText, out result);
        }

        /// <summary>
        /// Returns true when the text on either side parses as an integer, or when a nested
        /// arithmetic side has an integer operand. Traced for lexpr x and rexpr 2: x is not
        /// arithmetic and "x" fails to parse, then "2" parses, so the result is true.
        /// </summary>
        private bool IsExpressionOrSubExpressionInt(TLzCustomExpression expression)
        {
            int result;
            var isInt = false;


            if (expression.lexpr is TLzCustomExpression lexpr)
                if (lexpr.oper == TLzOpType.pfoArithmetic)
                {
                    var newExpression = new ExpressionArithmetic(lexpr);

                    var isLeftTypeInt = newExpression.IsLeftTypeInt();
                    var isRightTypeInt = newExpression.IsRightTypeInt();
                    if (isLeftTypeInt)
                        isInt = true;

                    if (isRightTypeInt)
                        isInt = true;
                }

            if (!isInt) isInt = int.TryParse(expression.lexpr.AsPrettyText, out result);


            if (expression.rexpr != null)
            {
                if (expression.rexpr is TLzCustomExpression rexpr)
                {
                    if (rexpr.oper == TLzOpType.pfoArithmetic)
                    {
                        var newExpression = new ExpressionArithmetic(rexpr);

                        var isLeftTypeInt = newExpression.IsLeftTypeInt();
                        var isRightTypeInt = newExpression.IsRightTypeInt();
                        if (isLeftTypeInt)
                            isInt = true;

                        if (isRightTypeInt)
                            isInt = true;
                    }

                    if (!isInt) isInt = int.TryParse(rexpr.AsPrettyText, out result);
                }

                // Also covers a right side that is not a TLzCustomExpression; its text is tested
                // directly.
                if (!isInt) isInt = int.TryParse(expression.rexpr.AsPrettyText, out result);
            }


            return isInt;
        }
    }
}
