// Stand-in for gudusoft.gsqlparser over Microsoft.SqlServer.TransactSql.ScriptDom: turns ScriptDom's tree
// into the statements, tables and expressions 003_TSQLToHANA reads. Texts are cut from the original SQL by
// the fragments' offsets. A shape that 003 has no rule for is refused with NotSupportedException.

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace gudusoft.gsqlparser
{
    /// <summary>
    /// Reshapes one parsed ScriptDom statement into the library's statement objects: Statement
    /// dispatches on the statement type, the per-statement builders fill tables, fields, clauses
    /// and nested selects, and Expr recurses through scalar and boolean expressions. The _owner
    /// field is the state they share: each statement builder saves it, points it at the statement
    /// it is building while it builds that statement's parts, and restores it afterwards, so every
    /// TLz_Attr's OwnerStmt names the innermost enclosing statement, a nested SELECT included. The
    /// SQL string and token list given to the constructor must belong to the same parse, because
    /// fragment and token offsets index into that string. A statement type with no case here
    /// becomes an sstUnknown statement rather than an error.
    /// </summary>
    internal class ScriptDomReshaper
    {
        private readonly string _sql;
        private readonly IList<TSqlParserToken> _tokens;

        // The statement whose parts are being reshaped (TLz_Attr.OwnerStmt).
        private TCustomSqlStatement _owner;

        internal ScriptDomReshaper(string sql, IList<TSqlParserToken> tokens)
        {
            _sql = sql;
            _tokens = tokens;
        }

        internal TCustomSqlStatement Statement(TSqlStatement statement)
        {
            switch (statement)
            {
                case SelectStatement select:
                    if (select.Into != null || select.On != null || select.WithCtesAndXmlNamespaces != null ||
                        select.ComputeClauses.Count > 0)
                        throw Unsupported(select);
                    return Select(select.QueryExpression, Text(select));
                case InsertStatement insert:
                    return Insert(insert);
                case UpdateStatement update:
                    return Update(update);
                case DeleteStatement delete:
                    return Delete(delete);
                case DeclareVariableStatement declare:
                    return Declare(declare);
                case SetVariableStatement set:
                    return Set(set);
                case IfStatement ifStatement:
                    return IfElse(ifStatement);
                case WhileStatement whileStatement:
                    return While(whileStatement);
                case BeginEndBlockStatement block:
                    return Block(block);
                default:
                    return new TCustomSqlStatement(Text(statement), TSqlStatementType.sstUnknown);
            }
        }

        private TSelectSqlStatement Select(QueryExpression query, string text)
        {
            while (query is QueryParenthesisExpression parenthesis && parenthesis.OrderByClause == null)
                query = parenthesis.QueryExpression;
            if (query.ForClause != null)
                throw Unsupported(query);

            var statement = new TSelectSqlStatement(text);
            var owner = _owner;
            _owner = statement;

            switch (query)
            {
                case BinaryQueryExpression binary:
                    switch (binary.BinaryQueryExpressionType)
                    {
                        case BinaryQueryExpressionType.Union:
                            statement.SelectSetType = binary.All ? TSelectSetType.stUnionAll : TSelectSetType.stUnion;
                            break;
                        case BinaryQueryExpressionType.Except:
                            statement.SelectSetType = TSelectSetType.stMinus;
                            break;
                        default:
                            statement.SelectSetType = TSelectSetType.stIntersect;
                            break;
                    }

                    statement.LeftStmt = Select(binary.FirstQueryExpression, Text(binary.FirstQueryExpression));
                    statement.RightStmt = Select(binary.SecondQueryExpression, Text(binary.SecondQueryExpression));
                    break;

                case QuerySpecification specification:
                    statement.SelectSetType = TSelectSetType.stSimple;
                    statement.topclause = Top(specification.TopRowFilter);
                    if (specification.UniqueRowFilter == UniqueRowFilter.Distinct)
                        statement.SelectDistinct = new TSourceToken("DISTINCT");
                    foreach (var element in specification.SelectElements)
                        statement.Fields.Items.Add(Field(element));

                    statement.FromClauseText = string.Empty;
                    if (specification.FromClause != null)
                    {
                        var references = specification.FromClause.TableReferences;
                        statement.FromClauseText = Text(references[0], references[references.Count - 1]);
                        foreach (var reference in references)
                            Table(reference, statement.Tables, new TLzJoin(), null);
                    }

                    statement.WhereClause = Where(specification.WhereClause);
                    statement.GroupbyClause = GroupBy(specification.GroupByClause);
                    if (specification.HavingClause != null)
                        statement.HavingClause = Expr(specification.HavingClause.SearchCondition);
                    break;

                default:
                    throw Unsupported(query);
            }

            // OFFSET ... FETCH stays in the statement's text, where 003 reads it.
            statement.SortClause = OrderBy(query.OrderByClause);

            _owner = owner;
            return statement;
        }

        private TInsertSqlStatement Insert(InsertStatement insert)
        {
            var specification = insert.InsertSpecification;
            var values = specification.InsertSource as ValuesInsertSource;
            var select = specification.InsertSource as SelectInsertSource;
            if (values == null && select == null || values?.IsDefaultValues == true || insert.WithCtesAndXmlNamespaces != null ||
                specification.OutputClause != null || specification.OutputIntoClause != null)
                throw Unsupported(insert);

            var statement = new TInsertSqlStatement(Text(insert));
            var owner = _owner;
            _owner = statement;

            Table(specification.Target, statement.Tables, new TLzJoin(), null);
            foreach (var column in specification.Columns)
                statement.Fields.Items.Add(new TLzField(Text(column), TLzFieldType.pfExpr) { FieldExpr = Expr(column) });
            if (select != null)
                statement.SubQuery = Select(select.Select, Text(select.Select));
            else
                statement.MultiValueListText = Text(values.RowValues[0], values.RowValues[values.RowValues.Count - 1]);

            _owner = owner;
            return statement;
        }

        private TUpdateSqlStatement Update(UpdateStatement update)
        {
            var specification = update.UpdateSpecification;
            if (specification.FromClause != null || update.WithCtesAndXmlNamespaces != null ||
                specification.OutputClause != null || specification.OutputIntoClause != null)
                throw Unsupported(update);

            var statement = new TUpdateSqlStatement(Text(update));
            var owner = _owner;
            _owner = statement;

            statement.TopClause = Top(specification.TopRowFilter);
            Table(specification.Target, statement.Tables, new TLzJoin(), null);
            foreach (var clause in specification.SetClauses)
            {
                var assignment = clause as AssignmentSetClause;
                if (assignment == null || assignment.Column == null || assignment.Variable != null)
                    throw Unsupported(clause);

                var op = assignment.AssignmentKind == AssignmentKind.Equals
                    ? new TSourceToken("=", TTokenType.ttOpEQ)
                    : new TSourceToken(assignment.AssignmentKind.ToString());
                statement.Fields.Items.Add(new TLzField(Text(assignment), TLzFieldType.pfExpr)
                {
                    FieldExpr = Expression(Text(assignment), assignment, TLzOpType.lzopCompare,
                        Expr(assignment.Column), op, Expr(assignment.NewValue))
                });
            }

            statement.WhereClause = Where(specification.WhereClause);

            _owner = owner;
            return statement;
        }

        private TDeleteSqlStatement Delete(DeleteStatement delete)
        {
            var specification = delete.DeleteSpecification;
            if (specification.FromClause != null || delete.WithCtesAndXmlNamespaces != null ||
                specification.OutputClause != null || specification.OutputIntoClause != null)
                throw Unsupported(delete);

            var statement = new TDeleteSqlStatement(Text(delete));
            var owner = _owner;
            _owner = statement;

            statement.TopClause = Top(specification.TopRowFilter);
            Table(specification.Target, statement.Tables, new TLzJoin(), null);
            statement.WhereClause = Where(specification.WhereClause);

            _owner = owner;
            return statement;
        }

        private TMssqlDeclare Declare(DeclareVariableStatement declare)
        {
            var statement = new TMssqlDeclare(Text(declare));
            foreach (var element in declare.Declarations)
                statement.vars.Items.Add(new _TMssql_declare_var(Text(element),
                    new TSourceToken(Text(element.VariableName)), TypeName(element.DataType)));
            return statement;
        }

        private TMssqlSet Set(SetVariableStatement set)
        {
            if (set.AssignmentKind != AssignmentKind.Equals || set.Expression == null)
                throw Unsupported(set);

            var statement = new TMssqlSet(Text(set));
            var owner = _owner;
            _owner = statement;
            statement.VarExpr = Expr(set.Expression);
            _owner = owner;
            return statement;
        }

        private TMssqlIfElse IfElse(IfStatement ifStatement)
        {
            var statement = new TMssqlIfElse(Text(ifStatement), TSqlStatementType.sstMssqlIfelse);
            var owner = _owner;
            _owner = statement;
            statement.condition = Expr(ifStatement.Predicate);
            _owner = owner;

            statement.ifstmt = new TMssqlStmtItem(Statement(ifStatement.ThenStatement));
            if (ifStatement.ElseStatement != null)
                statement.elsestmt = new TMssqlStmtItem(Statement(ifStatement.ElseStatement));
            return statement;
        }

        private TMssqlIfElse While(WhileStatement whileStatement)
        {
            var statement = new TMssqlIfElse(Text(whileStatement), TSqlStatementType.sstMssqlWhile);
            var owner = _owner;
            _owner = statement;
            statement.condition = Expr(whileStatement.Predicate);
            _owner = owner;

            statement.ifstmt = new TMssqlStmtItem(Statement(whileStatement.Statement));
            return statement;
        }

        private TMssqlBlock Block(BeginEndBlockStatement block)
        {
            var statement = new TMssqlBlock(Text(block));
            foreach (var inner in block.StatementList.Statements)
                statement.SqlStatements.Items.Add(Statement(inner));
            return statement;
        }

        private TLzField Field(SelectElement element)
        {
            switch (element)
            {
                case SelectScalarExpression scalar:
                    return new TLzField(Text(scalar), TLzFieldType.pfExpr)
                    {
                        FieldExpr = Expr(scalar.Expression),
                        aliasclause = scalar.ColumnName == null ? null : new TLz_AliasClause(Text(scalar.ColumnName))
                    };
                case SelectStarExpression star:
                    return new TLzField(Text(star), TLzFieldType.pfReserved)
                    {
                        FieldPrefix = star.Qualifier == null ? string.Empty : Text(star.Qualifier),
                        FieldName = "*"
                    };
                default:
                    throw Unsupported(element);
            }
        }

        // Adds the tables of one FROM item to the list, left to right: the first one owned by the item's
        // join, each joined one by its join item. Table hints (WITH (NOLOCK)) are dropped.
        private void Table(TableReference reference, TLzTableList tables, TLzJoin join, TLzJoinItem item)
        {
            switch (reference)
            {
                case QualifiedJoin qualified:
                    Table(qualified.FirstTableReference, tables, join, item);
                    Joined(qualified.SecondTableReference, tables,
                        new TLzJoinItem(JoinType(qualified.QualifiedJoinType), Expr(qualified.SearchCondition)));
                    break;
                case UnqualifiedJoin unqualified:
                    Table(unqualified.FirstTableReference, tables, join, item);
                    Joined(unqualified.SecondTableReference, tables, new TLzJoinItem(
                        unqualified.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin
                            ? TSelectJoinType.jtCross
                            : TSelectJoinType.jtApplyAnotherSelect, null));
                    break;
                case NamedTableReference named:
                    if (named.TableSampleClause != null || named.TemporalClause != null)
                        throw Unsupported(named);
                    var name = named.SchemaObject;
                    tables.Items.Add(new TLzTable(Text(named), TLzTableType.pftTable)
                    {
                        OwnerJoin = join,
                        OwnerJoinItem = item,
                        TableAttr = new TLz_Attr(Text(name))
                        {
                            ServerNameToken = Token(name.ServerIdentifier),
                            DatabaseNameToken = Token(name.DatabaseIdentifier),
                            SchemaNameToken = Token(name.SchemaIdentifier),
                            ObjectNameToken = Token(name.BaseIdentifier)
                        },
                        TableName = Text(name.BaseIdentifier),
                        TableAlias = named.Alias == null ? null : Text(named.Alias)
                    });
                    break;
                case QueryDerivedTable derived:
                    if (derived.Columns.Count > 0)
                        throw Unsupported(derived);
                    tables.Items.Add(new TLzTable(Text(derived), TLzTableType.pftSubquery)
                    {
                        OwnerJoin = join,
                        OwnerJoinItem = item,
                        SubQuery = Select(derived.QueryExpression, Text(derived.QueryExpression)),
                        TableAlias = derived.Alias == null ? null : Text(derived.Alias)
                    });
                    break;
                default:
                    throw Unsupported(reference);
            }
        }

        // The right side of a join: one table (003 writes "JOIN table ON ..." for each).
        private void Joined(TableReference reference, TLzTableList tables, TLzJoinItem item)
        {
            if (!(reference is NamedTableReference) && !(reference is QueryDerivedTable))
                throw Unsupported(reference);
            Table(reference, tables, null, item);
        }

        private static TSelectJoinType JoinType(QualifiedJoinType type)
        {
            switch (type)
            {
                case QualifiedJoinType.Inner:
                    return TSelectJoinType.jtInner;
                case QualifiedJoinType.LeftOuter:
                    return TSelectJoinType.jtLeftOuter;
                case QualifiedJoinType.RightOuter:
                    return TSelectJoinType.jtRightOuter;
                default:
                    return TSelectJoinType.jtFull;
            }
        }

        private TLzTopClause Top(TopRowFilter top)
        {
            return top == null ? null : new TLzTopClause(Expr(top.Expression), top.Percent, top.WithTies);
        }

        private TLzCustomExpression Where(WhereClause where)
        {
            if (where == null)
                return null;
            if (where.Cursor != null)
                throw Unsupported(where);
            return Expr(where.SearchCondition);
        }

        private TLzGroupBy GroupBy(GroupByClause groupBy)
        {
            if (groupBy == null)
                return null;
            if (groupBy.All || groupBy.GroupByOption != GroupByOption.None)
                throw Unsupported(groupBy);

            var result = new TLzGroupBy();
            foreach (var specification in groupBy.GroupingSpecifications)
            {
                var expression = specification as ExpressionGroupingSpecification;
                if (expression == null)
                    throw Unsupported(specification);
                result.GroupItems.Items.Add(new TLzGroupByItem(Text(expression), Expr(expression.Expression)));
            }

            return result;
        }

        private TLzOrderByList OrderBy(OrderByClause orderBy)
        {
            if (orderBy == null)
                return null;

            var result = new TLzOrderByList();
            foreach (var element in orderBy.OrderByElements)
                result.Items.Add(new TLzOrderBy(Text(element))
                {
                    SortExpr = Expr(element.Expression),
                    SortType = element.SortOrder == SortOrder.Ascending ? TLzSortType.sttAsc
                        : element.SortOrder == SortOrder.Descending ? TLzSortType.sttDesc
                        : TLzSortType.sttNone
                });
            return result;
        }

        // inArgs: the expression stands in the arguments of a function call (TLz_Attr.Location); a
        // sub-query starts afresh.
        private TLzCustomExpression Expr(TSqlFragment fragment, bool inArgs = false)
        {
            switch (fragment)
            {
                case null:
                    return null;

                case ColumnReferenceExpression column:
                    var parts = column.MultiPartIdentifier == null
                        ? new List<Identifier>()
                        : column.MultiPartIdentifier.Identifiers.ToList();
                    if (column.ColumnType == ColumnType.Wildcard)
                        return Attr(column, "*", parts.Count > 0 ? Text(parts[0], parts[parts.Count - 1]) : string.Empty, inArgs);
                    if (parts.Count == 0)
                        return Attr(column, Text(column), string.Empty, inArgs);
                    return Attr(column, Text(parts[parts.Count - 1]),
                        parts.Count > 1 ? Text(parts[0], parts[parts.Count - 2]) : string.Empty, inArgs);

                case VariableReference _:
                case GlobalVariableExpression _:
                    return Attr(fragment, Text(fragment), string.Empty, inArgs);

                case Literal literal:
                    return Expression(literal, TLzOpType.lzopConstant, new TSourceToken(Text(literal)), null, null);

                case UnaryExpression unary when unary.Expression is Literal &&
                                                unary.UnaryExpressionType != UnaryExpressionType.BitwiseNot:
                    // -1: one constant, as it is written
                    return Expression(unary, TLzOpType.lzopConstant, new TSourceToken(Text(unary)), null, null);

                case BinaryExpression binary:
                    return Expression(binary, TLzOpType.lzopArithmetic, Expr(binary.FirstExpression, inArgs),
                        new TSourceToken(Operator(binary.BinaryExpressionType)), Expr(binary.SecondExpression, inArgs));

                case ParenthesisExpression parenthesis:
                    return Expression(parenthesis, TLzOpType.lzopparenthesis, Expr(parenthesis.Expression, inArgs), null, null);

                case ScalarSubquery subquery:
                    return Expression(subquery, TLzOpType.lzopBracket,
                        Select(subquery.QueryExpression, Text(subquery.QueryExpression)), null, null);

                case FunctionCall call:
                    if (call.OverClause != null || call.WithinGroupClause != null)
                        throw Unsupported(call);
                    if (call.Parameters.Count == 1 && call.Parameters[0] is ColumnReferenceExpression star &&
                        star.ColumnType == ColumnType.Wildcard)
                        return Call(call, Text(call.FunctionName), new TLzCustomExpression[0], new TSourceToken(Text(star)));
                    return Call(call, Text(call.FunctionName), call.Parameters.Select(p => Expr(p, true)),
                        call.UniqueRowFilter == UniqueRowFilter.Distinct ? new TSourceToken("DISTINCT") : null);

                case CastCall cast:
                    // one argument: "x AS type"
                    var asType = Expression(Text(cast.Parameter, cast.DataType), cast.Parameter, TLzOpType.lzopNoopcompare,
                        Expr(cast.Parameter, true), new TSourceToken("AS"), TypeExpr(cast.DataType));
                    return Call(cast, "CAST", new[] { asType }, null);

                case ConvertCall convert:
                    var convertArgs = new List<TLzCustomExpression> { TypeExpr(convert.DataType), Expr(convert.Parameter, true) };
                    if (convert.Style != null)
                        convertArgs.Add(Expr(convert.Style, true));
                    return Call(convert, "CONVERT", convertArgs, null);

                case CoalesceExpression coalesce:
                    return Call(coalesce, "COALESCE", coalesce.Expressions.Select(e => Expr(e, true)), null);

                case SearchedCaseExpression searched:
                    return Case(searched, null, searched.WhenClauses.Select(w =>
                        When(w, Expr(w.WhenExpression, inArgs), Expr(w.ThenExpression, inArgs))), searched.ElseExpression, inArgs);

                case SimpleCaseExpression simple:
                    return Case(simple, Expr(simple.InputExpression, inArgs), simple.WhenClauses.Select(w =>
                        When(w, Expr(w.WhenExpression, inArgs), Expr(w.ThenExpression, inArgs))), simple.ElseExpression, inArgs);

                case BooleanBinaryExpression logical:
                    return Expression(logical,
                        logical.BinaryExpressionType == BooleanBinaryExpressionType.And ? TLzOpType.lzopAnd : TLzOpType.lzopOr,
                        Expr(logical.FirstExpression, inArgs), null, Expr(logical.SecondExpression, inArgs));

                case BooleanComparisonExpression comparison:
                    return Expression(comparison, TLzOpType.lzopCompare, Expr(comparison.FirstExpression, inArgs),
                        Comparison(comparison.ComparisonType), Expr(comparison.SecondExpression, inArgs));

                case BooleanParenthesisExpression parenthesis:
                    return Expression(parenthesis, TLzOpType.lzopparenthesis, Expr(parenthesis.Expression, inArgs), null, null);

                case BooleanNotExpression not:
                    return Expression(not, TLzOpType.lzopNot, null, null, Expr(not.Expression, inArgs));

                case BooleanIsNullExpression isNull:
                    return Expression(isNull, isNull.IsNot ? TLzOpType.lzopIsNotNull : TLzOpType.lzopIsNull,
                        Expr(isNull.Expression, inArgs), null, null);

                case BooleanTernaryExpression between:
                    // x BETWEEN (low AND high)
                    var range = Expression(Text(between.SecondExpression, between.ThirdExpression), between.SecondExpression,
                        TLzOpType.lzopBetweenTo, Expr(between.SecondExpression, inArgs), null, Expr(between.ThirdExpression, inArgs));
                    return Expression(between,
                        between.TernaryExpressionType == BooleanTernaryExpressionType.Between ? TLzOpType.lzopBetween : TLzOpType.lzopNotBetween,
                        Expr(between.FirstExpression, inArgs), null, range);

                case InPredicate inPredicate:
                    TLzCustomExpression list;
                    if (inPredicate.Subquery != null)
                    {
                        list = Expr(inPredicate.Subquery, inArgs);
                    }
                    else
                    {
                        // (a, b, c): a parenthesis around comma expressions
                        var values = inPredicate.Values;
                        list = Expr(values[0], inArgs);
                        for (var i = 1; i < values.Count; i++)
                            list = Expression(Text(values[0], values[i]), values[0], TLzOpType.lzopCommaExpr,
                                list, null, Expr(values[i], inArgs));
                        list = Expression("(" + list.AsText + ")", values[0], TLzOpType.lzopparenthesis, list, null, null);
                    }

                    return Expression(inPredicate, inPredicate.NotDefined ? TLzOpType.lzopNot2 : TLzOpType.lzopIn,
                        Expr(inPredicate.Expression, inArgs), null, list);

                case LikePredicate like:
                    if (like.EscapeExpression != null)
                        throw Unsupported(like);
                    return Expression(like, like.NotDefined ? TLzOpType.lzopNotLike : TLzOpType.lzopLike,
                        Expr(like.FirstExpression, inArgs), null, Expr(like.SecondExpression, inArgs));

                case ExistsPredicate exists:
                    return Expression(exists, TLzOpType.lzopExists, null, null,
                        Select(exists.Subquery.QueryExpression, Text(exists.Subquery.QueryExpression)));

                default:
                    throw Unsupported(fragment);
            }
        }

        private TLzCustomExpression Attr(TSqlFragment fragment, string lastName, string prefix, bool inArgs)
        {
            var attr = new TLz_Attr(Text(fragment))
            {
                lastname = lastName,
                Prefix = prefix,
                OwnerStmt = _owner,
                Location = inArgs ? TLzOwnerLocation.lzlFuncCallArgs : TLzOwnerLocation.lzlUnknown
            };
            return Expression(fragment, TLzOpType.lzopAttr, attr, null, null);
        }

        private TLzCustomExpression Call(TSqlFragment fragment, string name, IEnumerable<TLzCustomExpression> args,
            TSourceToken argPrefix)
        {
            var call = new TLz_FuncCall(Text(fragment)) { FunctionName = name, _stArgPrefix = argPrefix };
            call.args.Items.AddRange(args);
            return Expression(fragment, TLzOpType.lzopFuncCall, call, null, null);
        }

        private TLzCaseExpression Case(TSqlFragment fragment, TLzCustomExpression input, IEnumerable<TLzCaseWhen> whens,
            ScalarExpression elseExpression, bool inArgs)
        {
            var result = new TLzCaseExpression(Text(fragment))
            {
                ConditionExpr = input,
                DefaultExpr = Expr(elseExpression, inArgs),
                StartToken = FirstToken(fragment)
            };
            result.WhenThenList.Items.AddRange(whens);
            return result;
        }

        private TLzCaseWhen When(WhenClause when, TLzCustomExpression whenExpression, TLzCustomExpression thenExpression)
        {
            return new TLzCaseWhen(Text(when)) { WhenExpr = whenExpression, ThenExpr = thenExpression };
        }

        private TLzCustomExpression TypeExpr(DataTypeReference dataType)
        {
            return Expression(dataType, TLzOpType.lzopTypename, TypeName(dataType), null, null);
        }

        private TLz_TypeName TypeName(DataTypeReference dataType)
        {
            var result = new TLz_TypeName(Text(dataType)) { ft = TLzFieldDataType.pfdCustom };
            if (dataType is XmlDataTypeReference)
                result.ft = TLzFieldDataType.pfdType_XML;
            if (dataType is SqlDataTypeReference sqlType)
            {
                switch (sqlType.SqlDataTypeOption)
                {
                    case SqlDataTypeOption.Int:
                        result.ft = TLzFieldDataType.pfdType_int;
                        break;
                    case SqlDataTypeOption.BigInt:
                        result.ft = TLzFieldDataType.pfdType_bigint;
                        break;
                    case SqlDataTypeOption.Numeric:
                        result.ft = TLzFieldDataType.pfdType_Numeric;
                        break;
                    case SqlDataTypeOption.Decimal:
                        result.ft = TLzFieldDataType.pfdType_decimal;
                        break;
                    case SqlDataTypeOption.Float:
                        result.ft = TLzFieldDataType.pfdType_Float;
                        break;
                    case SqlDataTypeOption.VarChar:
                        result.ft = TLzFieldDataType.pfdType_VarChar;
                        break;
                    case SqlDataTypeOption.NVarChar:
                        result.ft = TLzFieldDataType.pfdType_NVarChar;
                        break;
                    case SqlDataTypeOption.Date:
                        result.ft = TLzFieldDataType.pfdType_Date;
                        break;
                    case SqlDataTypeOption.DateTime:
                    case SqlDataTypeOption.DateTime2:
                    case SqlDataTypeOption.SmallDateTime:
                        result.ft = TLzFieldDataType.pfdTImestamp;
                        break;
                    case SqlDataTypeOption.Time:
                        result.ft = TLzFieldDataType.pfdType_Time;
                        break;
                }
            }

            if (dataType is ParameterizedDataTypeReference parameterized && parameterized.Parameters.Count > 0)
            {
                var first = parameterized.Parameters[0];
                result._stPrecision = new TSourceToken(Text(first),
                    first is MaxLiteral ? TTokenType.ttwCompanyDefinedFunctionName : TTokenType.ttUnknown);
                if (parameterized.Parameters.Count > 1)
                    result._stScale = new TSourceToken(Text(parameterized.Parameters[1]));
            }

            return result;
        }

        private static TSourceToken Comparison(BooleanComparisonType type)
        {
            switch (type)
            {
                case BooleanComparisonType.Equals:
                    return new TSourceToken("=", TTokenType.ttOpEQ);
                case BooleanComparisonType.NotEqualToBrackets:
                    return new TSourceToken("<>", TTokenType.ttOpLG);
                case BooleanComparisonType.NotEqualToExclamation:
                    return new TSourceToken("!=", TTokenType.ttOpNE);
                case BooleanComparisonType.LessThan:
                    return new TSourceToken("<", TTokenType.ttOpLT);
                case BooleanComparisonType.LessThanOrEqualTo:
                    return new TSourceToken("<=", TTokenType.ttOpLE);
                case BooleanComparisonType.GreaterThan:
                    return new TSourceToken(">", TTokenType.ttOpGT);
                case BooleanComparisonType.GreaterThanOrEqualTo:
                    return new TSourceToken(">=", TTokenType.ttOpGE);
                default:
                    return new TSourceToken(type.ToString());
            }
        }

        private static string Operator(BinaryExpressionType type)
        {
            switch (type)
            {
                case BinaryExpressionType.Add:
                    return "+";
                case BinaryExpressionType.Subtract:
                    return "-";
                case BinaryExpressionType.Multiply:
                    return "*";
                case BinaryExpressionType.Divide:
                    return "/";
                case BinaryExpressionType.Modulo:
                    return "%";
                case BinaryExpressionType.BitwiseAnd:
                    return "&";
                case BinaryExpressionType.BitwiseOr:
                    return "|";
                default:
                    return "^";
            }
        }

        private TLzCustomExpression Expression(TSqlFragment fragment, TLzOpType oper, TLz_Node left, TSourceToken op,
            TLz_Node right)
        {
            return Expression(Text(fragment), fragment, oper, left, op, right);
        }

        private TLzCustomExpression Expression(string text, TSqlFragment first, TLzOpType oper, TLz_Node left,
            TSourceToken op, TLz_Node right)
        {
            return new TLzCustomExpression(text, oper)
            {
                lexpr = left,
                opname = op,
                rexpr = right,
                StartToken = FirstToken(first)
            };
        }

        private TSourceToken Token(Identifier identifier)
        {
            return identifier == null || identifier.StartOffset < 0 ? null : new TSourceToken(Text(identifier));
        }

        private TSourceToken FirstToken(TSqlFragment fragment)
        {
            if (fragment.FirstTokenIndex < 0 || _tokens == null)
                return null;
            var token = _tokens[fragment.FirstTokenIndex];
            return new TSourceToken(_sql.Substring(token.Offset, token.Text.Length));
        }

        private string Text(TSqlFragment fragment)
        {
            return fragment == null || fragment.StartOffset < 0
                ? string.Empty
                : _sql.Substring(fragment.StartOffset, fragment.FragmentLength);
        }

        // From the start of the first fragment to the end of the last.
        private string Text(TSqlFragment first, TSqlFragment last)
        {
            return _sql.Substring(first.StartOffset, last.StartOffset + last.FragmentLength - first.StartOffset);
        }

        private NotSupportedException Unsupported(TSqlFragment fragment)
        {
            return new NotSupportedException("The T-SQL to HANA conversion does not take this " +
                                             fragment.GetType().Name + ": " + Text(fragment));
        }
    }
}
