/*
 * Sends HTTP requests with HttpWebRequest and hands back both the status code and the response
 * body. The first SendPostRequest overload drops the body and forwards to the second, which sends
 * the data as UTF-8 using the caller's method and content type. SendRequest instead picks GET or
 * POST depending on whether a body was given, and it can route through the system proxy. In both
 * methods, a WebException that carries a response becomes a normal return only when
 * handleException is true; otherwise it is rethrown.
 */
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Elderix.Utilities.v45.Net
{
    public static class HttpRequestHelper
    {
        public static HttpStatusCode SendPostRequest(string url, string method, string data, string contentType, string accessToken, int? timeout = null, bool handleException = false)
        {
            // Receives the body that this overload throws away.
            string responseString;
            return SendPostRequest(url, method, data, contentType, accessToken, out responseString, timeout, handleException);
        }

        public static HttpStatusCode SendPostRequest(string url, string method, string data, string contentType, string accessToken, out string responseString, int? timeout = null, bool handleException = false)
        {
            // The out value must be assigned before any return, so it starts as null and stays
            // null on paths that read no body.
            responseString = null;

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

            if (accessToken != null)
            {
                // The header is added only for a non-null token; an empty token still produces a
                // bare "Bearer " value.
                httpWebRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + accessToken);
            }

            httpWebRequest.Method = method;

            var postData = data;
            // Encoding.UTF8.GetBytes throws ArgumentNullException for null input, so this method
            // always needs a body.
            var byteData = Encoding.UTF8.GetBytes(postData);

            httpWebRequest.ContentType = contentType;
            // The length is a byte count, not a character count: "é" is one character but two
            // UTF-8 bytes.
            httpWebRequest.ContentLength = byteData.Length;
            // Sends the body at once instead of waiting for a 100 Continue reply from the server.
            httpWebRequest.ServicePoint.Expect100Continue = false;
            // A null timeout keeps the default the request already has.
            httpWebRequest.Timeout = timeout ?? httpWebRequest.Timeout;

            // The body is written before the try, so a failure here propagates even when
            // handleException is true.
            using (var stream = httpWebRequest.GetRequestStream())
            {
                stream.Write(byteData, 0, byteData.Length);
            }
            try
            {
                using (var webResponse = httpWebRequest.GetResponse())
                {
                    using (var responseStream = webResponse.GetResponseStream())
                    {
                        // NoContent is reported in place of the real status when there is no
                        // stream to read.
                        if (responseStream == null)
                        {
                            return HttpStatusCode.NoContent;
                        }

                        using (var reader = new StreamReader(responseStream))
                        {
                            responseString = reader.ReadToEnd();
                        }

                        return (((HttpWebResponse)webResponse).StatusCode);
                    }
                }
            }
            catch (WebException responseEx)
            {
                // Timeouts and connection failures carry no Response, so they always propagate;
                // error statuses such as 404 are caught only when asked.
                if (!handleException || responseEx.Response == null)
                {
                    throw;
                }

                using (var webResponse = responseEx.Response)
                {
                    using (var responseStream = webResponse.GetResponseStream())
                    {
                        if (responseStream == null)
                        {
                            return ((HttpWebResponse)webResponse).StatusCode;
                        }

                        using (var reader = new StreamReader(responseStream))
                        {
                            var respstr = reader.ReadToEnd();

                            if (string.IsNullOrEmpty(respstr))
                            {
                                return (((HttpWebResponse)webResponse).StatusCode);
                            }

                            bool finished;

                            // For example, {"Message":"Invalid token"} yields "Invalid token";
                            // text that fails to parse, or JSON whose value has no Message member,
                            // falls back to the raw body.
                            try
                            {
                                dynamic result = JsonConvert.DeserializeObject(respstr);

                                responseString = (string)result.Message;

                                finished = true;
                            }
                            catch
                            {
                                finished = false;
                            }

                            if (!finished)
                            {
                                responseString = respstr;
                            }
                        }
                    }

                    // Returns the error status, such as 400, instead of throwing.
                    return (((HttpWebResponse)webResponse).StatusCode);
                }
            }
        }

        /// <summary>
        /// A null postData selects GET, and any other value selects POST; contentType defaults to
        /// "text/json".
        /// </summary>
        public static string SendRequest(string url, string postData, out HttpStatusCode statusCode, string contentType = "text/json", string accessToken = null, int? timeout = null, bool useProxy = false, bool handleException = false)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

            if (useProxy)
            {
                // Without useProxy, the request keeps whatever proxy it was created with.
                httpWebRequest.Proxy = WebRequest.GetSystemWebProxy();
            }

            if (accessToken != null)
            {
                httpWebRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + accessToken);
            }

            httpWebRequest.ContentType = contentType;
            httpWebRequest.ServicePoint.Expect100Continue = false;
            httpWebRequest.Timeout = timeout ?? httpWebRequest.Timeout;

            if (postData == null)
            {
                httpWebRequest.Method = "GET";
            }
            else
            {
                httpWebRequest.Method = "POST";

                using (var sw = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    sw.Write(postData);
                }
            }

            try
            {
                using (var webResponse = httpWebRequest.GetResponse())
                {
                    // Set before the body is read, so every success path assigns the out value.
                    statusCode = ((HttpWebResponse)webResponse).StatusCode;

                    using (var responseStream = webResponse.GetResponseStream())
                    {
                        if (responseStream == null)
                        {
                            // This fixed text marks a missing stream on success, while the error
                            // path returns null in the same case.
                            return "NO RESPONSE";
                        }

                        using (var reader = new StreamReader(responseStream))
                        {
                            var resStr = reader.ReadToEnd();

                            return resStr;
                        }
                    }
                }
            }
            catch (WebException responseEx)
            {
                // When the exception is rethrown, statusCode is never assigned, so callers must
                // not rely on it.
                if (!handleException || responseEx.Response == null)
                {
                    throw;
                }

                using (var webResponse = responseEx.Response)
                {
                    statusCode = ((HttpWebResponse)webResponse).StatusCode;

                    using (var responseStream = webResponse.GetResponseStream())
                    {
                        if (responseStream == null)
                        {
                            statusCode = ((HttpWebResponse)webResponse).StatusCode;

                            return null;
                        }

                        using (var reader = new StreamReader(responseStream))
                        {
                            var respstr = reader.ReadToEnd();

                            // An empty error body becomes null, so callers test for null and read
                            // the failure from statusCode.
                            return string.IsNullOrEmpty(respstr) ? null : respstr;
                        }
                    }
                }
            }
        }
    }
}
