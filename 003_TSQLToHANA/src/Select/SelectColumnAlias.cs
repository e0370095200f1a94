/*
 * Writes a column alias as AS followed by a double-quoted name, after removing any quoting the
 * source alias carried.
 */
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class SelectColumnAlias : SelectItem
    {
        readonly TLz_AliasClause _attribute;

        public SelectColumnAlias(TLz_AliasClause attribute)
        {
            _attribute = attribute;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);
            asm.AddSpace();
            asm.AddToken("AS");
            asm.AddSpace();

            string alias = _attribute.aliastext;
            // One pair each of single quotes, brackets and double quotes is stripped, in that
            // order, so '[x]' becomes [x] and then x. The Length > 2 guard leaves an empty pair
            // such as '' as it is.
            if (alias.StartsWith("'") && alias.EndsWith("'") && alias.Length > 2)
                alias = alias.Substring(1, alias.Length - 2);
            if (alias.StartsWith("[") && alias.EndsWith("]") && alias.Length > 2)
                alias = alias.Substring(1, alias.Length - 2);
            if (alias.StartsWith("\"") && alias.EndsWith("\"") && alias.Length > 2)
                alias = alias.Substring(1, alias.Length - 2);

            asm.AddToken("\"");
            // Inner double quotes are doubled so the quoted name stays intact: Total "x" is
            // written as "Total ""x""".
            asm.Add(alias.Replace("\"", "\"\""));
            asm.AddToken("\"");

            asm.End(this);
        }
    }
}
