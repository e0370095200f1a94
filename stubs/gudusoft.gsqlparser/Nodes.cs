// Stand-in for gudusoft.gsqlparser over Microsoft.SqlServer.TransactSql.ScriptDom: the node base, the
// source token and the lists. A node's text is the original SQL of the ScriptDom fragment it was made from.

using System.Collections;
using System.Collections.Generic;

namespace gudusoft.gsqlparser
{
    public class TLz_Node
    {
        private readonly string _text;

        internal TLz_Node(string text)
        {
            _text = text ?? string.Empty;
        }

        public string AsText
        {
            get { return _text; }
        }

        public string AsPrettyText
        {
            get { return _text; }
        }

        /// <summary>
        /// In this stub every node reports ntUNDEFINED, whatever it is, where the library's nodes
        /// report their own node tag; code that branches on Nodetype never takes a specific branch
        /// here.
        /// </summary>
        public TNodeTag Nodetype
        {
            get { return TNodeTag.ntUNDEFINED; }
        }

        public TLz_Node RawNode
        {
            get { return this; }
        }

        public override string ToString()
        {
            return _text;
        }
    }

    public class TSourceToken : TLz_Node
    {
        public readonly TTokenType TokenType;

        internal TSourceToken(string text, TTokenType tokenType = TTokenType.ttUnknown)
            : base(text)
        {
            TokenType = tokenType;
        }

        public string SourceCode
        {
            get { return AsText; }
        }
    }

    public class TLz_List : IEnumerable
    {
        public readonly List<TLz_Node> Items = new List<TLz_Node>();

        public int Count()
        {
            return Items.Count;
        }

        public TLz_Node get_Items(int index)
        {
            return Items[index];
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public class TSqlStatementList : TLz_List
    {
        public TCustomSqlStatement this[int index]
        {
            get { return (TCustomSqlStatement)Items[index]; }
        }
    }

    public class TLzFieldList : TLz_List
    {
        public TLzField get_Fields(int index)
        {
            return (TLzField)Items[index];
        }
    }

    public class TLzTableList : TLz_List
    {
    }

    public class TLzOrderByList : TLz_List
    {
    }
}
