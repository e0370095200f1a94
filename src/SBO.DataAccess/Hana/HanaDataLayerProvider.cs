/*
 * Runs commands against SAP HANA. Each call turns the command's text into HANA SQL, swaps its
 * @parameters for positional parameters, opens a fresh connection, runs the statement and closes
 * the connection again. GetRecords and ExecuteCommand share Run and differ only in the delegate
 * that executes the prepared command. A failure in any step comes back as one exception whose
 * message names the SQL.
 */
using System;
using System.Collections.Generic;
using Elderix.TSQLToHANA;
using Sap.Data.Hana;

namespace SBO.DataAccess.Hana
{
    /// <summary>
    /// SAP HANA through Sap.Data.Hana. A command's T-SQL is converted to HANA SQL by Elderix.TSQLToHANA.Converter
    /// unless the QueryParsingOptions say it is already HANA SQL; its @parameters are sent as HANA's "?" parameters.
    /// </summary>
    public class HanaDataLayerProvider : IDataLayerProvider
    {
        private readonly string _connectionString;

        /// <param name="queryOption">How T-SQL is converted: with either QueryConversion it is converted before it runs.</param>
        /// <param name="additionalConnectionProperties">More "key=value;..." for the HANA connection string, or null.</param>
        public HanaDataLayerProvider(HanaDataLayerProviderConnectionInformation connectionInformation, QueryOption queryOption,
            string additionalConnectionProperties = null)
        {
            // Built once per provider and reused for every connection; extra properties are
            // appended after a semicolon.
            _connectionString = string.Format("Server={0};UserID={1};Password={2};CurrentSchema={3}", connectionInformation.Server,
                connectionInformation.UserName, connectionInformation.Password, connectionInformation.Schema);
            if (!string.IsNullOrEmpty(additionalConnectionProperties))
            {
                _connectionString += ";" + additionalConnectionProperties;
            }
        }

        public bool IsHanaConnection => true;

        public IDataLayerReader GetRecords(IDataLayerCommand command, QueryParsingOptions options)
        {
            return Run(command, options, hanaCommand =>
            {
                // The whole result is loaded inside the using block, so the rows are read before
                // the reader and the connection are closed.
                using (var reader = hanaCommand.ExecuteReader())
                {
                    return DataLayerReader.Load(reader);
                }
            });
        }

        public void ExecuteCommand(IDataLayerCommand command, QueryParsingOptions options)
        {
            Run(command, options, hanaCommand => hanaCommand.ExecuteNonQuery());
        }

        private T Run<T>(IDataLayerCommand command, QueryParsingOptions options, Func<HanaCommand, T> execute)
        {
            var sql = command.CommandText;
            var converted = false;

            try
            {
                // Every option except SkipParsing sends the text through the T-SQL converter.
                // converted records this so the error message can also show the original text.
                if (options != QueryParsingOptions.SkipParsing)
                {
                    sql = Converter.ConvertToHANA(command.CommandText);
                    converted = true;
                }

                var values = new List<object>();
                // Each parameter the text uses becomes "?", and its value is appended to values in
                // the order the callback runs. HANA binds "?" by position, so the values are added
                // below in that same order: "WHERE CardCode = @code" becomes "WHERE CardCode = ?"
                // with values holding @code's value.
                sql = SqlParameterText.ReplaceParameters(sql, command.Parameters, (name, value) =>
                {
                    values.Add(value);
                    return "?";
                });

                using (var connection = new HanaConnection(_connectionString))
                using (var hanaCommand = new HanaCommand(sql, connection))
                {
                    foreach (var value in values)
                    {
                        // No name is given because binding is by position only.
                        hanaCommand.Parameters.Add(new HanaParameter(null, value));
                    }

                    connection.Open();
                    return execute(hanaCommand);
                }
            }
            catch (Exception exception)
            {
                // sql holds the text as far as it got: the converted and parameterised text, or
                // the original if conversion itself failed.
                throw new Exception("Could not execute SQL: " + sql + (converted ? " (converted from T-SQL: " + command.CommandText + ")" : string.Empty) +
                                    " : " + exception.Message, exception);
            }
        }
    }
}
