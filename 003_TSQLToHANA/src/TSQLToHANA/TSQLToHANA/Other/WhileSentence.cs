/*
 * Writes WHILE, the loop condition and THEN, then always throws. So converting any statement that
 * reaches a WHILE fails, and at the top level Converter wraps the error in its own exception.
 */
using System;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Other
{
    internal class WhileClause : GrammarNode
    {
        private readonly TMssqlIfElse _whileSentence;

        public WhileClause(TMssqlIfElse whileSentence)
        {
            _whileSentence = whileSentence;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);
            asm.AddToken("WHILE");
            asm.AddSpace();
            asm.Add(new Expression(_whileSentence.condition as TLzCustomExpression));
            asm.Add("THEN");

            throw new Exception("WhileClause is not supported yet");
        }
    }
}
