/*
 * Sends form-encoded POSTs and plain GETs to the vendor's servers, passing every URL through
 * ServicesUrl.Rewrite first and returning the answer body decoded as UTF-8. Post and Get only
 * build and configure the HttpWebRequest. Read then waits for the answer for both of them, so a
 * failing status or a timeout reaches the caller as a WebException, not as a return value.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace AltaRio.Core
{
    /// <summary>Plain requests to the vendor's servers, always through ServicesUrl.</summary>
    internal static class VendorHttp
    {
        /// <summary>
        /// Milliseconds, used as the default for both the connect/answer timeout and the read/write
        /// timeout.
        /// </summary>
        public const int Timeout = 15000;

        /// <summary>Posts the fields form-encoded; returns the body of a 2xx answer, else throws WebException.</summary>
        public static string Post(string url, IDictionary<string, string> fields, int timeout = Timeout)
        {
            // Keys go in unencoded and a null value becomes an empty one, so {"a": "x y", "b":
            // null} gives "a=x+y&b=".
            string form = string.Join("&", fields.Select(f => f.Key + "=" + HttpUtility.UrlEncode(f.Value ?? string.Empty)));
            byte[] body = Encoding.UTF8.GetBytes(form);

            var request = (HttpWebRequest)WebRequest.Create(ServicesUrl.Rewrite(url));
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Timeout = timeout;
            request.ReadWriteTimeout = timeout;
            // This must be set before GetRequestStream, because the body is written in one piece.
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            return Read(request);
        }

        public static string Get(string url, int timeout = Timeout)
        {
            var request = (HttpWebRequest)WebRequest.Create(ServicesUrl.Rewrite(url));
            request.Timeout = timeout;
            request.ReadWriteTimeout = timeout;
            return Read(request);
        }

        /// <summary>
        /// GetResponse throws WebException for a non-2xx status, which is what makes Post and Get
        /// throw on failure.
        /// </summary>
        static string Read(HttpWebRequest request)
        {
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
