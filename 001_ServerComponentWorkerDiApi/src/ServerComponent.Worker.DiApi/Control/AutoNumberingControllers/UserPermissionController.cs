/*
 * Builds, for each user name, a list of the series groups on which the user holds full permission,
 * by querying ten system permission ids in turn through an SBObob object. GetSystemPermission runs
 * each query under a lock on the controller and maps the first field of the result to a
 * BoPermission value. GetUserPermissionsNoAllowed keeps each user's list in a static dictionary
 * shared by every instance, so the first load for a name is reused and is never removed here. A
 * null name bypasses the cache and is loaded on every call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using SAPbobsCOM;

namespace ServerComponent.Worker.DiApi.Control.AutoNumberingControllers
{
    public class UserPermissionController
    {
        /// <summary>
        /// The SBObob given here is used for every permission query this instance makes.
        /// </summary>
        public UserPermissionController(SBObob innerSboBob)
        {
            InnerSboBob = innerSboBob;
        }

        /// <summary>
        /// The setter is private, so the wrapped SBObob cannot change after construction.
        /// </summary>
        public SBObob InnerSboBob { get; private set; }

        /// <summary>
        /// Checks permission ids "218" through "227" in order, each paired with one series group.
        /// It adds the group's numeric value as a decimal string ("d" format) only when the result
        /// is full permission. Groups with read-only, write, cancel or no permission are left out,
        /// so the list can be empty.
        /// </summary>
        private List<string> LoadUserPermissions(string username)
        {
            var permissions = new List<string>();

            // Quotation series.
            BoPermission permissionResult = GetSystemPermission(username, "218");
            if (permissionResult.Equals(BoPermission.boper_Full))
            {
                permissions.Add(BoSeriesGroupEnum.sgrp_Quotation.ToString("d"));
            }

            // Sales order series
            permissionResult = GetSystemPermission(username, "219");
            if (permissionResult.Equals(BoPermission.boper_Full))
            {
                permissions.Add(BoSeriesGroupEnum.sgrp_Order.ToString("d"));
            }

            // Invoice series.
            permissionResult = GetSystemPermission(username, "220");
            if (permissionResult.Equals(BoPermission.boper_Full))
            {
                permissions.Add(BoSeriesGroupEnum.sgrp_Invoice.ToString("d"));
            }

            // Delivery series.
            permissionResult = GetSystemPermission(username, "221");
            if (permissionResult.Equals(BoPermission.boper_Full))
            {
                permissions.Add(BoSeriesGroupEnum.sgrp_Delivery.ToString("d"));
            }

            // Purchase order series.
            permissionResult = GetSystemPermission(username, "222");
            if (permissionResult.Equals(BoPermission.boper_Full))
            {
                permissions.Add(BoSeriesGroupEnum.sgrp_PurchaseOrder.ToString("d"));
            }

            // Purchase receipt series.
            permissionResult = GetSystemPermission(username, "223");
            if (permissionResult.Equals(BoPermission.boper_Full))
            {
                permissions.Add(BoSeriesGroupEnum.sgrp_GoodsReceipt.ToString("d"));
            }

            // Purchase invoice series.
            permissionResult = GetSystemPermission(username, "224");
            if (permissionResult.Equals(BoPermission.boper_Full))
            {
                permissions.Add(BoSeriesGroupEnum.sgrp_PurchaseInvoices.ToString("d"));
            }

            // Credit memo series.
            permissionResult = GetSystemPermission(username, "225");
            if (permissionResult.Equals(BoPermission.boper_Full))
            {
                permissions.Add(BoSeriesGroupEnum.sgrp_CreditMemo.ToString("d"));
            }

            // Credit note/ B.Expenses.
            permissionResult = GetSystemPermission(username, "226");
            if (permissionResult.Equals(BoPermission.boper_Full))
            {
                permissions.Add(BoSeriesGroupEnum.sgrp_CreditNotes.ToString("d"));
            }

            // Marketing return series.
            permissionResult = GetSystemPermission(username, "227");
            if (permissionResult.Equals(BoPermission.boper_Full))
            {
                permissions.Add(BoSeriesGroupEnum.sgrp_ReturnRequest.ToString("d"));
            }

            return permissions;
        }

        public BoPermission GetSystemPermission(string username, string permissionId)
        {
            // Locks on this instance, so calls through the same controller reach the shared SBObob
            // one at a time. Separate controller instances do not block each other.
            lock (this)
            {
                SBObob sboBob = this.InnerSboBob;
                IRecordset userPermissionsFromStoredProcedure = sboBob.GetSystemPermission(username, permissionId);

                // Only the first column of the returned recordset is read. Its value is converted
                // with the invariant culture before the switch.
                var permissionResultField =
                    (Field)
                    ((Fields)userPermissionsFromStoredProcedure.Fields).Item(0);

                // Values 1 to 4 map to read-only, write, full and cancel. A 6, and any other
                // number such as 0 or 5, maps to none.
                switch (Convert.ToInt32(permissionResultField.Value, CultureInfo.InvariantCulture))
                {
                    case 1:
                        return BoPermission.boper_ReadOnly;
                    case 2:
                        return BoPermission.boper_Write;
                    case 3:
                        return BoPermission.boper_Full;
                    case 4:
                        return BoPermission.boper_Cancel;
                    case 6:
                        return BoPermission.boper_None;
                    default:
                        return BoPermission.boper_None;
                }
            }
        }

        /// <summary>
        /// Static, so the cache is shared by all controller instances whatever SBObob they wrap.
        /// Keys are compared case-sensitively, so "Sam" and "sam" get separate entries. Each caller
        /// for a name receives the same stored list instance.
        /// </summary>
        private static readonly ConcurrentDictionary<string, List<string>> _cachedLists =
            new ConcurrentDictionary<string, List<string>>();
        public List<string> GetUserPermissionsNoAllowed(string username)
        {
            // ConcurrentDictionary rejects null keys, so a null name goes straight to
            // LoadUserPermissions and is never stored.
            if (username == null)
            {
                return LoadUserPermissions(username);
            }

            // If two threads ask for the same new name at once, LoadUserPermissions can run twice.
            // Only one result is stored, and both callers get that stored list.
            return _cachedLists.GetOrAdd(username, LoadUserPermissions);
        }
    }
}
