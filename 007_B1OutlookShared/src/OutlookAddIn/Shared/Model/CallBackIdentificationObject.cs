/*
 * Gathers the windows and ribbons to refresh when a callback arrives, keeping at most one entry
 * per Guid.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class CallBackIdentificationObject
    {
        public List<WindowToRefresh> WindowsAndRibbonsToRefresh { get; set; }

        public CallBackIdentificationObject()
        {
        }

        public CallBackIdentificationObject(WindowToRefresh windowToRefresh)
        {
            AddWindowToRefreshUponCallBack(windowToRefresh);
        }

        /// <summary>
        /// Creates the list on first use, since the empty constructor leaves it null. It then adds
        /// the entry only if no listed entry has the same Guid, so a later entry with an existing
        /// Guid is dropped and the first one kept.
        /// </summary>
        public void AddWindowToRefreshUponCallBack(WindowToRefresh windowToRefresh)
        {
            if (WindowsAndRibbonsToRefresh == null)
            {
                WindowsAndRibbonsToRefresh = new List<WindowToRefresh>();
            }

            var found = false;

            foreach (var windowToRefreshFromList in WindowsAndRibbonsToRefresh)
            {
                if (windowToRefreshFromList.Guid == windowToRefresh.Guid)
                {
                    found = true;
                }
            }

            if (!found)
            {
                WindowsAndRibbonsToRefresh.Add(windowToRefresh);
            }
        }
    }
}
