using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Connector.Web.Shared.Model;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;

namespace ServerComponent.Worker.SelfHoster
{
    /// <summary>
    /// The local-LAN self host: clients on the LAN POST a HeaderPacket (JSON, as the cloud delivers it) to
    /// http://+:{HosterPort}/ and get the answering HeaderPacket (JSON) back in the response.
    /// </summary>
    public class SelfHostController
    {
        private static readonly TimeSpan AnswerTimeout = TimeSpan.FromMinutes(5);
        private readonly HttpListener _listener = new HttpListener();

        public SelfHostController(int port)
        {
            _listener.Prefixes.Add($"http://+:{port}/");
        }

        public void StartListining()
        {
            _listener.Start();
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                Task.Run(() => Answer(context));
            }
        }

        public void Stop()
        {
            _listener.Stop();
            _listener.Close();
        }

        private static void Answer(HttpListenerContext context)
        {
            try
            {
                if (context.Request.HttpMethod != "POST")
                {
                    context.Response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                    return;
                }
                string data;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    data = reader.ReadToEnd();
                }
                var answer = new TaskCompletionSource<HeaderPacket>();
                new ServerDataController(packet => answer.TrySetResult(packet), Main.ProductName).HandleDataReceived(data);
                if (!answer.Task.Wait(AnswerTimeout))
                {
                    context.Response.StatusCode = (int)HttpStatusCode.GatewayTimeout;
                    return;
                }
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer.Task.Result));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Self host could not answer a request: " + ex, LogEntryType.Error);
                context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
            }
            finally
            {
                context.Response.Close();
            }
        }
    }
}
