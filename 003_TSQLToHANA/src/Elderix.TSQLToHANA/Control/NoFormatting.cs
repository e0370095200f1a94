/*
 * Assembler that writes tokens and spaces straight into Statement and ignores line breaks, so a
 * whole conversion comes out on one line; its ToString returns that accumulated text.
 */
namespace Elderix.TSQLToHANA.Control
{
    internal class NoFormatting : Assembler
    {
        private bool _didInsertDoBegin;

        public override void Add(string right)
        {
            Statement += right;
        }

        public override void Add(GrammarNode node)
        {
            node.Assembly(this);
        }

        public override void AddSpace()
        {
            Statement += " ";
        }

        public override void AddToken(string right)
        {
            Statement += right;
        }

        public override void NewLine()
        {
        }

        public override string ToString()
        {
            return Statement;
        }
    }
}
