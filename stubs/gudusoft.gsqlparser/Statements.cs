// Stand-in for gudusoft.gsqlparser over Microsoft.SqlServer.TransactSql.ScriptDom: the statements, as
// 003_TSQLToHANA reads them (ScriptDom's SelectStatement, InsertStatement, ... reshaped by ScriptDomReshaper).

namespace gudusoft.gsqlparser
{
    public class TCustomSqlStatement : TLz_Node
    {
        public readonly TSqlStatementType SqlStatementType;

        // FROM (select, update, delete) or INTO (insert) tables, in source order, joined ones flattened.
        public readonly TLzTableList Tables = new TLzTableList();

        // Select list (select), column list (insert) or SET assignments (update).
        public readonly TLzFieldList Fields = new TLzFieldList();

        public TLzCustomExpression WhereClause { get; internal set; }

        internal TCustomSqlStatement(string text, TSqlStatementType type)
            : base(text)
        {
            SqlStatementType = type;
        }

        public string PrettySql
        {
            get { return AsText; }
        }
    }

    public class TSelectSqlStatement : TCustomSqlStatement
    {
        internal TSelectSqlStatement(string text)
            : base(text, TSqlStatementType.sstSelect)
        {
        }

        public TSelectSetType SelectSetType { get; internal set; }

        // The two sides of a UNION / EXCEPT / INTERSECT.
        public TSelectSqlStatement LeftStmt { get; internal set; }
        public TSelectSqlStatement RightStmt { get; internal set; }

        public TLzTopClause topclause { get; internal set; }

        // The DISTINCT token, null without it.
        public TSourceToken SelectDistinct { get; internal set; }

        // The text of the FROM clause after the word FROM, empty without one.
        public string FromClauseText { get; internal set; }

        public TLzGroupBy GroupbyClause { get; internal set; }
        public TLzCustomExpression HavingClause { get; internal set; }
        public TLzOrderByList SortClause { get; internal set; }
    }

    public class TInsertSqlStatement : TCustomSqlStatement
    {
        internal TInsertSqlStatement(string text)
            : base(text, TSqlStatementType.sstInsert)
        {
        }

        // The original text of the row values: "(a, b), (c, d)".
        public string MultiValueListText { get; internal set; }

        // The query of an INSERT ... SELECT, else null.
        public TCustomSqlStatement SubQuery { get; internal set; }
    }

    public class TUpdateSqlStatement : TCustomSqlStatement
    {
        internal TUpdateSqlStatement(string text)
            : base(text, TSqlStatementType.sstUpdate)
        {
        }

        public TLzTopClause TopClause { get; internal set; }
    }

    public class TDeleteSqlStatement : TCustomSqlStatement
    {
        internal TDeleteSqlStatement(string text)
            : base(text, TSqlStatementType.sstDelete)
        {
        }

        public TLzTopClause TopClause { get; internal set; }
    }

    // IF ... ELSE, and WHILE (SqlStatementType sstMssqlWhile, the body in ifstmt).
    public class TMssqlIfElse : TCustomSqlStatement
    {
        internal TMssqlIfElse(string text, TSqlStatementType type)
            : base(text, type)
        {
        }

        public TLzCustomExpression condition { get; internal set; }
        public TMssqlStmtItem ifstmt { get; internal set; }
        public TMssqlStmtItem elsestmt { get; internal set; }

        public bool haselse
        {
            get { return elsestmt != null; }
        }
    }

    public class TMssqlStmtItem
    {
        public readonly TCustomSqlStatement _sqlstmt;

        internal TMssqlStmtItem(TCustomSqlStatement statement)
        {
            _sqlstmt = statement;
        }
    }

    public class TMssqlBlock : TCustomSqlStatement
    {
        public readonly TSqlStatementList SqlStatements = new TSqlStatementList();

        internal TMssqlBlock(string text)
            : base(text, TSqlStatementType.sstMssqlBlock)
        {
        }
    }

    public class TMssqlDeclare : TCustomSqlStatement
    {
        // _TMssql_declare_var items.
        public readonly TLz_List vars = new TLz_List();

        internal TMssqlDeclare(string text)
            : base(text, TSqlStatementType.sstMssqlDeclare)
        {
        }
    }

    public class _TMssql_declare_var : TLz_Node
    {
        public readonly TSourceToken _var_name;
        public readonly TLz_TypeName _datatype;

        internal _TMssql_declare_var(string text, TSourceToken name, TLz_TypeName dataType)
            : base(text)
        {
            _var_name = name;
            _datatype = dataType;
        }
    }

    // SET @variable = expression.
    public class TMssqlSet : TCustomSqlStatement
    {
        internal TMssqlSet(string text)
            : base(text, TSqlStatementType.sstMssqlSet)
        {
        }

        public TLzCustomExpression VarExpr { get; internal set; }
    }
}
