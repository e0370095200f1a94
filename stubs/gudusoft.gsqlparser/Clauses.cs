// Stand-in for gudusoft.gsqlparser over Microsoft.SqlServer.TransactSql.ScriptDom: select list fields,
// tables and joins, TOP, ORDER BY and GROUP BY as 003_TSQLToHANA reads them.

namespace gudusoft.gsqlparser
{
    // A select list item (pfExpr, or pfReserved for * and T0.*), an insert column or an update assignment.
    public class TLzField : TLz_Node
    {
        internal TLzField(string text, TLzFieldType fieldType)
            : base(text)
        {
            FieldType = fieldType;
        }

        public TLzFieldType FieldType { get; internal set; }
        public TLzCustomExpression FieldExpr { get; internal set; }
        public TLz_AliasClause aliasclause { get; internal set; }

        // pfReserved: "T0" and "*" of T0.*.
        public string FieldPrefix { get; internal set; }
        public string FieldName { get; internal set; }

        // Not made by the stand-in (always null): a sub-query is a field expression (lzopBracket).
        public TCustomSqlStatement SubQuery { get; internal set; }
    }

    public class TLz_AliasClause
    {
        // The alias as written: Name, [Name] or 'Name'.
        public readonly string aliastext;

        internal TLz_AliasClause(string text)
        {
            aliastext = text;
        }
    }

    // A table of a FROM clause. The first table of each FROM item belongs to that item's join
    // (OwnerJoin); every table joined to it belongs to its join item (OwnerJoinItem).
    public class TLzTable : TLz_Node
    {
        internal TLzTable(string text, TLzTableType tableType)
            : base(text)
        {
            TableType = tableType;
        }

        public TLzTableType TableType { get; internal set; }
        public TLzJoin OwnerJoin { get; internal set; }
        public TLzJoinItem OwnerJoinItem { get; internal set; }

        // pftTable: the name's parts, the last one as written ("[@BOY_F3_TRACK]").
        public TLz_Attr TableAttr { get; internal set; }
        public string TableName { get; internal set; }

        // pftSubquery: the derived table.
        public TCustomSqlStatement SubQuery { get; internal set; }

        // As written, null without one.
        public string TableAlias { get; internal set; }
    }

    public class TLzJoin
    {
    }

    public class TLzJoinItem
    {
        internal TLzJoinItem(TSelectJoinType joinType, TLzCustomExpression joinQual)
        {
            JoinType = joinType;
            JoinQual = joinQual;
            JoinQualType = joinQual != null ? TSelectJoinQual.jqOn : TSelectJoinQual.jqNone;
        }

        public readonly TSelectJoinType JoinType;
        public readonly TSelectJoinQual JoinQualType;
        public readonly TLzCustomExpression JoinQual;
    }

    public class TLzTopClause
    {
        internal TLzTopClause(TLzCustomExpression expression, bool percent, bool withTies)
        {
            _ndExpr = expression;
            this.percent = percent;
            withties = withTies;
        }

        public readonly TLz_Node _ndExpr;
        public readonly bool percent;
        public readonly bool withties;
    }

    public class TLzOrderBy : TLz_Node
    {
        internal TLzOrderBy(string text)
            : base(text)
        {
        }

        public TLzCustomExpression SortExpr { get; internal set; }
        public TLzSortType SortType { get; internal set; }

        // Not made by the stand-in (always null): a sub-query is a sort expression (lzopBracket).
        public TCustomSqlStatement sortSubquery { get; internal set; }
    }

    public class TLzGroupBy
    {
        // TLzGroupByItem items.
        public readonly TLz_List GroupItems = new TLz_List();
    }

    public class TLzGroupByItem : TLz_Node
    {
        internal TLzGroupByItem(string text, TLzCustomExpression expression)
            : base(text)
        {
            _ndExpr = expression;
        }

        public readonly TLz_Node _ndExpr;
    }
}
