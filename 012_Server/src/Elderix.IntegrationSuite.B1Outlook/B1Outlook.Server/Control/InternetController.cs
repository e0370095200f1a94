/*
 * Reports whether the machine can reach the internet. It returns true only when a network
 * interface is up and an HTTP stream from a public site opens.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace B1Outlook.Server.Control
{
   public class InternetController
   {
      public static bool DoWeHaveAValidInternetConnection()
      {
         try
         {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
               try
               {
                  using (var client = new WebClient())
                  using (client.OpenRead("http://www.google.com"))
                  {
                     return true;
                  }
               }
               catch
               {
                  // Any failure while opening the stream counts as offline.
                  return false;
               }
            }
         }
         catch (Exception)
         { }

         return false;
      }
   }
}
