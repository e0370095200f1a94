/*
 * Builds the string keys used for CacheController entries by joining a database name, a card code
 * and an optional filter with a fixed separator, so different combinations land in different cache
 * slots.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace B1Outlook.Server.Control.CacheControllers
{
    static class KeyWordController
    {

        public static string GetKeywordFromDatabaseAndCardCodeAndFilter(string dataBase, string cardCode, string filterString)
        {
            // Example: ("DB1", "C001", "X") gives "DB1|BOY_SPLITTER|C001|BOY_SPLITTER|X"; a null
            // part is concatenated as an empty string.
            return dataBase + "|BOY_SPLITTER|" + cardCode + "|BOY_SPLITTER|" + filterString;
        }

        public static string GetKeywordFromDatabaseAndCardCode(string dataBase, string cardCode)
        {
            return dataBase + "|BOY_SPLITTER|" + cardCode;
        }

        /// <summary>
        /// Only the two opportunity-view permissions shape the filter; every other permission is
        /// skipped, so users differing only in those share a key.
        /// </summary>
        public static string GetKeywordFromDatabaseAndCardCodeAndPermissionList(string dataBase, string cardCode,
            List<Shared.Model.Shared.Permissions> permissionList)
        {
            StringBuilder buildString = new StringBuilder();
            // Appends in list order, so the same permissions in another order, or repeated, give a
            // different key; an empty list gives an empty filter and a null list throws.
            foreach (Shared.Model.Shared.Permissions permission in permissionList)
            {
                switch (permission.Permission)
                {
                    case B1Outlook.Shared.Model.Shared.Permission.ViewOpportunityInProgress:
                        buildString.Append(Shared.Model.Shared.Permission.ViewOpportunityInProgress);
                        break;
                    case B1Outlook.Shared.Model.Shared.Permission.ViewOpportunitySuccessful:
                        buildString.Append(Shared.Model.Shared.Permission.ViewOpportunitySuccessful);
                        break;
                }
            }
            return GetKeywordFromDatabaseAndCardCodeAndFilter(dataBase, cardCode, buildString.ToString());
        }
    }
}
