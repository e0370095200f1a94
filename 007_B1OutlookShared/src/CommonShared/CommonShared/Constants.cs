/*
 * Holds one shared constant, a prefix marking DI API connection error texts.
 */
namespace Common
{
    public static class Constants
    {
        public const string DiApiConnectionErrorPrefix = "DI_API_CONNECTION_ERROR";
    }
}
