/*
 * Renders a CASE expression: an optional simple-case operand, then each WHEN clause on its own
 * line at increased indentation, an optional ELSE taken from the default expression, and END back
 * at the outer indentation. WhenThenClause, non-clause items in the WHEN list and a defined
 * ElseExpr are not converted and throw.
 */
using System;
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Expressions
{
    internal class ExpressionCase : GrammarNode
    {
        private readonly TLzCaseExpression _caseExpression;

        public ExpressionCase(TLzCaseExpression caseExpression)
        {
            _caseExpression = caseExpression;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            asm.NewLine();
            asm.AddToken("CASE");

            // A non-null condition makes this a simple CASE, e.g. "CASE x WHEN 1 THEN ...".
            if (_caseExpression.ConditionExpr != null)
            {
                asm.AddSpace();
                asm.Add(new Expression(_caseExpression.ConditionExpr));
                asm.AddSpace();
            }

            asm.IncreaseIndentation();

            if (_caseExpression.WhenThenClause != null)
            {
                asm.AddSpace();
                // Text already appended stays in Statement when this throws.
                throw new Exception("Does not support WhenThenClause yet");
            }

            for (var i = 0; i < _caseExpression.WhenThenList.Count(); i++)
            {
                var when = _caseExpression.WhenThenList.Items[i];
                if (when is TLzCaseWhen)
                {
                    asm.AddSpace();
                    asm.NewLine();

                    asm.Add(new ExpressionCaseWhenClause(when as TLzCaseWhen));
                }
                else
                {
                    throw new Exception("Unknwon WhenThenList");
                }
            }

            // ElseExpr counts only when its node type is defined; an undefined placeholder is
            // skipped.
            if (_caseExpression.ElseExpr != null && _caseExpression.ElseExpr.Nodetype != TNodeTag.ntUNDEFINED)
            {
                asm.AddSpace();
                asm.NewLine();

                asm.AddToken("ELSE");
                asm.AddSpace();
                throw new Exception("Does not support ELSE yet");
            }

            // The ELSE branch written here comes from DefaultExpr.
            if (_caseExpression.DefaultExpr != null)
            {
                asm.AddSpace();
                asm.NewLine();

                asm.AddToken("ELSE");
                asm.AddSpace();

                asm.Add(new Expression(_caseExpression.DefaultExpr));
            }

            asm.AddSpace();
            // Indentation drops before the new line so END aligns with CASE.
            asm.DecreaseIndentation();
            asm.NewLine();

            asm.AddToken("END");

            asm.End(this);
        }
    }
}
