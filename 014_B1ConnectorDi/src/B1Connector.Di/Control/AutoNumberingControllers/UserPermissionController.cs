/*
 * Works out which of ten series groups a user holds full permission on, and caches the answer.
 * GetUserPermissionsNoAllowed is the entry point: under a static lock it reuses the cached list
 * when the username matches, and otherwise calls LoadUserPermissions. LoadUserPermissions asks
 * GetSystemPermission, through the wrapped SBObob, about ten fixed permission identifiers. The
 * cache is static, so every instance shares it, and it holds one username at a time.
 */
using System.Collections.Generic;
using System.Globalization;
using SAPbobsCOM;

namespace B1Connector.Di.Control.AutoNumberingControllers
{
    public class UserPermissionController
    {
        /// <summary>
        /// Holds the result for _cachedUsername only, and is replaced whenever a different username
        /// is asked for; callers get this same list object back.
        /// </summary>
        private static List<string> _cachedList;
        private static string _cachedUsername;
        private static readonly object _cacheLock = new object();

        public UserPermissionController(SBObob innerSboBob)
        {
            InnerSboBob = innerSboBob;
        }

        public SBObob InnerSboBob { get; private set; }

        /// <summary>
        /// Checks identifiers "218" to "227" in order and adds "1" to "10" for each one that is
        /// boper_Full, in the same string form BoSeriesGroupEnumTypeController produces. For
        /// example, Full on "218" and "220" only yields ["1", "3"].
        /// </summary>
        private List<string> LoadUserPermissions(string username)
        {
            var result = new List<string>();

            if (GetSystemPermission(username, "218").Equals(BoPermission.boper_Full))
            {
                result.Add("1");
            }
            if (GetSystemPermission(username, "219").Equals(BoPermission.boper_Full))
            {
                result.Add("2");
            }
            if (GetSystemPermission(username, "220").Equals(BoPermission.boper_Full))
            {
                result.Add("3");
            }
            if (GetSystemPermission(username, "221").Equals(BoPermission.boper_Full))
            {
                result.Add("4");
            }
            if (GetSystemPermission(username, "222").Equals(BoPermission.boper_Full))
            {
                result.Add("5");
            }
            if (GetSystemPermission(username, "223").Equals(BoPermission.boper_Full))
            {
                result.Add("6");
            }
            if (GetSystemPermission(username, "224").Equals(BoPermission.boper_Full))
            {
                result.Add("7");
            }
            if (GetSystemPermission(username, "225").Equals(BoPermission.boper_Full))
            {
                result.Add("8");
            }
            if (GetSystemPermission(username, "226").Equals(BoPermission.boper_Full))
            {
                result.Add("9");
            }
            if (GetSystemPermission(username, "227").Equals(BoPermission.boper_Full))
            {
                result.Add("10");
            }

            return result;
        }

        /// <summary>
        /// Reads the first field of the recordset that SBObob returns and converts it with the
        /// invariant culture. 1, 2, 3 and 4 map to Read, Add, Full and Update, while 6 and every
        /// other value map to boper_Cancel.
        /// </summary>
        public BoPermission GetSystemPermission(string username, string permissionId)
        {
            lock (this)
            {
                switch (
                    System.Convert.ToInt32(
                        (InnerSboBob.GetSystemPermission(username, permissionId)).Fields.Item(0).Value,
                        CultureInfo.InvariantCulture))
                {
                    case 1:
                        return BoPermission.boper_Read;
                    case 2:
                        return BoPermission.boper_Add;
                    case 3:
                        return BoPermission.boper_Full;
                    case 4:
                        return BoPermission.boper_Update;
                    case 6:
                        return BoPermission.boper_Cancel;
                    default:
                        return BoPermission.boper_Cancel;
                }
            }
        }

        public List<string> GetUserPermissionsNoAllowed(string username)
        {
            lock (_cacheLock)
            {
                if (_cachedList == null || _cachedUsername != username)
                {
                    _cachedList = LoadUserPermissions(username);
                    _cachedUsername = username;
                }
                return _cachedList;
            }
        }
    }
}
