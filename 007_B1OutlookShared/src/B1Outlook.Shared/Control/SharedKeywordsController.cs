/*
 * Shared string constants: a multi-character separator token and two tab identifiers.
 */
namespace B1Outlook.Shared.Control
{
    public static class SharedKeywordsController
    {
        public const string StringSplitter = "|BOY_SPLITTER|";
        public const string ContextTab = "ContextTabCrmfo";
        public const string MyDataTab = "MyDataTabCrmfo";
    }

}
