/*
 * Converts a SELECT statement according to its set type. A simple select writes SELECT, an
 * optional TOP and DISTINCT, the field list, the following clauses through QuerySpecification, and
 * then ORDER BY. UNION and UNION ALL convert each side through RootNode inside one pair of
 * parentheses, then add ORDER BY. MINUS, INTERSECT and any other set type throw.
 */
using System;
using System.Text.RegularExpressions;
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class SelectClause : GrammarNode
    {
        readonly TSelectSqlStatement _statement;

        public SelectClause(TSelectSqlStatement statement)
        {
            _statement = statement;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            switch (_statement.SelectSetType)
            {
                case TSelectSetType.stMinus:
                case TSelectSetType.stIntersect:
                    throw new Exception("You used Minus/Intersect. This is not supported");

                case TSelectSetType.stSimple:

                    asm.AddToken("SELECT");
                    asm.IncreaseIndentation();
                    asm.AddSpace();
                    if (_statement.topclause != null)
                    {
                        asm.Add(new TopClause(_statement.topclause));
                        asm.AddSpace();
                    }
                    if (_statement.SelectDistinct != null)
                    {
                        asm.AddToken("DISTINCT");
                        asm.AddSpace();
                    }

                    // The field list receives the statement's FROM clause text along with the
                    // fields.
                    HandleFieldTokensFieldList(_statement.Fields, _statement.FromClauseText, asm);

                    asm.Add(new QuerySpecification(_statement));

                    // Indentation drops back before ORDER BY, which sets its own level.
                    asm.DecreaseIndentation();

                    HandleOrderByClause(asm);
                    break;

                case TSelectSetType.stUnion:
                    // Both branches go inside one pair of parentheses, so A UNION B becomes (A
                    // UNION B); an ORDER BY on the set follows the closing parenthesis.
                    asm.Add("(");
                    asm.Add(new RootNode(_statement.LeftStmt));
                    asm.AddSpace();
                    asm.Add("UNION");
                    asm.AddSpace();
                    asm.Add(new RootNode(_statement.RightStmt));
                    asm.Add(")");
	                asm.AddSpace();
                    HandleOrderByClause(asm);
                    break;

                case TSelectSetType.stUnionAll:
                    asm.Add("(");
                    asm.Add(new RootNode(_statement.LeftStmt));
                    asm.AddSpace();
                    asm.Add("UNION ALL");
                    asm.AddSpace();
                    asm.Add(new RootNode(_statement.RightStmt));
                    asm.Add(")");
					asm.AddSpace();
                    HandleOrderByClause(asm);
                    break;
                default:
                    throw new Exception("You used " + _statement.SelectSetType + ". This is not supported");
            }

            asm.End(this);
        }

        /// <summary>
        /// Writes ORDER BY on a new line with the sort items. It then turns an OFFSET ... FETCH
        /// NEXT ... paging clause found in the statement text into LIMIT ... OFFSET .... Nothing is
        /// written when the statement has no sort clause.
        /// </summary>
        private void HandleOrderByClause(Assembler asm)
        {
            if (_statement.SortClause != null)
            {
                asm.AddSpace();
                asm.NewLine();
                asm.AddToken("ORDER BY");
                asm.IncreaseIndentation();
                asm.AddSpace();
                asm.Add(new OrderBy(_statement.SortClause));
                asm.DecreaseIndentation();

                // Handling limits via OFFSET/FETCH in TSQL by converting to LIMIT.
                Match match = Regex.Match(_statement.AsText,
                    @".*OFFSET (.*) ROWS FETCH NEXT (.*) ROWS ONLY.*", RegexOptions.IgnoreCase);
                // The pattern is matched case-insensitively against the whole statement text; for
                // ... OFFSET 10 ROWS FETCH NEXT 5 ROWS ONLY, group 1 holds 10 and group 2 holds 5.
                if (match.Success)
                {
                    asm.AddSpace();

                    // Capture GroupCollections
                    Group offsetGroup = match.Groups[1];
                    Group fetchGroup = match.Groups[2];

                    // The row count goes first, so the example becomes LIMIT 5 OFFSET 10; the
                    // captured text is inserted as it stands, not converted as an expression.
                    asm.Add($"LIMIT {fetchGroup} OFFSET {offsetGroup}");
                }
            }
        }
    }
}
