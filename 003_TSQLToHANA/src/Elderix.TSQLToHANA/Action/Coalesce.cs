/*
 * Emits a COALESCE call whose arguments are each rendered as an Expression and separated by a
 * comma and space, starting on a new line when the assembler formats lines.
 */
using System;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class Coalesce : GrammarNode
    {
        private readonly TLz_FuncCall _function;

        public Coalesce(TLz_FuncCall function)
        {
            _function = function;
        }

        public override void Assembly(Assembler asm)
        {
            asm.NewLine();

            asm.AddToken("COALESCE");
            asm.AddToken("(");

            var args = _function.args;
            // A comma follows every argument but the last, so three arguments give "a, b, c"; an
            // argument that is not an expression stops conversion with an exception.
            for (var i = 0; i < args.Count(); i++)
            {
                var arg = args.Items[i];
                if (arg is TLzCustomExpression)
                {
                    asm.Add(new Expression(arg as TLzCustomExpression));

                    if (i != args.Count() - 1)
                    {
                        asm.Add(",");
                        asm.AddSpace();
                    }
                }
                else
                {
                    throw new Exception("Unknwon function args: " + arg);
                }
            }

            asm.AddToken(")");

        }
    }
}
