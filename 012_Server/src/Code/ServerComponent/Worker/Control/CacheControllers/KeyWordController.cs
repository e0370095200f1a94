/*
 * Builds cache keys by joining a database name, a card code and an optional filter with the
 * "|BOY_SPLITTER|" separator. The permission overload first turns a permission list into the
 * filter part.
 */
using Common.Model;
using System.Collections.Generic;
using System.Text;

namespace ServerComponent.Worker.Control.CacheControllers
{
    internal static class KeyWordController
    {
        public static string GetKeywordFromDatabaseAndCardCodeAndFilter(string dataBase, string cardCode,
            string filterString)
        {
            return dataBase + "|BOY_SPLITTER|" + cardCode + "|BOY_SPLITTER|" + filterString;
        }

        public static string GetKeywordFromDatabaseAndCardCode(string dataBase, string cardCode)
        {
            return dataBase + "|BOY_SPLITTER|" + cardCode;
        }

        public static string GetKeywordFromDatabaseAndCardCodeAndPermissionList(string dataBase, string cardCode, List<Permissions> permissionList)
        {
            var stringBuilder = new StringBuilder();

            // Read and ReadWrite entries are appended by enum name with no separator, and other
            // values are skipped, so [Read, ReadWrite] gives "ReadReadWrite" and the list order
            // changes the key. An empty list leaves an empty filter after the last separator.
            foreach (var permission in permissionList)
            {
                switch (permission.Permission)
                {
                    case Permission.Read:
                        stringBuilder.Append(Permission.Read);
                        break;

                    case Permission.ReadWrite:
                        stringBuilder.Append(Permission.ReadWrite);
                        break;
                }
            }

            return GetKeywordFromDatabaseAndCardCodeAndFilter(dataBase, cardCode, stringBuilder.ToString());
        }
    }
}
