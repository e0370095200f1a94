/*
 * Kind of table a field relates to; NoObject (0) is the default.
 */
namespace Common.Interfaces.Model
{
    public enum UdfRelateTableType
    {
        NoObject = 0,
        MasterData = 1,
        MasterDataRows = 2,
        Document = 3,
        DocumentRows = 4,
        NoObjectAutoNumber = 5
    }
}
