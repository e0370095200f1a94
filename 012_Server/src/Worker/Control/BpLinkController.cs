/*
 * Creates business partner links through the DI API worker, one request at a time, and returns a
 * success or failure response per request echoing its card code, database, name and email.
 */
using System;
using Connector.Web.Shared.Model;
using Common.Model;
using System.Collections.Generic;
using ServerComponent.Shared.Control;

namespace ServerComponent.Worker.Control
{
	public static class BpLinkController
	{
		public static List<BpLinkResponse> LinkBps(HeaderPacket request, MultipleBpLinkRequests linkRequests)
		{
			List<BpLinkResponse> result = new List<BpLinkResponse>();

			foreach (var linkRequest in linkRequests.LinkRequests)
			{
				// Resolved outside the try, so an error here aborts the whole batch instead of
				// becoming a failed response.
				var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(request, linkRequest.Database);

				try
				{
					DiApiWorkerController.Instance.CreateLink(connectionInformation, linkRequest);
					result.Add(new BpLinkResponse(true, linkRequest.CardCode, linkRequest.Database, linkRequest.Name, linkRequest.Email, string.Empty));
				}
				catch (Exception exception)
				{
					result.Add(new BpLinkResponse(false, linkRequest.CardCode, linkRequest.Database, linkRequest.Name, linkRequest.Email, exception.ToString()));
				}
			}

			return result;
		}
	}
}
