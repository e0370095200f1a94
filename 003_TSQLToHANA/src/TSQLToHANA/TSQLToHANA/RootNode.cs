/*
 * Sends one parsed statement to the renderer for its kind: insert, select, update, delete,
 * declare, set, block, IF/ELSE or WHILE. Converter creates one RootNode per top-level statement
 * and IfElseClause creates one per branch, so branches recurse through here. Any other statement
 * type throws with the statement's SQL in the message.
 */
using System;
using Elderix.TSQLToHANA.Action;
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Other;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA
{
    internal class RootNode : GrammarNode
    {
        private readonly TCustomSqlStatement _root;

        public RootNode(TCustomSqlStatement root)
        {
            _root = root;
        }

        public override void Assembly(Assembler asm)
        {
            switch (_root.SqlStatementType)
            {
            case TSqlStatementType.sstInsert:
                asm.Add(new InsertClause(_root as TInsertSqlStatement));
                break;
            case TSqlStatementType.sstSelect:
                asm.Add(new SelectClause(_root as TSelectSqlStatement));
                break;
            case TSqlStatementType.sstUpdate:
                asm.Add(new UpdateClause(_root as TUpdateSqlStatement));
                break;
            case TSqlStatementType.sstMssqlWhile:
                asm.Add(new WhileClause(_root as TMssqlIfElse));
                break;
            case TSqlStatementType.sstMssqlIfelse:
                // With setSelect true, a statement-level IF produces a complete SELECT CASE ...
                // END FROM Dummy query rather than a bare WHEN branch.
                asm.Add(new IfElseClause(_root as TMssqlIfElse, true));
                break;
            case TSqlStatementType.sstDelete:
                asm.Add(new DeleteClause(_root as TDeleteSqlStatement));
                break;
            case TSqlStatementType.sstMssqlDeclare:
                asm.Add(new DeclareClause(_root as TMssqlDeclare));
                break;
            case TSqlStatementType.sstMssqlBlock:
                asm.Add(new Block(_root as TMssqlBlock));
                break;
            case TSqlStatementType.sstMssqlSet:
                asm.Add(new SetDeclare(_root as TMssqlSet));
                break;
            default:
                throw new Exception("Unknown RootNode: " + _root.PrettySql);
            }
        }
    }
}
