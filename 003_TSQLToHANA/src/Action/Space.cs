/*
 * Converts a SPACE function call to SPACE( ... ) on a new line, writing each argument as a
 * converted expression with commas between them.
 */
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class Space : GrammarNode
    {
        readonly TLz_FuncCall _function;

        public Space(TLz_FuncCall function)
        {
            _function = function;
        }

        public override void Assembly(Assembler asm)
        {
            asm.NewLine();
            asm.AddToken("SPACE");
            asm.AddToken("(");
            var l = _function.args;
            // Arguments are written from index 0, because SPACE has no leading unit argument; the
            // loop expects args to be non-null.
            for (var i = 0; i < l.Count(); i++)
            {
                var expression = l.get_Items(i);
                if (expression is TLzCustomExpression)
                {
                    asm.Add(new Expression(expression as TLzCustomExpression));
                    if (i != l.Count() - 1)
                    {
                        asm.Add(",");
                        asm.AddSpace();
                    }

                    continue;
                }

                // Any argument that is not a TLzCustomExpression stops the conversion, with its
                // text in the message.
                throw new System.Exception("Unknwon function args: " + expression);
            }

            asm.AddToken(")");
        }
    }
}
