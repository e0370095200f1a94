// Stand-in for SAP's HANA ADO.NET provider (Sap.Data.Hana), over PostgreSQL: rewrites the HANA SQL where
// PostgreSQL has no such syntax. HANA's functions (IFNULL, ADD_DAYS, ...) are PostgreSQL functions made by
// stubs/hana/functions.sql instead.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Sap.Data.Hana
{
    internal static class PostgreSqlBridge
    {
        private static readonly Regex CallStatement = new Regex(@"^\s*CALL\s+(?<name>[^(;]+?)\s*(?<arguments>\(.*\))?\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// CALL name(...) becomes SELECT * FROM name(...) (the procedure is a set-returning function there),
        /// SELECT TOP n ... becomes SELECT ... LIMIT n, each ? becomes @p1, @p2, ..., NVARCHAR becomes VARCHAR
        /// and NCLOB becomes TEXT. Quoted names, strings and comments are left as they are.
        /// </summary>
        internal static string ToPostgreSql(string sql)
        {
            var call = CallStatement.Match(sql);
            if (call.Success)
            {
                sql = "SELECT * FROM " + call.Groups["name"].Value +
                      (call.Groups["arguments"].Success ? call.Groups["arguments"].Value : "()");
            }

            var tokens = Tokenize(sql);
            var result = new StringBuilder();
            var limits = new Dictionary<int, string>();
            var depth = 0;
            var parameterNumber = 0;
            string previousWord = null;

            for (var i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];

                if (IsWord(token, "TOP") && (IsWord(previousWord, "SELECT") || IsWord(previousWord, "DISTINCT")))
                {
                    var next = NextSignificant(tokens, i + 1);
                    if (next >= 0 && char.IsDigit(tokens[next][0]))
                    {
                        limits[depth] = tokens[next];
                        i = next;
                        previousWord = "TOP";
                        continue;
                    }
                }

                switch (token)
                {
                    case "(":
                        depth++;
                        break;
                    case ")":
                    case ";":
                        AppendLimit(result, limits, depth);
                        if (token == ")")
                        {
                            depth--;
                        }

                        break;
                    case "?":
                        token = "@p" + ++parameterNumber;
                        break;
                }

                if (IsWord(token, "NVARCHAR"))
                {
                    token = "VARCHAR";
                }
                else if (IsWord(token, "NCLOB"))
                {
                    token = "TEXT";
                }

                if (char.IsLetter(token[0]) || token[0] == '_')
                {
                    previousWord = token;
                }

                result.Append(token);
            }

            AppendLimit(result, limits, depth);
            return result.ToString();
        }

        /// <summary>
        /// HANA converts between strings and numbers where PostgreSQL refuses to (a CASE whose results mix them, or a
        /// string operand of a simple CASE compared with numbers): every CASE's operand, the values of a simple CASE's
        /// WHENs and every THEN and ELSE result become VARCHAR. Used again on a statement that PostgreSQL refused.
        /// </summary>
        internal static string CaseAsText(string sql)
        {
            var tokens = Tokenize(sql);
            var result = new StringBuilder();
            var cases = new Stack<int[]>(); // per open CASE: paren depth, simple (1) or searched (0), part open (1)
            var depth = 0;

            for (var i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];
                var current = cases.Count > 0 && cases.Peek()[0] == depth ? cases.Peek() : null;
                depth += token == "(" ? 1 : token == ")" ? -1 : 0;
                if (current != null && (IsWord(token, "WHEN") || IsWord(token, "THEN") || IsWord(token, "ELSE") || IsWord(token, "END")))
                {
                    result.Append(current[2] == 1 ? ") AS VARCHAR) " : string.Empty).Append(token);
                    current[2] = IsWord(token, "THEN") || IsWord(token, "ELSE") || (IsWord(token, "WHEN") && current[1] == 1) ? 1 : 0;
                    result.Append(current[2] == 1 ? " CAST((" : string.Empty);
                    if (IsWord(token, "END"))
                    {
                        cases.Pop();
                    }

                    continue;
                }

                result.Append(token);
                if (IsWord(token, "CASE"))
                {
                    var simple = IsWord(tokens[NextSignificant(tokens, i + 1)], "WHEN") ? 0 : 1;
                    cases.Push(new[] { depth, simple, simple });
                    result.Append(simple == 1 ? " CAST((" : string.Empty);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// HANA converts the strings of a UNION column to numbers where another branch gives numbers; PostgreSQL types a
        /// column whose first branches are quoted literals as text and refuses the numbers. The column of the item that
        /// PostgreSQL refused (position, from 1, in refusedSql, the text it ran) has the quoted whole numbers that stand
        /// as items of that column written as numbers, in every select list of sql. Used again on a refused statement.
        /// </summary>
        internal static string UnionColumnAsNumbers(string sql, string refusedSql, int position)
        {
            var tokens = Tokenize(refusedSql);
            var index = 0;
            for (var offset = 0; index < tokens.Count - 1 && offset + tokens[index].Length < position; index++)
            {
                offset += tokens[index].Length;
            }

            var column = 0;
            for (int i = index - 1, depth = 0; i >= 0 && depth >= 0 && !(depth == 0 && IsWord(tokens[i], "SELECT")); i--)
            {
                depth += tokens[i] == ")" ? 1 : tokens[i] == "(" ? -1 : 0;
                column += depth == 0 && tokens[i] == "," ? 1 : 0;
            }

            tokens = Tokenize(sql);
            var result = new StringBuilder();
            var lists = new Stack<int[]>(); // per open select list: paren depth, column, item begun (1)
            var level = 0;
            foreach (var token in tokens)
            {
                level += token == "(" ? 1 : token == ")" ? -1 : 0;
                while (lists.Count > 0 && (lists.Peek()[0] > level || (lists.Peek()[0] == level && IsWord(token, "FROM"))))
                {
                    lists.Pop();
                }

                var list = lists.Count > 0 && lists.Peek()[0] == level ? lists.Peek() : null;
                var number = token.Length > 2 && token[0] == '\'' && token[token.Length - 1] == '\'' &&
                             long.TryParse(token.Substring(1, token.Length - 2), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _);
                result.Append(list != null && list[1] == column && list[2] == 0 && number ? token.Substring(1, token.Length - 2) : token);
                if (IsWord(token, "SELECT"))
                {
                    lists.Push(new[] { level, 0, 0 });
                }
                else if (list != null && token == ",")
                {
                    list[1]++;
                    list[2] = 0;
                }
                else if (list != null && !char.IsWhiteSpace(token[0]))
                {
                    list[2] = 1;
                }
            }

            return result.ToString();
        }

        private static void AppendLimit(StringBuilder result, Dictionary<int, string> limits, int depth)
        {
            if (limits.TryGetValue(depth, out var limit))
            {
                result.Append(" LIMIT ").Append(limit);
                limits.Remove(depth);
            }
        }

        private static bool IsWord(string token, string word)
        {
            return string.Equals(token, word, StringComparison.OrdinalIgnoreCase);
        }

        private static int NextSignificant(List<string> tokens, int start)
        {
            for (var i = start; i < tokens.Count; i++)
            {
                if (!char.IsWhiteSpace(tokens[i][0]))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>Splits SQL into strings, quoted names, comments, words, numbers, white space and single characters.</summary>
        private static List<string> Tokenize(string sql)
        {
            var tokens = new List<string>();
            var i = 0;

            while (i < sql.Length)
            {
                var start = i;
                var c = sql[i];

                if (c == '\'' || c == '"')
                {
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == c)
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == c)
                            {
                                i += 2;
                                continue;
                            }

                            i++;
                            break;
                        }

                        i++;
                    }
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n')
                    {
                        i++;
                    }
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    var end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                }
                else if (char.IsLetterOrDigit(c) || c == '_')
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '$' || sql[i] == '#' ||
                                              (char.IsDigit(c) && sql[i] == '.')))
                    {
                        i++;
                    }
                }
                else if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i]))
                    {
                        i++;
                    }
                }
                else
                {
                    i++;
                }

                tokens.Add(sql.Substring(start, i - start));
            }

            return tokens;
        }
    }
}
