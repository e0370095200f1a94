/*
 * Writes the given name followed by a dot, so t becomes t. with the name neither quoted nor
 * changed.
 */
using Elderix.TSQLToHANA.Control;

namespace Elderix.TSQLToHANA.Helpers
{
    internal class Prefix : GrammarNode
    {
        private readonly string _name;

        public Prefix(string name)
        {
            _name = name;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);
            asm.Add($"{_name}.");
            asm.End(this);
        }
    }
}
