/*
 * Builds a web proxy from an address and port, and checks a proxy by fetching a public page
 * through it.
 */
using System;
using System.Net;

namespace ServerComponent.Shared.Control
{
    public static class Proxy
    {
        public static WebProxy GetWebProxy(string address, int port)
        {
            return new WebProxy(address, port);
        }

        /// <summary>Whether a page can be fetched through the proxy.</summary>
        public static bool TestProxy(IWebProxy proxy)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create("https://www.google.com/");
                request.Proxy = proxy;
                // Fifteen seconds; a timeout, like any other failure, is caught below and reported
                // as false.
                request.Timeout = 15 * 1000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
