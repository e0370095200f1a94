/*
 * Writes a column or variable reference in output form. It strips square brackets, can restore
 * database casing, and double-quotes plain column names while leaving variables unquoted.
 */
using System;
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Expressions
{
    internal class ExpressionColumn : GrammarNode
    {
        private readonly TLz_Attr _attribute;

        public ExpressionColumn(TLz_Attr attribute)
        {
            _attribute = attribute;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            var lastName = _attribute.lastname;

            // Names starting with a brace are copied unchanged.
            if (lastName.StartsWith("{"))
            {
                asm.Add(lastName);
            }
            else
            {
                // "[ItemCode]" becomes "ItemCode"; "[]" is too short and stays as is.
                if (lastName.StartsWith("[") && lastName.EndsWith("]") && lastName.Length > 2)
                {
                    lastName = lastName.Substring(1, lastName.Length - 2);
                }

                var selectClause = _attribute.OwnerStmt as TSelectSqlStatement;
                // Casing correction queries the database through DbUtil, using the FROM clause
                // text as the table name, so it needs an open connection.
                if (selectClause != null && Converter.DoCasingCorrection)
                {
                    lastName = DbUtil.FixColumnName(selectClause.FromClauseText, lastName);
                }

                // Inside function-call arguments, with this option on, every "@" is removed, so
                // "@p1" becomes "p1".
                if (lastName.StartsWith("@") && _attribute.Location == TLzOwnerLocation.lzlFuncCallArgs && Converter.ReplaceParamterDeclarations)
                {
                    asm.Add(lastName.Replace("@", string.Empty));
                }
                else if (lastName.StartsWith("@"))
                {
                    if (!String.IsNullOrEmpty(_attribute.Prefix))
                    {
                        asm.Add(string.Format("{0}.{1}", _attribute.Prefix.Replace("[", "\"").Replace("]", "\""), lastName));
                    }
                    else
                    {
                        asm.Add(string.Format("{0}", lastName));
                    }
                }
                else if (!String.IsNullOrEmpty(_attribute.Prefix))
                {
                    // Bracketed prefixes become double-quoted and the name is quoted, so prefix
                    // [T0] with name ItemCode gives "T0"."ItemCode"; a bare prefix T0 stays
                    // unquoted.
                    asm.Add(string.Format("{0}.\"{1}\"", _attribute.Prefix.Replace("[", "\"").Replace("]", "\""), lastName));
                }
                else
                {
                    asm.Add(string.Format("\"{0}\"", lastName));
                }
            }

            asm.End(this);
        }
    }
}
