/*
 * Collects the windows and ribbons to refresh when a call back arrives, keeping at most one entry
 * per Guid.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Shared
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
		/// Creates the list on first use, because the parameterless constructor leaves it null. An
		/// item whose Guid is already in the list is ignored, so the earlier entry stays.
		/// </summary>
		public void AddWindowToRefreshUponCallBack(WindowToRefresh windowToRefresh)
		{
			if (WindowsAndRibbonsToRefresh == null)
				WindowsAndRibbonsToRefresh = new List<WindowToRefresh>();

			var found = false;
			foreach (var item in WindowsAndRibbonsToRefresh)
			{
				if (item.Guid == windowToRefresh.Guid)
					found = true;
			}

			if (!found)
				WindowsAndRibbonsToRefresh.Add(windowToRefresh);
		}
	}
}
