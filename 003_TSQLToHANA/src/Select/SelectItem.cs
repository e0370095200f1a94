/*
 * Abstract base for select-list entries; its default Assembly throws, so each subclass must supply
 * its own output.
 */
using System;
using Elderix.TSQLToHANA.Control;

namespace Elderix.TSQLToHANA.Action
{
    internal abstract class SelectItem : GrammarNode
    {
        public override void Assembly(Assembler asm)
        {
            throw new Exception("Please override this method");
        }
    }
}
