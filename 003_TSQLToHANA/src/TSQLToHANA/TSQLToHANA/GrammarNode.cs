/*
 * Base class for the nodes that render parts of the statement tree. Subclasses override Assembly
 * to push tokens and child nodes into an Assembler; the base version emits nothing.
 */
using System;
using Elderix.TSQLToHANA.Action;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Other;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA
{
    internal abstract class GrammarNode
    {
        public virtual void Assembly(Assembler asm)
        {
        }

        /// <summary>
        /// Renders each field by its kind. Reserved fields become a SelectColumn with the FROM
        /// clause text, row values become a parenthesised select subquery, and expressions go
        /// through Expression; any other kind, or a subquery that is not a select, throws. An alias
        /// follows its field, and ", " plus a break point separate fields, so three fields give a,
        /// b, c with nothing after the last.
        /// </summary>
        public void HandleFieldTokensFieldList(TLzFieldList fieldList, string fromClause, Assembler asm)
        {
            var i = 0;
            foreach (TLzField field in fieldList)
            {
                switch (field.FieldType)
                {
                case TLzFieldType.pfReserved:
                    asm.Add(new SelectColumn(field, fromClause));
                    break;
                case TLzFieldType.pfRowValue:
                    if (field.SubQuery is TSelectSqlStatement)
                    {
                        asm.Add("(");
                        asm.Add(new SelectClause(field.SubQuery as TSelectSqlStatement));
                        asm.Add(")");
                    }
                    else
                    {
                        throw new Exception("Unknown SubQuery: " + field.SubQuery);
                    }

                    break;
                case TLzFieldType.pfExpr:
                    asm.Add(new Expressions.Expression(field.FieldExpr));
                    break;
                default:
                    throw new Exception("Unknown TlzFieldType: " + field);
                }

                var columnAlias = field.aliasclause;
                if (columnAlias != null) asm.Add(new SelectColumnAlias(columnAlias));

                if (i != fieldList.Count() - 1)
                {
                    asm.AddToken(", ");
                    asm.Breakable();
                }

                i++;
            }
        }
    }
}
