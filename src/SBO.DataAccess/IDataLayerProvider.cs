namespace SBO.DataAccess
{
    /// <summary>Runs commands against one kind of server (AdoNet: MSSQL, Hana: SAP HANA).</summary>
    public interface IDataLayerProvider
    {
        bool IsHanaConnection { get; }

        /// <summary>Runs a query and reads all its rows. A failing query raises an exception that names the SQL.</summary>
        IDataLayerReader GetRecords(IDataLayerCommand command, QueryParsingOptions options);

        /// <summary>Runs a statement that returns no rows. A failing statement raises an exception that names the SQL.</summary>
        void ExecuteCommand(IDataLayerCommand command, QueryParsingOptions options);
    }
}
