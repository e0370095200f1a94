using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using Common.Model;
using Connector.Web.Shared.Control;
using Connector.Web.Shared.Model;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using ServerComponent.Worker;

namespace Backend.Tests.Server
{
    /// <summary>
    /// Sends requests through ServerDataController.HandleDataReceived as the cloud or the self host hands them
    /// on, with the container the server's Main builds.
    /// </summary>
    public static class ServerRequests
    {
        private static readonly object Lock = new object();
        private static bool _started;

        public static void EnsureServiceLocator()
        {
            lock (Lock)
            {
                if (_started)
                {
                    return;
                }
                var builder = new ContainerBuilder();
                builder.RegisterModule(new ServerModule());
                var locator = new AutofacServiceLocator(builder.Build());
                ServiceLocator.SetLocatorProvider(() => locator);
                _started = true;
            }
        }

        public static string Packet(TransferDataType type, object request, string apiKey = Shared.TestSubscriptions.ApiKey, List<LoginInformation> loginInformation = null)
        {
            var wrapper = new RequestWrapper((int)type, Guid.NewGuid().ToString(), JsonConvert.SerializeObject(request));
            return JsonConvert.SerializeObject(RequestController.GetServerRequest(apiKey, 151, "OUTLOOK", "client-1", "user", wrapper, loginInformation));
        }

        /// <summary>The ResponseWrapper of the answer to a request.</summary>
        public static ResponseWrapper Send(TransferDataType type, object request, List<LoginInformation> loginInformation = null)
        {
            EnsureServiceLocator();
            var answer = new TaskCompletionSource<HeaderPacket>();
            new ServerDataController(packet => answer.TrySetResult(packet), ServerComponent.Worker.Main.ProductName).HandleDataReceived(Packet(type, request, loginInformation: loginInformation));
            if (!answer.Task.Wait(TimeSpan.FromSeconds(60)))
            {
                throw new TimeoutException("No answer to " + type);
            }
            return ResponseController.GetRequestFromString(answer.Task.Result.Data);
        }

        public static T Read<T>(ResponseWrapper response)
        {
            Xunit.Assert.True(response.ResponseStatus == ResponseStatus.Success, response.ErrorMessage);
            return JsonConvert.DeserializeObject<T>(response.ResponseObject, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
        }
    }
}
