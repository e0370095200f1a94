/*
 * Turns a parser expression into output. It checks for a CASE expression first, then picks a
 * rendering by the expression's operator type, either writing operands and keywords itself or
 * handing off to a dedicated node such as a comparison, function call or IN. Child operands are
 * wrapped in new Expression nodes, so rendering recurses down the tree until it reaches constants
 * and columns. Any operator not listed throws, which stops conversion of the whole statement.
 * Begin and End bracket the output so formatting assemblers can see where the expression starts
 * and ends.
 */
using System;
using Elderix.TSQLToHANA.Action;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Helpers;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Expressions
{
    internal class Expression : GrammarNode
    {
        private readonly TLzCustomExpression _customExpression;

        public Expression(TLzCustomExpression customExpression)
        {
            _customExpression = customExpression;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            // The CASE test is made by type before any operator check, so a case expression never
            // falls through to the operator branches.
            if (_customExpression is TLzCaseExpression)
            {
                asm.Add(new ExpressionCase(_customExpression as TLzCaseExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopIsNull)
            {
                // The operand is rendered recursively, and a trailing space follows the keyword so
                // the next token stays separated.
                asm.Add(new Expression(_customExpression.lexpr as TLzCustomExpression));
                asm.AddSpace();
                asm.Add("IS NULL");
                asm.AddSpace();
            }
            else if (_customExpression.oper == TLzOpType.lzopIsNotNull)
            {
                asm.Add(new Expression(_customExpression.lexpr as TLzCustomExpression));
                asm.AddSpace();
                asm.Add("IS NOT NULL");
                asm.AddSpace();
            }
            else if (_customExpression.oper == TLzOpType.lzopAttr)
            {
                // Column references carry their attribute in the left operand, which
                // ExpressionColumn quotes and may recase.
                var tlzAttr = _customExpression.lexpr as TLz_Attr;
                asm.Add(new ExpressionColumn(tlzAttr));
            }
            else if (_customExpression.oper == TLzOpType.lzopConstant)
            {
                // Constants are copied as the parser prints them.
                asm.Add(_customExpression.AsPrettyText);
            }
            else if (_customExpression.oper == TLzOpType.lzopAnd)
            {
                asm.Add(new ExpressionAnd(_customExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopOr)
            {
                asm.Add(new ExpressionOr(_customExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopCompare)
            {
                asm.Add(new ExpressionCompare(_customExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopBracket)
            {
                // Here the left operand is a whole statement, such as a subquery, rendered through
                // RootNode inside parentheses.
                asm.Add("(");
                asm.Add(new RootNode(_customExpression.lexpr as TCustomSqlStatement));
                asm.Add(")");
            }
            else if (_customExpression.oper == TLzOpType.lzopArithmetic)
            {
                asm.Add(new ExpressionArithmetic(_customExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopFuncCall)
            {
                // Only a function-call node in the left operand is accepted; anything else throws
                // with the expression text.
                if (_customExpression.lexpr is TLz_FuncCall)
                {
                    asm.Add(new ExpressionFuncCall(_customExpression.lexpr as TLz_FuncCall));
                }
                else
                {
                    throw new Exception("Unknown Tlz_FuncCall: " + _customExpression.AsPrettyText);
                }
            }
            else if (_customExpression.oper == TLzOpType.lzopIn)
            {
                asm.Add(new ExpressionIn(_customExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopBetween)
            {
                asm.Add(new ExpressionBetween(_customExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopNotBetween)
            {
                asm.Add(new ExpressionNotBetween(_customExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopLike)
            {
                asm.Add(new ExpressionLike(_customExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopNotLike)
            {
                asm.Add(new ExpressionNotLike(_customExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopBetweenTo)
            {
                asm.Add(new ExpressionBetweenTo(_customExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopDot)
            {
                // Writes the operator token text between the two operands, with a space on either
                // side.
                asm.Add(new Expression(_customExpression.lexpr as TLzCustomExpression));
                asm.AddSpace();
                asm.Add(_customExpression.opname.AsPrettyText);
                asm.AddSpace();
                asm.Add(new Expression(_customExpression.rexpr as TLzCustomExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopNoopcompare)
            {
                // No-operator comparisons are written the same way, with the operator text between
                // spaced operands.
                asm.Add(new Expression(_customExpression.lexpr as TLzCustomExpression));
                asm.AddSpace();
                asm.Add(_customExpression.opname.AsPrettyText);
                asm.AddSpace();
                asm.Add(new Expression(_customExpression.rexpr as TLzCustomExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopTypename)
            {
                asm.Add(new DataTypeConverter(_customExpression.lexpr as TLz_TypeName));
            }
            else if (_customExpression.oper == TLzOpType.lzopparenthesis)
            {
                // The lower-case operator wraps its left operand in parentheses.
                asm.Add("(");
                asm.Add(new Expression(_customExpression.lexpr as TLzCustomExpression));
                asm.Add(")");
            }
            else if (_customExpression.oper == TLzOpType.lzopCommaExpr)
            {
                // Left and right are joined by a bare comma, e.g. "a,b", with no space after it.
                asm.Add(new Expression(_customExpression.lexpr as TLzCustomExpression));
                asm.Add(",");
                asm.Add(new Expression(_customExpression.rexpr as TLzCustomExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopParenthesis)
            {
                // Unlike the lower-case variant, this writes the expression's start token text and
                // then only the right operand, adding no closing text itself.
                asm.Add(_customExpression.StartToken.AsPrettyText);
                asm.Add(new Expression(_customExpression.rexpr as TLzCustomExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopNot2)
            {
                // This operator is rendered as NOT IN between the two operands.
                asm.Add(new Expression(_customExpression.lexpr as TLzCustomExpression));
                asm.AddSpace();
                asm.Add("NOT IN");
                asm.AddSpace();
                asm.Add(new Expression(_customExpression.rexpr as TLzCustomExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopNot)
            {
                // Only the right operand is used; NOT precedes it with one space.
                asm.Add("NOT");
                asm.AddSpace();
                asm.Add(new Expression(_customExpression.rexpr as TLzCustomExpression));
            }
            else if (_customExpression.oper == TLzOpType.lzopExists)
            {
                // The right operand must be a select statement; SelectClause renders it inside
                // parentheses.
                asm.Add("EXISTS");
                asm.AddSpace();
                asm.Add("(");
                asm.Add(new SelectClause(_customExpression.rexpr as TSelectSqlStatement));
                asm.Add(")");
            }
            else if (_customExpression.oper == TLzOpType.lzopRegularExpression)
            {
                // Regular-expression operators go through the comparison node, which throws unless
                // the operator token is one of its supported comparison types.
                asm.Add(new ExpressionCompare(_customExpression));
            }
            else
            {
                throw new Exception("Unknown Expression type: " + _customExpression.AsPrettyText);
            }

            asm.End(this);
        }
    }
}
