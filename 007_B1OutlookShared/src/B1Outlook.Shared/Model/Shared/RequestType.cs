/*
 * Whether a request targets one database or several.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public enum RequestType
    {
        SingleDataBaseRequest = 1,
        MultiDataBaseRequest = 2,
    }
}
