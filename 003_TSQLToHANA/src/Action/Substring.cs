/*
 * Converts a SUBSTRING call by writing SUBSTRING(, then every argument in source order, then any
 * cast expression of the call, then the closing parenthesis. The call is framed by new lines and
 * one indentation level inside Begin and End. A missing or empty argument list throws.
 */
using System;
using gudusoft.gsqlparser;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;

namespace Elderix.TSQLToHANA.Action
{
    internal class Substring : GrammarNode
    {
        readonly TLz_FuncCall _statement;

        public Substring(TLz_FuncCall statement)
        {
            _statement = statement;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);
            asm.IncreaseIndentation();
            if (_statement.args != null)
            {
                var l = _statement.args;
                if (l.Count() > 0)
                {
                    asm.NewLine();
                    asm.AddToken("SUBSTRING");
                    asm.AddToken("(");

                    // SUBSTRING(s, 2, 3) is written back as SUBSTRING(s, 2, 3); unlike the date
                    // functions, no argument is skipped or reordered.
                    HandleArgsExpression(asm, l);
                    HandleCastExpression(asm, _statement);

                    asm.AddToken(")");
                    asm.NewLine();
                }
                else
                {
                    throw new Exception("Substring unsupported parameters");
                }
            }
            else
            {
                throw new Exception("Substring unsupported parameters");
            }

            asm.DecreaseIndentation();
            asm.End(this);
        }

        /// <summary>
        /// Walks args from index 0 to Count-1 and adds ", " after every item but the last; an item
        /// that is not a TLzCustomExpression throws with its text in the message.
        /// </summary>
        private void HandleArgsExpression(Assembler asm, TLz_List args)
        {
            if (args != null)
            {
                for (var i = 0; i < args.Count(); i++)
                {
                    var argument = args.get_Items(i);
                    if (argument is TLzCustomExpression)
                    {
                        asm.Add(new Expression(argument as TLzCustomExpression));
                        if (i != args.Count() - 1)
                        {
                            asm.Add(",");
                            asm.AddSpace();
                        }

                        continue;
                    }

                    throw new Exception("Unknwon function args: " + argument);
                }
            }
        }

        /// <summary>
        /// When the call carries a cast expression, it is written after the arguments and followed
        /// by a space; a null cast writes nothing.
        /// </summary>
        private void HandleCastExpression(Assembler asm, TLz_FuncCall function)
        {
            if (function.CastExpr != null)
            {
                if (function.CastExpr is TLzCustomExpression)
                {
                    asm.Add(new Expression(function.CastExpr as TLzCustomExpression));
                    asm.AddSpace();

                    return;
                }

                throw new Exception("Unknown castExpr: " + function.CastExpr);
            }
        }
    }
}
