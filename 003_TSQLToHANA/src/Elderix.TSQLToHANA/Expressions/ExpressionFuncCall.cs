/*
 * Translates a function call into its output form, matching on its upper-cased name so case does
 * not matter. Simple functions are written inline as name, parentheses and arguments, and some are
 * renamed: ISNULL to IFNULL, LEN to LENGTH, GETDATE to NOW. DATEDIFF, DATEADD, SUBSTRING, COALESCE
 * and SPACE go to dedicated nodes. CONVERT, ISNUMERIC and any unlisted name throw, which ends
 * conversion. Two static helpers write the comma-separated arguments and an optional cast
 * expression.
 */
using System;
using Elderix.TSQLToHANA.Action;
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;
using Substring = Elderix.TSQLToHANA.Action.Substring;

namespace Elderix.TSQLToHANA.Expressions
{
    internal class ExpressionFuncCall : GrammarNode
    {
        private readonly TLz_FuncCall _function;

        public ExpressionFuncCall(TLz_FuncCall function)
        {
            _function = function;
        }

        public override void Assembly(Assembler asm)
        {					
            asm.Begin(this);

            // Upper-casing with the invariant culture makes "IsNull" and "isnull" reach the same
            // case.
            var functionName = _function.FunctionName.ToUpperInvariant();

            switch (functionName)
            {
                case "COUNT":
                    asm.Add("COUNT");
                    asm.Add("(");

                    // A missing prefix becomes the empty string, so COUNT(x) takes the empty case
                    // below; the prefix is trimmed and upper-cased before matching.
                    var argPrefix = _function._stArgPrefix == null ? string.Empty : _function._stArgPrefix.AsPrettyText.Trim().ToUpperInvariant();

                    switch (argPrefix)
                    {
                        // COUNT(*) writes only the star; the argument list is not rendered.
                        case "*":
                            asm.Add("*");
                            break;
                        case "DISTINCT":
                        case "ALL":
                            // The upper-cased keyword is followed by a space and the arguments, so
                            // "count(distinct x)" yields COUNT(DISTINCT followed by the rendered
                            // argument.
                            asm.Add(argPrefix);
                            asm.AddSpace();
                            HandleArgsExpression(asm, _function);
                            break;
                        case "":
                            HandleArgsExpression(asm, _function);
                            break;
                        default:
                            throw new Exception("Does not support: " + argPrefix + " in COUNT()");
                    }

                    asm.Add(")");
                    break;

                case "CAST":
                    asm.Add("CAST");
                    asm.Add("(");
                    // Only the argument list is written; this branch does not consult the cast
                    // expression.
                    HandleArgsExpression(asm, _function);
                    asm.Add(")");
                    break;

                case "ISNULL":
                    // T-SQL ISNULL(a, b) is emitted as IFNULL(a, b) with the same arguments.
                    asm.Add("IFNULL");
                    asm.Add("(");
                    HandleArgsExpression(asm, _function);
                    asm.Add(")");
                    break;

                case "MAX":
                case "MIN":
                case "SUM":
                case "AVG":
                    // functionName is already upper-case, so the extra ToUpperInvariant leaves it
                    // unchanged.
                    asm.Add(functionName.ToUpperInvariant());
                    asm.Add("(");
                    // Arguments are written first, then any cast expression with a trailing space.
                    HandleArgsAndCastExpression(asm);
                    asm.Add(")");
                    break;

                case "LEN":
                    asm.Add("LENGTH");
                    asm.Add("(");
                    HandleArgsAndCastExpression(asm);
                    asm.Add(")");
                    break;

                case "GETDATE":
                    // Arguments of GETDATE are ignored; the output is always NOW().
                    asm.Add("NOW");
                    asm.Add("(");
                    asm.Add(")");
                    break;

                case "UPPER":
                    asm.Add("UPPER");
                    asm.Add("(");
                    HandleArgsAndCastExpression(asm);
                    asm.Add(")");
                    break;

                case "MONTH":
                    asm.Add("MONTH");
                    asm.Add("(");
                    HandleArgsAndCastExpression(asm);
                    asm.Add(")");
                    break;

                case "WEEK":
                    asm.Add("WEEK");
                    asm.Add("(");
                    HandleArgsAndCastExpression(asm);
                    asm.Add(")");
                    break;

                case "HOUR":
                    asm.Add("HOUR");
                    asm.Add("(");
                    HandleArgsAndCastExpression(asm);
                    asm.Add(")");
                    break;

                case "YEAR":
                    asm.Add("YEAR");
                    asm.Add("(");
                    HandleArgsAndCastExpression(asm);
                    asm.Add(")");
                    break;

                case "REPLACE":
                    asm.Add("REPLACE");
                    asm.Add("(");
                    HandleArgsAndCastExpression(asm);
                    asm.Add(")");
                    break;

                case "CONVERT":
                    asm.Add("CAST");
                    asm.Add("(");
                    // A partial CAST is appended before the exception, and that text remains in
                    // the assembler's Statement.
                    HandleCastExpression(asm, _function);
                    asm.Add("AS");
                    asm.AddSpace();
                    asm.Add(")");
                    throw new Exception("CONVERT is not supported by HANA and there is no way to make it work... sorry you have to rewrite your SQL!");

                case "ISNUMERIC":
                    throw new Exception("ISNUMERIC is not supported by HANA and there is no way to make it work... sorry you have to rewrite your SQL!");

                case "DATEDIFF":
                    // These functions are rendered by their own nodes, each of which receives the
                    // whole call, including its name and arguments.
                    asm.Add(new DateDiff(_function));
                    break;

                case "DATEADD":
                    asm.Add(new DateAdd(_function));
                    break;

                case "SUBSTRING":
                    asm.Add(new Substring(_function));
                    break;

                case "COALESCE":
                    asm.Add(new Coalesce(_function));
                    break;

                case "SPACE":
                    asm.Add(new Space(_function));
                    break;

                default:
                    // Unlisted names throw with the original spelling of the function name.
                    throw new Exception("Unknown FuncCall when converting: " + _function.FunctionName);
            }

            asm.End(this);
        }

        /// <summary>
        /// Writes the arguments, then the cast expression if one exists; no comma separates the
        /// two.
        /// </summary>
        private void HandleArgsAndCastExpression(Assembler asm)
        {
            HandleArgsExpression(asm, _function);
            HandleCastExpression(asm, _function);
        }

        /// <summary>
        /// A null argument list writes nothing; otherwise each expression argument is rendered with
        /// ", " between them, so arguments a, b, c give "a, b, c". A non-expression argument
        /// throws.
        /// </summary>
        internal static void HandleArgsExpression(Assembler asm, TLz_FuncCall function)
        {
            if (function.args != null)
            {
                for (var i = 0; i < function.args.Count(); i++)
                {
                    var arg = function.args.Items[i];
                    if (arg is TLzCustomExpression)
                    {
                        asm.Add(new Expression(arg as TLzCustomExpression));
                        if (i != function.args.Count() - 1)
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
            }
        }

        /// <summary>
        /// A non-null CastExpr must be an expression; it is rendered followed by a space, and
        /// anything else throws.
        /// </summary>
        internal static void HandleCastExpression(Assembler asm, TLz_FuncCall function)
        {
            if (function.CastExpr != null)
            {
                if (function.CastExpr is TLzCustomExpression)
                {
                    asm.Add(new Expression(function.CastExpr as TLzCustomExpression));
                    asm.AddSpace();
                }
                else
                {
                    throw new Exception("Unknown castExpr: " + function.CastExpr);
                }
            }
        }
    }
}
