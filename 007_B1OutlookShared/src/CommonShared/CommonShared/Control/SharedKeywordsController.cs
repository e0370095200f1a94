/*
 * Holds two delimiter strings, a main splitter and an additional splitter.
 */
namespace Common.Control
{
    public static class SharedKeywordsController
    {
        public const string StringSplitter           = "|BOY_SPLITTER|";
        public const string AdditionalStringSplitter = "|BOY_ADDITIONAL_SPLITTER|";

    }
}
