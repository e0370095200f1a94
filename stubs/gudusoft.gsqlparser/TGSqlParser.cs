// Stand-in for gudusoft.gsqlparser over Microsoft.SqlServer.TransactSql.ScriptDom: the parser. ScriptDom
// parses the T-SQL; ScriptDomReshaper turns its tree into the statements 003_TSQLToHANA reads.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace gudusoft.gsqlparser
{
    /// <summary>
    /// Parses the text in SqlText as T-SQL with ScriptDom, after masking {...} placeholders. On
    /// success it fills SqlStatements through ScriptDomReshaper. On a parse error or an unsupported
    /// statement, it leaves SqlStatements empty and sets ErrorMessages.
    /// </summary>
    public class TGSqlParser
    {
        public readonly TSqlText SqlText = new TSqlText();

        /// <summary>
        /// This stub ignores the vendor argument and always parses T-SQL, unlike gsqlparser, which
        /// chooses its grammar by vendor.
        /// </summary>
        public TGSqlParser(TDbVendor vendor)
        {
        }

        public TSqlStatementList SqlStatements { get; private set; } = new TSqlStatementList();

        public string ErrorMessages { get; private set; } = string.Empty;

        // 0 when the SQL was parsed, else the number of errors (ErrorMessages says which).
        public int Parse()
        {
            var sql = SqlText.Text ?? string.Empty;
            SqlStatements = new TSqlStatementList();
            ErrorMessages = string.Empty;

            IList<ParseError> errors;
            var script = new TSql160Parser(true).Parse(new StringReader(MaskPlaceholders(sql)), out errors);
            if (errors.Count > 0)
            {
                ErrorMessages = string.Join(Environment.NewLine,
                    errors.Select(e => string.Format("({0},{1}) {2}", e.Line, e.Column, e.Message)));
                return errors.Count;
            }

            try
            {
                var reshaper = new ScriptDomReshaper(sql, script.ScriptTokenStream);
                foreach (var batch in ((TSqlScript)script).Batches)
                    foreach (var statement in batch.Statements)
                        SqlStatements.Items.Add(reshaper.Statement(statement));
            }
            catch (NotSupportedException ex)
            {
                SqlStatements = new TSqlStatementList();
                ErrorMessages = ex.Message;
                return 1;
            }

            return 0;
        }

        // A {...} placeholder, which 003 passes through, becomes an identifier of the same length ("___"),
        // so ScriptDom parses it as a name and every text taken from the original SQL keeps it.
        private static string MaskPlaceholders(string sql)
        {
            var masked = new StringBuilder(sql);
            var i = 0;
            while (i < sql.Length)
            {
                var c = sql[i];
                if (c == '\'' || c == '"' || c == '[')
                {
                    var close = c == '[' ? ']' : c;
                    i++;
                    while (i < sql.Length && !(sql[i] == close && (i + 1 >= sql.Length || sql[i + 1] != close)))
                        i += sql[i] == close ? 2 : 1;
                    i++;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    var end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                }
                else if (c == '{')
                {
                    var end = sql.IndexOf('}', i + 1);
                    if (end < 0) break;
                    for (var j = i; j <= end; j++) masked[j] = '_';
                    i = end + 1;
                }
                else
                {
                    i++;
                }
            }

            return masked.ToString();
        }
    }

    public class TSqlText
    {
        public string Text { get; set; }
    }
}
