/*
 * Converts a T-SQL DECLARE statement into one DECLARE per variable. The output goes inside a DO
 * BEGIN ... END block, which the assembler adds only when one has not already been inserted.
 */
using Elderix.TSQLToHANA.Control;
using Elderix.TSQLToHANA.Helpers;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Action
{
    internal class DeclareClause : GrammarNode
    {
        readonly TMssqlDeclare _statement;

        public DeclareClause(TMssqlDeclare statement)
        {
            _statement = statement;
        }

        public override void Assembly(Assembler asm)
        {
            asm.InsertDoBeginIfNotInserted();

            asm.Begin(this);
            // Variables after the first are preceded by "; ", so DECLARE @a INT, @b INT becomes
            // DECLARE a ... ; DECLARE b ....
            for (int i = 0; i < _statement.vars.Count(); i++)
            {
                if (i > 0)
                {
                    asm.AddToken(";");
                    asm.AddSpace();
                }
                asm.AddToken("DECLARE");
                asm.AddSpace();
                var item = _statement.vars.get_Items(i) as _TMssql_declare_var;
                // Every "@" in the source name is removed, so @total is written as total.
                asm.AddToken(item._var_name.SourceCode.Replace("@", ""));
                asm.AddSpace();
                // The declared type node is handed to DataTypeConverter, which writes the
                // converted type.
                asm.Add(new DataTypeConverter(item._datatype));
                asm.AddSpace();
            }
            asm.End(this);

            asm.InsertEndIfNotInserted();

        }
    }
}
