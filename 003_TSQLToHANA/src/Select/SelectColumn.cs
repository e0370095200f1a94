/*
 * Writes one plain column reference of a select list. An optional prefix comes first, with its
 * brackets turned into double quotes, followed by the column name, which may be corrected for
 * casing.
 */
using System;
using Elderix.TSQLToHANA.Helpers;
using gudusoft.gsqlparser;
using Elderix.TSQLToHANA.Control;

namespace Elderix.TSQLToHANA.Action
{
    internal class SelectColumn : SelectItem
    {
        readonly TLzField _attribute;
        readonly string _fromClause;

        public SelectColumn(TLzField attribute, string fromClause)
        {
            _attribute = attribute;
            _fromClause = fromClause;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);
            // Every bracket in the prefix is replaced by a double quote, so [t] is written as "t".
            if (! String.IsNullOrEmpty(_attribute.FieldPrefix))
                asm.Add(new Prefix(_attribute.FieldPrefix.Replace("[", "\"").Replace("]", "\"")));

            // When the global Converter.DoCasingCorrection flag is set, the name goes through
            // DbUtil.FixColumnName with the FROM clause text; otherwise the source name is used
            // unchanged.
            if (Converter.DoCasingCorrection)
            {
                // Correct casing?
                string correctFieldName = DbUtil.FixColumnName(_fromClause, _attribute.FieldName);
                asm.Add(new Identifier(correctFieldName));
            }
            else
            {
                asm.Add(new Identifier(_attribute.FieldName));
            }

            asm.End(this);
        }
    }
}
