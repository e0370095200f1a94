/*
 * Kinds of table a user-defined field can relate to; NoObject is 0.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public enum UdfRelateTableType
    {
        NoObject = 0,
        MasterData = 1,
        MasterDataRows = 2,
        Document = 3,
        DocumentRows = 4
    }
}
