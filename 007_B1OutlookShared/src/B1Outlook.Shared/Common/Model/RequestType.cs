/*
 * Names single- and multi-database requests as 1 and 2, leaving the default value 0 unnamed.
 */
namespace Common.Model
{
    public enum RequestType
    {
        SingleDataBaseRequest = 1,
        MultiDataBaseRequest = 2
    }
}
