/*
 * Base for output writers: grammar nodes call back into it to append text, and subclasses decide
 * how spaces, tokens and layout hooks turn into the Statement string.
 */
namespace Elderix.TSQLToHANA.Control
{
    internal abstract class Assembler
    {
        public string Statement = string.Empty;

        public bool AddEndAsTheLast;

        public bool AddDoBegin { get; set; }

        /// <summary>
        /// Double dispatch: the node writes itself into this assembler.
        /// </summary>
        public virtual void Add(GrammarNode node)
        {
            node.Assembly(this);
        }

        public abstract void Add(string right);

        public virtual void Begin(GrammarNode node)
        {
        }

        public virtual void Breakable()
        {
        }

        public virtual void DecreaseIndentation()
        {
        }

        public virtual void End(GrammarNode node)
        {
        }

        public virtual void IncreaseIndentation()
        {
        }

        public virtual void NewLine()
        {
        }

        /// <summary>
        /// Only sets the flag; calling it again changes nothing.
        /// </summary>
        public void InsertDoBeginIfNotInserted()
        {
            AddDoBegin = true;
        }

        public void InsertEndIfNotInserted()
        {
            AddEndAsTheLast = true;
        }

        public abstract void AddSpace();

        public abstract void AddToken(string right);
    }
}
