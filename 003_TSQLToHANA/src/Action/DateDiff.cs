/*
 * Translates a T-SQL DATEDIFF call into DAYS_BETWEEN or SECONDS_BETWEEN. Assembly reads the unit
 * from the first argument. Inside the parentheses it writes the remaining arguments in source
 * order, then any cast expression of the call. The output is framed by new lines and one extra
 * indentation level. Only day and second units are accepted; any other unit throws, and so does a
 * missing or empty argument list.
 */
using System;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class DateDiff : GrammarNode
    {
        readonly TLz_FuncCall _statement;

        public DateDiff(TLz_FuncCall statement)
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
                    // The unit is the raw text of argument 0; the switch below compares it after
                    // lowercasing.
                    var paramater = (l.get_Items(0) as TLzCustomExpression).AsText;
                    asm.NewLine();
                    switch (paramater.ToLowerInvariant())
                    {
                        case "day":
                        case "dd":
                        case "d":
                            // DATEDIFF(day, a, b) becomes DAYS_BETWEEN(a, b), so the start and end
                            // arguments keep their order.
                            asm.AddToken("DAYS_BETWEEN");
                            asm.AddToken("(");
                            HandleArgsExpression(asm, l);
                            HandleCastExpression(asm, _statement);
                            asm.AddToken(")");
                            break;

                        case "second":
                        case "ss":
                        case "s":
                            asm.AddToken("SECONDS_BETWEEN");
                            asm.AddToken("(");
                            HandleArgsExpression(asm, l);
                            HandleCastExpression(asm, _statement);
                            asm.AddToken(")");
                            break;

                        // Units such as month or hour have no mapping here and abort the
                        // conversion.
                        default:
                            throw new Exception(
                                "SAP HANA supports only day and second as parameters for DATEDIFF: " + paramater);
                    }
                    asm.NewLine();
                }
                else
                {
                    throw new Exception("DateDiff unsupported parameters");
                }
            }
            else
            {
                throw new Exception("DateDiff unsupported parameters");
            }

            asm.DecreaseIndentation();
            asm.End(this);
        }

        /// <summary>
        /// Emits args 1 through Count-1 separated by ", ", so [ss, a, b] writes "a, b"; an item
        /// that is not an expression throws.
        /// </summary>
        private void HandleArgsExpression(Assembler asm, TLz_List args)
        {
            if (args != null)
            {
                for (var i = 1; i < args.Count(); i++)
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
        /// Adds the call's cast expression and a trailing space only when one is set.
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
