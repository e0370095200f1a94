/*
 * Translates a T-SQL DATEADD call into ADD_DAYS, ADD_MONTHS or ADD_YEARS. Assembly reads the first
 * argument as the datepart unit and picks the target function from its lowercased text. It then
 * writes the remaining arguments in reverse order, together with any cast expression of the call.
 * All of this sits between Begin and End on the assembler, one indentation level deeper. Units
 * other than day, month and year throw an exception, and so do calls with no argument list or an
 * empty one.
 */
using System;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class DateAdd : GrammarNode
    {
        /// <summary>
        /// Parsed function call node; its args list holds the unit at index 0, followed by the
        /// amount and the date.
        /// </summary>
        readonly TLz_FuncCall _statement;

        public DateAdd(TLz_FuncCall statement)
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
                    // The unit is the raw text of the first argument, so DATEADD(dd, ...) yields
                    // "dd"; the cast expects that item to be a TLzCustomExpression.
                    var paramater = (l.get_Items(0) as TLzCustomExpression).AsText;
                    asm.NewLine();

                    // Each comparison lowercases the text first, so DAY, Dd and d all select
                    // ADD_DAYS.
                    if (paramater.ToLowerInvariant() == "day" || paramater.ToLowerInvariant() == "dd" || paramater.ToLowerInvariant() == "d")
                    {
                        // For days, any cast expression comes before the reversed arguments; with
                        // no cast, DATEADD(day, 5, d) becomes ADD_DAYS(d, 5).
                        asm.AddToken("ADD_DAYS");
                        asm.AddToken("(");
                        HandleCastExpression(asm, _statement);
                        HandleArgsExpressionAddDays(asm, l);    // For DAYS end with int
                        asm.AddToken(")");
                    }
                    else if (paramater.ToLowerInvariant() == "month" || paramater.ToLowerInvariant() == "mm" || paramater.ToLowerInvariant() == "m")
                    {
                        // For months and years, the reversed arguments come first and any cast
                        // expression follows them inside the parentheses.
                        asm.AddToken("ADD_MONTHS");
                        asm.AddToken("(");
                        HandleArgsExpressionAddDays(asm, l);
                        HandleCastExpression(asm, _statement);
                        asm.AddToken(")");
                    }
                    else if (paramater.ToLowerInvariant() == "year" || paramater.ToLowerInvariant() == "yy" || paramater.ToLowerInvariant() == "yyyy")
                    {
                        asm.AddToken("ADD_YEARS");
                        asm.AddToken("(");
                        HandleArgsExpressionAddDays(asm, l);
                        HandleCastExpression(asm, _statement);
                        asm.AddToken(")");
                    }
                    else
                    {
                        // Any other unit, such as hour or week, stops the conversion and puts the
                        // unit text in the message.
                        throw new Exception("Unsupported paramater to DATEADD: " + paramater);
                    }
                    
                    asm.NewLine();
                    
                }
                else
                {
                    throw new Exception("DATEADD unsupported parameters");
                }
            }
            else
            {
                throw new Exception("DATEADD unsupported parameters");
            }

            asm.DecreaseIndentation();
            asm.End(this);
        }

        /// <summary>
        /// Writes arguments 1 through Count-1 in source order, separated by ", ", and skips the
        /// unit at index 0.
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
        /// Writes arguments from the last down to index 1, so the date precedes the amount. For
        /// args [day, 5, d], i runs 2 then 1 and emits "d, 5". The comma follows every item except
        /// index 1, and an item that is not a TLzCustomExpression throws.
        /// </summary>
        private void HandleArgsExpressionAddDays(Assembler asm, TLz_List args)
        {
            if (args != null)
            {
                for (var i = args.Count() - 1; i >= 1; i--)
                {
                    var argument = args.get_Items(i);
                    if (argument is TLzCustomExpression)
                    {
                        asm.Add(new Expression(argument as TLzCustomExpression));
                        if (i != 1)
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
        /// Appends the call's CastExpr and a space when one is set; a null cast writes nothing, and
        /// a cast node that is not an expression throws.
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
