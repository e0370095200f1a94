/*
 * Names the supported commands as constants; C# copies const values into every assembly that uses
 * them, so changing one requires rebuilding those callers.
 */
namespace B1ClientConnector.Shared.Control
{
    public static class CommandStrings
    {
        public const string DisplayObject = "DisplayObject";
        public const string DisplayBpBalance = "DisplayBpBalance";
        public const string DisplaySalesAnalysis = "DisplaySalesAnalysis";
        public const string CreateDocument = "CreateDocument";
        public const string CreateActivity = "CreateActivity";
        public const string CreateOpportunity = "CreateOpportunity";
    }
}
