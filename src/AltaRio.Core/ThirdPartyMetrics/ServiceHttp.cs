/*
 * Sends one HTTP request to an outside service and returns its status code and whole body as a
 * ServiceAnswer. Get and Post both go through Send, which first passes the address through
 * ServicesUrl.Rewrite. Error statuses do not throw: a WebException that carries an HTTP response
 * becomes a normal answer, so callers can read the service's own message from the body and decide
 * with IsSuccess. Form builds the url-encoded bodies that callers pass to Post.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace AltaRio.Core.ThirdPartyMetrics
{
    /// <summary>The status and body of one answer from an outside service.</summary>
    internal class ServiceAnswer
    {
        public int Status;
        public string Body;

        /// <summary>
        /// Only 2xx statuses count: 200 and 299 are true, while 199 and 300 are both false.
        /// </summary>
        public bool IsSuccess => Status >= 200 && Status < 300;
    }

    /// <summary>
    /// Sends one request to an outside service through ServicesUrl.Rewrite and reads the answer,
    /// error statuses included (their body carries the service's own message).
    /// </summary>
    internal static class ServiceHttp
    {
        /// <summary>
        /// This field is static and shared by every request, so a change applies to all later
        /// calls. The one value sets both the connection timeout and the read/write timeout; 60000
        /// ms is one minute.
        /// </summary>
        public static int TimeoutMilliseconds = 60000;

        public static ServiceAnswer Get(string url, IDictionary<string, string> headers = null)
        {
            return Send("GET", url, null, null, headers);
        }

        public static ServiceAnswer Post(string url, string body, string contentType, IDictionary<string, string> headers = null)
        {
            return Send("POST", url, body, contentType, headers);
        }

        public static ServiceAnswer Send(string method, string url, string body, string contentType, IDictionary<string, string> headers, IWebProxy proxy = null)
        {
            // The address is rewritten before the request is created, so every caller's URL passes
            // through ServicesUrl.Rewrite.
            var request = (HttpWebRequest)WebRequest.Create(ServicesUrl.Rewrite(url));
            request.Method = method;
            if (proxy != null)
            {
                request.Proxy = proxy;
            }
            request.Timeout = TimeoutMilliseconds;
            request.ReadWriteTimeout = TimeoutMilliseconds;
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.Headers[header.Key] = header.Value;
                }
            }

            // A null body, as from Get, sends no content. An empty string still opens the request
            // stream and sends a length of zero.
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = contentType;
                // ContentLength counts UTF-8 bytes, not characters: "é" is one char but two bytes.
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException exc) when (exc.Response is HttpWebResponse)
            {
                response = (HttpWebResponse)exc.Response;
            }

            // The response and the reader are both disposed once the body is read, for success and
            // error answers alike.
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return new ServiceAnswer { Status = (int)response.StatusCode, Body = reader.ReadToEnd() };
            }
        }

        /// <summary>Joins the pairs into an application/x-www-form-urlencoded string.</summary>
        public static string Form(IEnumerable<KeyValuePair<string, string>> pairs)
        {
            var text = new StringBuilder();
            foreach (var pair in pairs)
            {
                // The '&' goes only between pairs, so {a=1, b=2} becomes "a=1&b=2". A null value
                // is sent as "key=".
                if (text.Length > 0)
                {
                    text.Append('&');
                }
                text.Append(WebUtility.UrlEncode(pair.Key)).Append('=').Append(WebUtility.UrlEncode(pair.Value ?? string.Empty));
            }
            return text.ToString();
        }
    }
}
