/*
 * Writes a binary comparison: the left operand, the operator mapped from the parser's token type
 * to its symbol, then the right operand, with a break hint after the operator. Token types other
 * than equality, inequality and the four orderings throw.
 */
using System;
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Expressions
{
    internal class ExpressionCompare : GrammarNode
    {
        private readonly TLzCustomExpression _expression;

        public ExpressionCompare(TLzCustomExpression expression)
        {
            _expression = expression;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);
            asm.Add(new Expression((TLzCustomExpression)(object)_expression.lexpr));
            asm.AddSpace();

            var op = (TSourceToken)_expression.opname;
            switch (op.TokenType)
            {
                case TTokenType.ttOpEQ:
                    asm.AddToken("=");
                    break;
                // Both inequality token types share this branch. "<>" and "!=" are both written as
                // "<>", so "a != b" becomes "a <> b", while any other spelling passes through as
                // written.
                case TTokenType.ttOpLG:
                case TTokenType.ttOpNE:
                    if (op.AsPrettyText == "<>" || op.AsPrettyText == "!=")
                    {
                        asm.AddToken("<>");
                    }
                    else
                    {
                        asm.Add(op.AsPrettyText);
                    }
                    break;
                case TTokenType.ttOpLT:
                    asm.AddToken("<");
                    break;
                case TTokenType.ttOpLE:
                    asm.AddToken("<=");
                    break;
                case TTokenType.ttOpGT:
                    asm.AddToken(">");
                    break;
                case TTokenType.ttOpGE:
                    asm.AddToken(">=");
                    break;
                default:
                    throw new Exception("Unsupported ExpressionCompare: " + op.TokenType);
            }

            // The break hint sits after the operator so a formatting assembler wraps before the
            // right operand.
            asm.Breakable();
            asm.AddSpace();

            asm.Add(new Expression((TLzCustomExpression)(object)_expression.rexpr));
            asm.End(this);
        }
    }
}
