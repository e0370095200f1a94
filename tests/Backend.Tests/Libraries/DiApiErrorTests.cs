/*
 * Checks the DI API error helper. GetErrorDetails maps an error code and its text to a list of
 * possible solutions. It adds extra entries when its last argument is true and falls back to a
 * single general entry for an unknown code. Reasons a user has tried are stored, loaded and
 * deleted per name, error code and database.
 */
using System.Collections.Generic;
using System.Linq;
using SBO.DiApiErrorHelper.Control;
using Xunit;

namespace Backend.Tests.Libraries
{
    // The possible solutions for a DI API error code.
    public class DiApiErrorTests
    {
        [Fact]
        public void KnownCodeGivesItsSolutionsAndTheDatabaseTypeAddsMore()
        {
            var controller = new DiApiErrorController();
            var hana = controller.GetErrorDetails("-10", "Connection failed", true);
            var mssql = controller.GetErrorDetails("-10", "Connection failed", false);

            Assert.Equal("Connection failed", hana.ErrorDescription);
            Assert.Contains(hana.Solutions, s => s.Title == "Server port not defined");
            Assert.DoesNotContain(mssql.Solutions, s => s.Title == "Server port not defined");
            // For this code, passing true gives exactly two more solutions than passing false, one
            // of them the port entry checked above.
            Assert.Equal(hana.Solutions.Count - 2, mssql.Solutions.Count);
            Assert.Contains(controller.GetErrorDetails("-111", "x", false).Solutions, s => s.Title == "Missing MSSQL Native Client");
        }

        [Fact]
        public void UnknownCodeGivesTheGeneralAnswer()
        {
            var details = new DiApiErrorController().GetErrorDetails("-99999", "odd", false);

            Assert.Equal("-99999", details.ErrorCode);
            Assert.Equal("Unknown", details.Solutions.Single().Title);
        }

        [Fact]
        public void TriedReasonsAreSavedLoadedAndDeletedPerDatabase()
        {
            var controller = new DiApiErrorController();
            controller.SaveCheckedAndTriedReasons("Tests", "-10", "SBO/DEMO", new List<string> { "a", "b" });

            Assert.Equal(new[] { "a", "b" }, controller.LoadCheckedAndTriedReasonGuids("Tests", "-10", "SBO/DEMO"));
            // Delete is given only the name and database, not the code; afterwards, loading for
            // this code returns an empty list.
            controller.DeleteCheckedAndTriedReasons("Tests", "SBO/DEMO");
            Assert.Empty(controller.LoadCheckedAndTriedReasonGuids("Tests", "-10", "SBO/DEMO"));
        }
    }
}
