/*
 * Writes a T-SQL TOP clause as TOP followed by its count expression, adding PERCENT and WITH TIES
 * when the source clause sets them. SELECT, UPDATE and DELETE conversion all use it.
 */
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Expressions;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class TopClause : GrammarNode
    {
        readonly TLzTopClause _topClause;

        public TopClause(TLzTopClause topClause)
        {
            _topClause = topClause;
        }

        public override void Assembly(Assembler asm)
        {
            asm.Begin(this);
            asm.AddToken("TOP");
            asm.AddSpace();
            // The count is read from the raw node behind _ndExpr, cast to TLzCustomExpression, and
            // written through Expression.
            asm.Add(new Expression(_topClause._ndExpr.RawNode as TLzCustomExpression));
            if (_topClause.percent)
            {
                asm.AddSpace();
                asm.AddToken("PERCENT");
            }

            if (_topClause.withties)
            {
                asm.AddSpace();
                asm.AddToken("WITH TIES");
            }

            asm.End(this);
        }
    }
}
