// Stand-in for gudusoft.gsqlparser over Microsoft.SqlServer.TransactSql.ScriptDom: the enumerations
// that 003_TSQLToHANA reads. A value marked "stand-in" is the one for everything 003 does not tell apart.

namespace gudusoft.gsqlparser
{
    public enum TDbVendor
    {
        DbVMssql
    }

    public enum TSqlStatementType
    {
        sstUnknown, // stand-in: a statement 003 does not convert
        sstSelect,
        sstInsert,
        sstUpdate,
        sstDelete,
        sstMssqlDeclare,
        sstMssqlSet,
        sstMssqlIfelse,
        sstMssqlWhile,
        sstMssqlBlock
    }

    public enum TSelectSetType
    {
        stSimple,
        stUnion,
        stUnionAll,
        stMinus,
        stIntersect
    }

    public enum TLzOpType
    {
        lzopUnknown, // stand-in: an expression 003 does not convert
        lzopAttr,
        lzopConstant,
        lzopFuncCall,
        lzopAnd,
        lzopOr,
        lzopNot,
        lzopCompare,
        lzopArithmetic,
        pfoArithmetic,
        lzopIsNull,
        lzopIsNotNull,
        lzopIn,
        lzopNot2,
        lzopBetween,
        lzopNotBetween,
        lzopBetweenTo,
        lzopLike,
        lzopNotLike,
        lzopExists,
        lzopBracket,
        lzopparenthesis,
        lzopParenthesis,
        lzopCommaExpr,
        lzopTypename,
        lzopDot,
        lzopNoopcompare,
        lzopRegularExpression
    }

    public enum TTokenType
    {
        ttUnknown, // stand-in: a token 003 does not tell apart
        ttOpEQ,
        ttOpLG,
        ttOpNE,
        ttOpLT,
        ttOpLE,
        ttOpGT,
        ttOpGE,
        ttwCompanyDefinedFunctionName
    }

    public enum TNodeTag
    {
        ntUNDEFINED
    }

    public enum TLzFieldType
    {
        pfExpr,
        pfReserved,
        pfRowValue
    }

    public enum TLzTableType
    {
        pftTable,
        pftSubquery // stand-in: a derived table (SELECT ...) alias
    }

    public enum TSelectJoinType
    {
        jtNone,
        jtUnknown,
        jtInner,
        jtLeftOuter,
        jtLeftOuterExact,
        jtRightOuter,
        jtRightOuterExact,
        jtFull,
        jtCross,
        jtApplyAnotherSelect,
        jtForeignKey,
        jtCommaJoin
    }

    public enum TSelectJoinQual
    {
        jqNone, // stand-in: CROSS JOIN / APPLY, no ON
        jqOn
    }

    public enum TLzSortType
    {
        sttNone,
        sttAsc,
        sttDesc
    }

    public enum TLzOwnerLocation
    {
        lzlUnknown, // stand-in: anywhere but the arguments of a function call
        lzlFuncCallArgs
    }

    public enum TLzFieldDataType
    {
        pfdCustom,
        pfdType_int,
        pfdType_bigint,
        pfdType_Numeric,
        pfdType_decimal,
        pfdType_Float,
        pfdType_VarChar,
        pfdType_NVarChar,
        pfdType_XML,
        pfdType_Date,
        pfdTImestamp,
        pfdType_Time
    }
}
