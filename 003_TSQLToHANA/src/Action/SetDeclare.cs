/*
 * Writes the tail of a SET assignment: "= ", the converted value expression, then a semicolon and
 * a new line. The SET keyword and the variable name are not written here.
 */
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class SetDeclare : GrammarNode
    {
        readonly TMssqlSet _statement;

        public SetDeclare(TMssqlSet statement)
        {
            _statement = statement;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);
            asm.AddToken("=");
            asm.AddSpace();
            asm.Add(new Expression(_statement.VarExpr));
            asm.AddToken(";");
            asm.NewLine();
            asm.End(this);
        }


    }
}
