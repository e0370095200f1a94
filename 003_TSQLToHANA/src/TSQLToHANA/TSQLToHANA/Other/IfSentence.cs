/*
 * Turns a T-SQL IF/ELSE into a HANA CASE expression. The top-level node, created with setSelect
 * true, wraps the result in SELECT CASE ... END FROM Dummy. Each branch is rendered in parentheses
 * through RootNode, and a nested IF is rendered by another IfElseClause with setSelect false, so
 * it adds only its own WHEN part.
 */
using Elderix.TSQLToHANA.Action;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Other
{
    internal class IfElseClause : GrammarNode
    {
        private readonly bool _setSelect;
        private readonly TMssqlIfElse _ifelse;

        public IfElseClause(TMssqlIfElse ifelse, bool setSelect)
        {
            _ifelse = ifelse;
            _setSelect = setSelect;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            if (_setSelect)
            {
                asm.AddToken("SELECT CASE");
                asm.AddSpace();
            }

            asm.NewLine();
            asm.AddToken("WHEN");
            asm.AddSpace();
            asm.Add(new Expression(_ifelse.condition as TLzCustomExpression));
            asm.AddSpace();
            asm.NewLine();
            asm.Add("THEN");
            asm.AddSpace();
            asm.NewLine();
            asm.AddToken("(");

            if (_ifelse.ifstmt._sqlstmt is TMssqlIfElse)
                asm.Add(new IfElseClause(_ifelse.ifstmt._sqlstmt as TMssqlIfElse, false));
            else
                asm.Add(new RootNode(_ifelse.ifstmt._sqlstmt));

            asm.AddToken(")");
            asm.AddSpace();

            // An ELSE IF chain therefore flattens into one CASE. For example, IF a SELECT 1 ELSE
            // IF b SELECT 2 ELSE SELECT 3 gives SELECT CASE WHEN a THEN (SELECT 1) WHEN b THEN
            // (SELECT 2) ELSE (SELECT 3) END FROM Dummy.
            if (_ifelse.haselse)
            {
                if (_ifelse.elsestmt._sqlstmt is TMssqlIfElse)
                {
                    asm.Add(new IfElseClause(_ifelse.elsestmt._sqlstmt as TMssqlIfElse, false));
                }
                else
                {
                    asm.AddSpace();
                    asm.NewLine();
                    asm.AddToken("ELSE");
                    asm.AddSpace();
                    asm.NewLine();
                    asm.AddToken("(");
                    asm.Add(new RootNode(_ifelse.elsestmt._sqlstmt));
                    asm.AddToken(")");
                }

                asm.AddSpace();
            }

            if (_setSelect)
            {
                asm.NewLine();
                asm.Add(@"END FROM Dummy");
            }

            asm.End(this);
        }
    }
}
