
/*
 * An immutable pair of a SapServerTypes value and a readable label, for example DstMssql2016 with
 * "MSSQL 2016".
 */
namespace ServerComponent.Shared.Model
{
    public class MsSqlDatabaseVersion
    {
        public MsSqlDatabaseVersion(SapServerTypes version, string versionDescription)
        {
            Version = version;
            VersionDescription = versionDescription;
        }
        public SapServerTypes Version { get; }
        public string VersionDescription { get; }
    }
}
