/*
 * Holds SQL text with named parameters and renders them in three forms. The first is the T-SQL
 * preceded by a DECLARE line per parameter. The second is the T-SQL with parameters replaced by
 * literals. The third is the text converted to HANA SQL with HANA literals. SqlParameterText
 * renders types and literals, and Converter does the HANA conversion.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elderix.TSQLToHANA;

namespace SBO.DataAccess
{
    public class DataLayerCommand : IDataLayerCommand
    {
        public DataLayerCommand(string commandText)
        {
            CommandText = commandText;
        }

        public string CommandText { get; set; }

        public IDictionary<string, object> Parameters { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string CommandTextWithParameterDeclaration
        {
            get
            {
                var text = new StringBuilder();
                foreach (var parameter in Parameters)
                {
                    // Each parameter gets one DECLARE statement using the type text and literal
                    // that SqlParameterText returns for its value, followed by a line break. The
                    // command text comes after all the declarations.
                    text.AppendFormat("DECLARE {0} {1} = {2};", parameter.Key, SqlParameterText.ToTSqlType(parameter.Value),
                        SqlParameterText.ToTSqlLiteral(parameter.Value));
                    text.AppendLine();
                }

                return text.Append(CommandText).ToString();
            }
        }

        public string CommandTextWithPreparedParameters =>
            SqlParameterText.ReplaceParameters(CommandText, Parameters, (name, value) => SqlParameterText.ToTSqlLiteral(value));

        /// <summary>
        /// The T-SQL is converted first, and the parameters are then replaced in the converted
        /// text.
        /// </summary>
        public string CommandTextAsHanaSql =>
            SqlParameterText.ReplaceParameters(Converter.ConvertToHANA(CommandText), Parameters, (name, value) => SqlParameterText.ToHanaLiteral(value));

        public void AddParameter(string name, object value)
        {
            // Indexer assignment means that adding an existing name overwrites its value instead
            // of throwing.
            Parameters[name] = value;
        }

        public void AddParameter(string name, DateTime value, DateTimeParameterOptions options)
        {
            switch (options)
            {
                case DateTimeParameterOptions.DateOnly:
                    value = value.Date;
                    break;
                case DateTimeParameterOptions.EmptyDateToTodayDate:
                    // DateTime.MinValue stands for an empty date and becomes today's date, while
                    // any other value loses its time of day. Options not named in the switch keep
                    // the value unchanged.
                    value = value == DateTime.MinValue ? DateTime.Today : value.Date;
                    break;
            }

            Parameters[name] = value;
        }
    }
}
