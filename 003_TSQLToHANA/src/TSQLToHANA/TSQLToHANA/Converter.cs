/*
 * Turns T-SQL text into HANA SQL. The text is parsed with the gsqlparser MS SQL grammar, each
 * top-level statement is wrapped in a RootNode and rendered through an Assembler, and the results
 * are joined in order. The public entry points only store settings in static fields and then call
 * DoConversion, so a setting that one call does not overwrite stays as the previous call left it.
 * With casing correction on, DbUtil.Connect is called before any statement is rendered and
 * DbUtil.Disconnect after all of them.
 */
using System;
using System.Text;
using Elderix.TSQLToHANA.Control;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA
{
    public class Converter
    {
        /// <summary>
        /// Static and read by other classes while rendering, so it is set before DoConversion
        /// starts.
        /// </summary>
        internal static bool DoCasingCorrection;
        internal static bool ReplaceParamterDeclarations;

        /// <summary>
        /// Kept for DoConversion, which passes them to DbUtil.Connect only when casing correction
        /// is on.
        /// </summary>
        private static string
            _server,
            _database,
            _username,
            _password;

        /// <summary>
        /// Unlike the overload below, this one leaves ReplaceParamterDeclarations as the previous
        /// call set it.
        /// </summary>
        public static string ConverToHanaWithCasingCorrection(string tsql, bool doFormatting, string server,
            string databaseName, string username, string password)
        {
            _server = server;
            _database = databaseName;
            _username = username;
            _password = password;
            DoCasingCorrection = true;
            return DoConversion(tsql, doFormatting);
        }

        public static string ConverToHanaWithCasingCorrection(string tsql, bool doFormatting,
            bool replaceParameterDeclartion, string server, string databaseName, string username, string password)
        {
            _server = server;
            _database = databaseName;
            _username = username;
            _password = password;
            DoCasingCorrection = true;
            ReplaceParamterDeclarations = replaceParameterDeclartion;
            return DoConversion(tsql, doFormatting);
        }

        public static string ConvertToHANA(string tsql, bool doFormatting = true,
            bool replaceParamterDeclartion = false)
        {
            DoCasingCorrection = false;
            ReplaceParamterDeclarations = replaceParamterDeclartion;
            return DoConversion(tsql, doFormatting);
        }

        private static string DoConversion(string tsql, bool doFormatting)
        {
            var p = new TGSqlParser(TDbVendor.DbVMssql);
            p.SqlText.Text = tsql;
            var parser = p;
            var sb = new StringBuilder();
            // Parse returns 0 on success. Any other value throws with the parser's error messages,
            // so nothing is returned for unparsable input.
            if (parser.Parse() == 0)
            {
                if (DoCasingCorrection) DbUtil.Connect(_server, _database, _username, _password);

                var n = parser.SqlStatements.Count();
                var needsEndAtTheEnd = false;
                var hasDoBegin = false;
                for (var i = 0; i < n; i++)
                {
                    var node = new RootNode(parser.SqlStatements[i]);
                    string result;
                    Assembler asm;
                    try
                    {
                        if (doFormatting)
                        {
                            asm = new Stringifier();
                            node.Assembly(asm);
                            result = asm.Statement;
                        }
                        else
                        {
                            asm = new NoFormatting();
                            node.Assembly(asm);
                            result = asm.Statement;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Could not parse: " + node, ex);
                    }

                    // These flags are collected across all statements, so a single statement that
                    // asks for DO BEGIN or a closing END wraps the whole output once.
                    if (asm.AddEndAsTheLast) needsEndAtTheEnd = true;

                    if (asm.AddDoBegin) hasDoBegin = true;

                    sb.Append(result);
                }

                // Prepended only after the loop, because whether it is needed is known only once
                // every statement has been rendered.
                if (hasDoBegin) sb.Insert(0, "DO BEGIN" + Environment.NewLine);

                if (needsEndAtTheEnd) sb.Append(";" + Environment.NewLine + "END");

                if (DoCasingCorrection) DbUtil.Disconnect();
            }
            else
            {
                throw new Exception("SQL could not be parsed: " + parser.ErrorMessages);
            }

            return sb.ToString();
        }
    }
}
