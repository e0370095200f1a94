/*
 * Renders a parsed block of statements. It marks the start with the assembler and indents, then
 * emits each contained statement through a RootNode padded by spaces, and finally restores
 * indentation and marks the end.
 */
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class Block : GrammarNode
    {
        private readonly TMssqlBlock _statement;

        public Block(TMssqlBlock statement)
        {
            _statement = statement;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            asm.IncreaseIndentation();
            asm.NewLine();

            foreach (TCustomSqlStatement stmt in _statement.SqlStatements)
            {
                asm.AddSpace();
                asm.Add(new RootNode(stmt));
                asm.AddSpace();
            }

            asm.NewLine();
            asm.DecreaseIndentation();
            asm.End(this);
        }
    }
}
