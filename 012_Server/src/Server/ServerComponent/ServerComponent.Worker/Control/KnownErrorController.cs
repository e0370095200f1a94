/*
 * Recognises two kinds of known failure from the text of a database error message: a missing
 * database, whose name it extracts, and a problem with one of two temporary tables. Matching uses
 * case-sensitive substring search. The temporary-table check only runs when no missing database
 * was found, so at most one of the two flags is ever set.
 */
using System.Collections.Generic;
using System.Linq;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.Control
{
    public class KnownErrorController
    {
        public KnownErrorResult GetKnownErrorResult(string errorMessage)
        {
            var foundDatabaseNotInstalled = false;
            var foundTemporaryTableIssue = false;
            string missingDatabase = null;

            // Any of these table references appearing together with "Invalid object name" is taken
            // as a sign that the database itself is missing.
            var legacyTablesToFind = new List<string>
            {
                ".dbo.OUSR",
                ".dbo.OCRD",
                ".dbo.CUFD",
                ".dbo.OINV",
                ".dbo.OLCG",
                ".dbo.ORDR",
                ".dbo.ADM1",
                ".dbo.HEM1",
                ".dbo.OCLT",
                ".dbo.OCMT",
                ".dbo.OCQG",
                ".dbo.OHEM",
                ".dbo.OSCO",
                ".dbo.OSLT",
                ".dbo.OUTB",
            };

            var databaseNotInstalled = "invalid schema name"; // "Ugyldig skemanavn: BOY_B1ADDON." - Can be used to recognize databases not being installed
            if (errorMessage.Contains("Invalid object name") && legacyTablesToFind.Any(errorMessage.Contains))
            {
                // Example: for "Invalid object name 'Demo.dbo.OCRD'.", the first quote marks the
                // start and the first ".dbo" marks the end, giving "Demo".
                var start = errorMessage.IndexOf("'", System.StringComparison.Ordinal);
                var end = errorMessage.IndexOf(".dbo", System.StringComparison.Ordinal);
                if (start != -1 && end != -1)
                {
                    missingDatabase = errorMessage.Substring(start + 1, end - start - 1);
                    foundDatabaseNotInstalled = true;
                }
            }

            // ReSharper disable once InvertIf
            else if (errorMessage.Contains(databaseNotInstalled))
            {
                // This branch is reached only when the first condition as a whole was false. It
                // takes the text between the first ": " after the phrase and the next ":",
                // trimmed: "invalid schema name: ABC: x" yields "ABC".
                var spChar = errorMessage.IndexOf(databaseNotInstalled, System.StringComparison.Ordinal);
                var start = errorMessage.IndexOf(": ", spChar, System.StringComparison.Ordinal);
                var end = errorMessage.IndexOf(":", start + 1, System.StringComparison.Ordinal);
                if (start != -1 && end != -1)
                {
                    missingDatabase = errorMessage.Substring(start + 1, end - start - 1).Trim();
                    foundDatabaseNotInstalled = true;
                }
            }

            if (!foundDatabaseNotInstalled) // We don't want to check for both!
            {
                var temporaryTableNames = new List<string>
                {
                    "BOY_F3_TRACK",
                    "BOY_F3_USERMAP"
                };

                // The three branches accept three different message wordings, and each one applies
                // only when one of the two temporary table names also appears.
                if (errorMessage.Contains("Invalid object name") && temporaryTableNames.Any(errorMessage.Contains))
                {
                    foundTemporaryTableIssue = true;
                }
                else if (errorMessage.Contains("invalid table name") && temporaryTableNames.Any(errorMessage.Contains))
                {
                    foundTemporaryTableIssue = true;
                }
                else if (errorMessage.Contains("ltiger Objektname") && temporaryTableNames.Any(errorMessage.Contains))
                {
                    foundTemporaryTableIssue = true;
                }
            }

            // missingDatabase stays null unless a name was extracted.
            return new KnownErrorResult(foundDatabaseNotInstalled, foundTemporaryTableIssue, missingDatabase);
        }
    }
}
