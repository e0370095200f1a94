/*
 * Writes an INSERT INTO statement: the target table and an optional parenthesised column list.
 * These are followed by either a converted nested SELECT or a VALUES list copied as text. The
 * column list goes through HandleFieldTokensFieldList with an empty from-clause string.
 */
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Helpers;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class InsertClause : GrammarNode
    {
        readonly TInsertSqlStatement _statement;

        public InsertClause(TInsertSqlStatement statement)
        {
            _statement = statement;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);
            asm.Begin(this);
            asm.AddToken("INSERT INTO");
            asm.IncreaseIndentation();
            asm.AddSpace();
            asm.Add(new TableSource(_statement.Tables));
            asm.AddSpace();

            // The column list is written only when the source statement names columns; INSERT INTO
            // t VALUES (...) gets none.
            if (_statement.Fields.Count() > 0)
            {
                asm.AddToken("(");
                HandleFieldTokensFieldList(_statement.Fields, string.Empty, asm);
                asm.AddToken(")");
                asm.AddSpace();
            }

            if (_statement.SubQuery != null)
            {
                // A subquery source is converted through SelectClause; the cast expects a
                // TSelectSqlStatement.
                asm.Add(new SelectClause(_statement.SubQuery as TSelectSqlStatement));
            }
            else
            {
                asm.AddToken("VALUES");
                asm.AddSpace();
                // The VALUES rows are passed through as their source text, without converting the
                // expressions inside them.
                asm.AddToken(_statement.MultiValueListText);
            }
            asm.DecreaseIndentation();
            asm.End(this);
        }
    }
}
