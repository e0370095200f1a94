/*
 * Writes the items of an ORDER BY list, separated by commas; the caller writes the ORDER BY
 * keyword itself. Each item is either a nested SELECT converted through SelectClause or a sort
 * expression. Either kind is followed by ASC or DESC when the source states a direction.
 */
using System;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class OrderBy : GrammarNode
    {
        readonly TLzOrderByList _orderBy;

        public OrderBy(TLzOrderByList orderBy)
        {
            _orderBy = orderBy;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);
            int count = 0;
            // The foreach casts each list element to TLzOrderBy.
            foreach (TLzOrderBy item in _orderBy)
            {
                if (item.sortSubquery != null)
                {
                    if (item.sortSubquery is TSelectSqlStatement)
                    {
                        asm.Add(new SelectClause(item.sortSubquery as TSelectSqlStatement));
                    }
                    else
                    {
                        // A subquery of any other statement type cannot be converted and aborts
                        // the conversion.
                        throw new Exception("Unknown order by subquery: " + item.sortSubquery);
                    }
                }
                else
                {
                    asm.Add(new Expression(item.SortExpr));
                }

                switch (item.SortType)
                {
                   // With no explicit direction, no keyword is added after the item.
                   case TLzSortType.sttNone:
                        break;
                    case TLzSortType.sttAsc:
                        asm.AddSpace();
                        asm.AddToken("ASC");
                        break;
                    case TLzSortType.sttDesc:
                        asm.AddSpace();
                        asm.AddToken("DESC");
                        break;
                    default:
                        // Any sort type other than none, ascending or descending throws.
                        throw new ArgumentOutOfRangeException();
                }

                // count is compared with the last index so the final item gets no trailing comma;
                // with two items, only the first is followed by ", ".
                if (count != _orderBy.Count() - 1)
                {
                    asm.Add(",");
                    asm.AddSpace();
                }

                count++;
            }
            asm.End(this);
        }
    }
}
