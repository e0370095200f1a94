/*
 * Writes the clauses that follow the select list: FROM with the table source, WHERE, GROUP BY and
 * HAVING, each only when the statement has it. When none of these is present, FROM DUMMY is
 * written instead, so SELECT 1 comes out as SELECT 1 FROM DUMMY. SelectClause adds this node right
 * after writing the field list.
 */
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using Elderix.TSQLToHANA.Helpers;
using gudusoft.gsqlparser;


namespace Elderix.TSQLToHANA.Action
{
    internal class QuerySpecification : GrammarNode
    {
        readonly TSelectSqlStatement _selectSqlStatement;

        public QuerySpecification(TSelectSqlStatement selectSqlStatement)
        {
            _selectSqlStatement = selectSqlStatement;
        }

        public override void Assembly(Assembler asm)
        {
            // FROM is written only when the statement lists at least one table.
            if (_selectSqlStatement.Tables.Count() > 0)
            {
                asm.AddSpace();
                asm.AddToken("FROM");
                asm.IncreaseIndentation();
                asm.AddSpace();
                asm.Add(new TableSource(_selectSqlStatement.Tables));
                asm.DecreaseIndentation();
            }

            if (_selectSqlStatement.WhereClause != null)
            {
                asm.AddSpace();
                asm.AddToken("WHERE");
                asm.AddSpace();
                // WHERE stays on the same line as FROM, whereas GROUP BY starts on a new line.
                asm.Add(new Expression(_selectSqlStatement.WhereClause));
            }

            if (_selectSqlStatement.GroupbyClause != null)
            {
                asm.AddSpace();
                asm.NewLine();
                asm.AddToken("GROUP BY");
                asm.IncreaseIndentation();
                asm.AddSpace();
                // Group items are written as expressions; the cast expects each item's _ndExpr to
                // be a TLzCustomExpression.
                var group = _selectSqlStatement.GroupbyClause.GroupItems;
                for (int i = 0; i < group.Count(); i++)
                {
                    var item = group.get_Items(i) as TLzGroupByItem;
                    asm.Add(new Expression(item._ndExpr as TLzCustomExpression));

                    // The comma check leaves the last group item without a separator, giving GROUP
                    // BY a, b.
                    if (i != group.Count() - 1)
                    {
                        asm.AddToken(",");
                        asm.AddSpace();
                    }
                }

                asm.DecreaseIndentation();
            }

            if (_selectSqlStatement.HavingClause != null)
            {
                asm.AddSpace();
                asm.AddToken("HAVING");
                asm.AddSpace();
                asm.Add(new Expression(_selectSqlStatement.HavingClause));
            }
            // DUMMY is added only when all four parts are absent, so a statement with a WHERE but
            // no tables is written with no FROM at all.
            if (_selectSqlStatement.Tables.Count() == 0 && _selectSqlStatement.WhereClause == null
                && _selectSqlStatement.GroupbyClause == null && _selectSqlStatement.HavingClause == null)
            {
                asm.AddSpace();
                asm.AddToken("FROM DUMMY");
                asm.AddSpace();
            }
        }
    }
}
