/*
 * Finds the @parameters in SQL text and replaces them with literal values. ReplaceParameters scans
 * the text one token at a time and copies quoted strings, quoted or bracketed names and comments
 * through unchanged. It passes each @word that is a key of the dictionary to the caller's replace
 * function. ToTSqlLiteral and ToHanaLiteral give such a function its literal text, and ToTSqlType
 * gives the type for a DECLARE. ToTSqlLiteral differs from ToHanaLiteral only for strings and
 * DateTime, and the class keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SBO.DataAccess
{
    /// <summary>Finds the @parameters in SQL text (outside strings, quoted names and comments) and writes values as literals.</summary>
    internal static class SqlParameterText
    {
        /// <summary>Replaces each @name that is one of the parameters with what replace gives for it.</summary>
        internal static string ReplaceParameters(string sql, IDictionary<string, object> parameters, Func<string, object, string> replace)
        {
            // i is the scan position. Each loop round reads one token from start to i and copies
            // it at the end of the round, unless the token was replaced.
            var result = new StringBuilder();
            var i = 0;

            while (i < sql.Length)
            {
                var start = i;
                var c = sql[i];

                // A doubled closing character is an escape, so 'it''s' stays one token. A quote
                // with no closing character runs to the end, so all the rest of the text is copied
                // unchanged.
                if (c == '\'' || c == '"' || c == '[')
                {
                    var close = c == '[' ? ']' : c;
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == close)
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == close)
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
                    // Stops before the '\n', which the next round copies as an ordinary character.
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
                else if (c == '@' || char.IsLetterOrDigit(c) || c == '_')
                {
                    // Reads the whole word, so "a@x" is one word and is not replaced, and "@x#" is
                    // looked up as "@x#".
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$'))
                    {
                        i++;
                    }

                    var word = sql.Substring(start, i - start);
                    // The key includes the @, so {"@id": 5} with ToTSqlLiteral turns "id=@id" into
                    // "id=5". The continue skips the copy below, so the name itself is dropped.
                    if (c == '@' && parameters.TryGetValue(word, out var value))
                    {
                        result.Append(replace(word, value));
                        continue;
                    }
                }
                else
                {
                    i++;
                }

                result.Append(sql, start, i - start);
            }

            return result.ToString();
        }

        /// <summary>A value as a T-SQL literal (unicode strings as N'...', dates as 'yyyyMMdd HH:mm:ss', which no language setting misreads).</summary>
        internal static string ToTSqlLiteral(object value)
        {
            // The string "O'Neil" becomes N'O''Neil'.
            switch (value)
            {
                case string _:
                    return "N" + ToHanaLiteral(value);
                case DateTime date:
                    // The format has no fraction, so milliseconds are dropped.
                    return "'" + date.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                default:
                    return ToHanaLiteral(value);
            }
        }

        /// <summary>A value as a HANA SQL literal (dates as 'yyyy-MM-dd HH:mm:ss').</summary>
        internal static string ToHanaLiteral(object value)
        {
            // The order of cases matters: DateTime, Guid and Enum all implement IFormattable and
            // would otherwise reach that case.
            switch (value)
            {
                case null:
                case DBNull _:
                    return "NULL";
                case string text:
                    return "'" + text.Replace("'", "''") + "'";
                case DateTime date:
                    return "'" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                case bool flag:
                    return flag ? "1" : "0";
                case Guid _:
                    return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
                case Enum enumValue:
                    // "D" gives the underlying number, not the member's name.
                    return enumValue.ToString("D");
                case IFormattable formattable:
                    // The invariant culture keeps '.' as the decimal separator, so 1234.5 stays
                    // 1234.5 under any culture.
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    // Types such as char end here as quoted text, with each ' doubled.
                    return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
            }
        }

        /// <summary>The T-SQL type a DECLARE gives a parameter of this value.</summary>
        internal static string ToTSqlType(object value)
        {
            // Only these types get a matching SQL type. null, byte, Guid, strings and all other
            // types are declared NVARCHAR(MAX).
            switch (value)
            {
                case short _:
                case int _:
                    return "INT";
                case long _:
                    return "BIGINT";
                case decimal _:
                    return "DECIMAL(19,6)";
                case float _:
                case double _:
                    return "FLOAT";
                case DateTime _:
                    return "DATETIME";
                case bool _:
                    return "BIT";
                default:
                    return "NVARCHAR(MAX)";
            }
        }
    }
}
