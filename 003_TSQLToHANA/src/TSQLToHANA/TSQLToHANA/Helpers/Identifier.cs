/*
 * Renders a name as a double-quoted HANA identifier. Brace tokens, @ variables, quoted literals
 * longer than two characters and * are the exceptions, handled by the branches below.
 */
using Elderix.TSQLToHANA.Control;

namespace Elderix.TSQLToHANA.Helpers
{
    internal class Identifier : GrammarNode
    {
        private string _name;

        public Identifier(string name)
        {
            _name = name;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);

            if (_name.StartsWith("{"))
            {
                asm.Add(_name);
            }
            else if (_name.StartsWith("@"))
            {
                // Every @ in the name is removed, not just the leading one, so @id becomes id.
                asm.Add(_name.Replace("@", string.Empty));
            }
            else if (_name.StartsWith("'") && _name.EndsWith("'") && _name.Length > 2)
            {
                asm.Add(_name);
            }
            else if (_name.ToUpperInvariant() == "*")
            {
                asm.Add(_name);
            }
            else
            {
                // One pair of brackets or double quotes around the name is removed before quoting,
                // and inner quotes are doubled. So [Order Date] gives "Order Date" and a"b gives
                // "a""b".
                if (_name.StartsWith("[") && _name.EndsWith("]") && _name.Length > 2)
                    _name = _name.Substring(1, _name.Length - 2);

                if (_name.StartsWith("\"") && _name.EndsWith("\"") && _name.Length > 2)
                    _name = _name.Substring(1, _name.Length - 2);

                asm.AddToken("\"");
                asm.Add(_name.Replace("\"", "\"\""));
                asm.AddToken("\"");
            }

            asm.End(this);
        }
    }
}
