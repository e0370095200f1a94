using System;
using System.Collections.Concurrent;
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
    /// http://+:{HosterPort}/ and get every answering HeaderPacket back as it comes, one JSON a line (chunked).
    /// </summary>
    public class SelfHostController
    {
        // The server does not say when a request is done (some answers come from background tasks): the answers
        // end when none comes within the quiet time after it has handled the request and after the last answer.
        private static readonly TimeSpan AnswerTimeout = TimeSpan.FromSeconds(60);
        private static readonly TimeSpan QuietTime = TimeSpan.FromSeconds(2);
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
                var answers = new BlockingCollection<HeaderPacket>();
                var handling = Task.Run(() => new ServerDataController(answers.Add, Main.ProductName).HandleDataReceived(data));
                HeaderPacket answer;
                if (!TakeAnswer(answers, handling, AnswerTimeout, out answer))
                {
                    context.Response.StatusCode = (int)HttpStatusCode.GatewayTimeout;
                    return;
                }
                context.Response.ContentType = "application/x-ndjson; charset=utf-8";
                context.Response.SendChunked = true;
                do
                {
                    var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer) + "\n");
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.OutputStream.Flush();
                }
                while (TakeAnswer(answers, handling, QuietTime, out answer));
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

        /// <summary>The next answer, waiting while the request is handled and then for at most <paramref name="wait"/>.</summary>
        private static bool TakeAnswer(BlockingCollection<HeaderPacket> answers, Task handling, TimeSpan wait, out HeaderPacket answer)
        {
            var deadline = DateTime.UtcNow + wait;
            while (!answers.TryTake(out answer, 100))
            {
                // Wait throws what the handling threw.
                if (!handling.Wait(0))
                {
                    deadline = DateTime.UtcNow + wait;
                }
                else if (DateTime.UtcNow > deadline)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
