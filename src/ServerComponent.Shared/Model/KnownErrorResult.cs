/*
 * An immutable result of two flags and a database name; all three are fixed in the constructor
 * because the properties are get-only.
 */
namespace ServerComponent.Shared.Model
{
    /// <summary>
    /// What KnownErrorController recognised in an error message.
    /// </summary>
    public class KnownErrorResult
    {
        public KnownErrorResult(bool missingDatabase, bool missingMetadata, string database)
        {
            MissingDatabase = missingDatabase;
            MissingMetadata = missingMetadata;
            Database = database;
        }

        public bool MissingDatabase { get; }
        public bool MissingMetadata { get; }
        public string Database { get; }
    }
}
