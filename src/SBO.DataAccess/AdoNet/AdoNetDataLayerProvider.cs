/*
 * Runs data layer commands against SQL Server with System.Data.SqlClient. Each call opens a new
 * connection, copies the command's parameters onto a SqlCommand, executes it and disposes both.
 * GetRecords reads every row into a DataLayerReader before the connection closes. Any failure is
 * rethrown with the command text and its parameter declarations in the message.
 */
using System;
using System.Data.SqlClient;

namespace SBO.DataAccess.AdoNet
{
    /// <summary>MSSQL through System.Data.SqlClient: the T-SQL runs as it is, whatever the QueryParsingOptions.</summary>
    public class AdoNetDataLayerProvider : IDataLayerProvider
    {
        private readonly string _connectionString;

        public AdoNetDataLayerProvider(string connectionString)
        {
            _connectionString = connectionString;
        }

        public bool IsHanaConnection => false;

        public IDataLayerReader GetRecords(IDataLayerCommand command, QueryParsingOptions options)
        {
            return Run(command, sqlCommand =>
            {
                using (var reader = sqlCommand.ExecuteReader())
                {
                    // The result is fully loaded before the reader and the connection are
                    // disposed, so the returned object needs no open connection.
                    return DataLayerReader.Load(reader);
                }
            });
        }

        public void ExecuteCommand(IDataLayerCommand command, QueryParsingOptions options)
        {
            // The number of affected rows is discarded.
            Run(command, sqlCommand => sqlCommand.ExecuteNonQuery());
        }

        private T Run<T>(IDataLayerCommand command, Func<SqlCommand, T> execute)
        {
            try
            {
                using (var connection = new SqlConnection(_connectionString))
                using (var sqlCommand = new SqlCommand(command.CommandText, connection))
                {
                    foreach (var parameter in command.Parameters)
                    {
                        // A null value is sent as DBNull, because a parameter whose Value is null
                        // counts as not supplied. AddWithValue infers the SQL type from the value.
                        sqlCommand.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                    }

                    connection.Open();
                    return execute(sqlCommand);
                }
            }
            catch (Exception exception)
            {
                // The original exception stays as InnerException. The message adds a DECLARE line
                // for every parameter so that the statement can be rerun as shown.
                throw new Exception("Could not execute SQL: " + command.CommandTextWithParameterDeclaration + " : " + exception.Message, exception);
            }
        }
    }
}
