/*
 * Links business partners for each request in a batch through the DI API worker and returns one
 * response per request, in input order, flagged true on success or false with the full exception
 * text.
 */
using System;
using System.Collections.Generic;
using Connector.Web.Shared.Model;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Connector.Shared.Control;

namespace B1Outlook.Server.Control {
	public class BpLinkController {
		public static List<BpLinkResponse> LinkBps(HeaderPacket request, List<BpLinkRequest> linkRequests) {
			List<BpLinkResponse> responses = new List<BpLinkResponse>();

			foreach (BpLinkRequest linkRequest in linkRequests) {
				// Resolved outside the try, so a failure here ends the whole batch instead of
				// becoming one failed response.
				var connectionInformation = B1Connector.Shared.Control.SubscriptionController.GetConnectionInformationFromRequestAndDatabase(request, linkRequest.DataBase);

				try {
					DiApiWorkerController.Instance.CreateLink(connectionInformation, linkRequest);
					responses.Add(new BpLinkResponse(true, linkRequest.CardCode, linkRequest.DataBase, linkRequest.Name, linkRequest.Email, string.Empty));
				} catch (Exception ex) {
					responses.Add(new BpLinkResponse(false, linkRequest.CardCode, linkRequest.DataBase, linkRequest.Name, linkRequest.Email, ex.ToString()));
				}
			}

			return responses;
		}
	}
}
