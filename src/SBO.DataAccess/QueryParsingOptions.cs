namespace SBO
{
    /// <summary>
    /// How a HANA data layer treats a command's SQL: T-SQL that is converted to HANA SQL first (the default),
    /// or SQL that is already the server's own and is run as it is. The MSSQL data layer runs every command as it is.
    /// The names are those the callers use; each one is one of the two.
    /// </summary>
    public enum QueryParsingOptions
    {
        // T-SQL: converted to HANA SQL on HANA.
        None = 0,
        Default = None,
        AssumeCommandIsDirectSQL = None,
        ParameterSupport = None,
        WithNoLocks = None,
        Mssql = None,

        // Already the server's own SQL (HANA SQL on HANA): not converted.
        SkipParsing = 1,
        DoNotParse = SkipParsing,
        NoParsing = SkipParsing,
        Parsed = SkipParsing,
        FullSupport = SkipParsing,
        ParseSqlForHanaFirst = SkipParsing,
        Hana = SkipParsing
    }
}
