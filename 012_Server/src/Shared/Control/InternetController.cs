/*
 * Reports whether the internet is reachable: the OS must first report an available network, then
 * opening a fixed public web address must succeed; any exception yields false.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace ServerComponent.Shared.Control
{
	public static class InternetController
	{
		
		public static bool DoWeHaveAValidInternetConnection()
		{
			bool result = false;
			try
			{
				if (NetworkInterface.GetIsNetworkAvailable())
				{
					try
					{
						using (WebClient client = new WebClient())
						using (client.OpenRead("http://www.bing.com"))
						{
							return true;
						}
					}
					catch
					{
						return false;
					}
				}
			}
			catch
			{
				//do nothing and let the method return false
			}

			return result;
		}
	}
}
