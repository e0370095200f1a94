// Stand-in for gudusoft.gsqlparser over Microsoft.SqlServer.TransactSql.ScriptDom: expressions. An
// expression is an operator (oper) over a left node (lexpr) and a right node (rexpr), with the operator's
// token (opname); a column or variable is lzopAttr over a TLz_Attr, a literal lzopConstant over its token.

namespace gudusoft.gsqlparser
{
    public class TLzCustomExpression : TLz_Node
    {
        internal TLzCustomExpression(string text, TLzOpType oper)
            : base(text)
        {
            this.oper = oper;
        }

        public TLzOpType oper { get; internal set; }
        public TLz_Node lexpr { get; internal set; }
        public TLz_Node rexpr { get; internal set; }
        public TSourceToken opname { get; internal set; }

        // The first token of the expression.
        public TSourceToken StartToken { get; internal set; }
    }

    public class TLzCaseExpression : TLzCustomExpression
    {
        // TLzCaseWhen items.
        public readonly TLz_List WhenThenList = new TLz_List();

        internal TLzCaseExpression(string text)
            : base(text, TLzOpType.lzopUnknown)
        {
        }

        // The input of a simple CASE (CASE x WHEN ...), null for a searched CASE.
        public TLzCustomExpression ConditionExpr { get; internal set; }

        // The ELSE value, null without one.
        public TLzCustomExpression DefaultExpr { get; internal set; }

        // Not made by the stand-in (always null).
        public TLz_Node WhenThenClause { get; internal set; }
        public TLz_Node ElseExpr { get; internal set; }
    }

    public class TLzCaseWhen : TLz_Node
    {
        // Always empty here.
        public readonly TLz_List SqlStatements = new TLz_List();

        internal TLzCaseWhen(string text)
            : base(text)
        {
        }

        public TLzCustomExpression WhenExpr { get; internal set; }
        public TLzCustomExpression ThenExpr { get; internal set; }
    }

    // A column, variable or object name: lastname is its last part as written ("[Code]"), Prefix what
    // stands before the last dot ("T0", "[db].dbo"); a table's name also has its parts as tokens.
    public class TLz_Attr : TLz_Node
    {
        internal TLz_Attr(string text)
            : base(text)
        {
        }

        public string lastname { get; internal set; }
        public string Prefix { get; internal set; }
        public TCustomSqlStatement OwnerStmt { get; internal set; }
        public TLzOwnerLocation Location { get; internal set; }

        public TSourceToken ServerNameToken { get; internal set; }
        public TSourceToken DatabaseNameToken { get; internal set; }
        public TSourceToken SchemaNameToken { get; internal set; }
        public TSourceToken ObjectNameToken { get; internal set; }
    }

    public class TLz_FuncCall : TLz_Node
    {
        // TLzCustomExpression items.
        public readonly TLz_List args = new TLz_List();

        internal TLz_FuncCall(string text)
            : base(text)
        {
        }

        public string FunctionName { get; internal set; }

        // The token before the arguments: "*" in COUNT(*), DISTINCT in COUNT(DISTINCT x); null otherwise.
        public TSourceToken _stArgPrefix { get; internal set; }

        // Not made by the stand-in (always null): CAST's type is in its argument "x AS type".
        public TLz_Node CastExpr { get; internal set; }
    }

    public class TLz_TypeName : TLz_Node
    {
        internal TLz_TypeName(string text)
            : base(text)
        {
        }

        public TLzFieldDataType ft { get; internal set; }

        // The first parameter: 50 in NVARCHAR(50), MAX in NVARCHAR(MAX); null without one.
        public TSourceToken _stPrecision { get; internal set; }

        // The second parameter: 2 in DECIMAL(19,2); null without one.
        public TSourceToken _stScale { get; internal set; }
    }
}
