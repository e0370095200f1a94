/*
 * Contract for handling raw received data and feature responses with their request wrapper and
 * header.
 */
using Connector.Web.Shared.Model;

namespace ServerComponent.Worker
{
	public interface IServerDataController
	{
		void HandleDataReceived(string data);
		void HandleFeatureResponse(RequestWrapper requestWrapper, HeaderPacket request, Common.Model.FeatureResponse featureResponse);
	}
}
