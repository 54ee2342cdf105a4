// Stand-in for the outside servers AltaRio talks to (DESIGN.md section 4). One HttpListener on
// 127.0.0.1; a request for $ALTARIO_SERVICES_URL/<original host>/<path> is handed to the method
// that carries [Host("<original host>")]. Answers are computed from the request and services.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AltaRio.Services
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class HostAttribute : Attribute
    {
        public HostAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>One request as a handler sees it: the original host, path and query, and the body.</summary>
    public class Request
    {
        public string Host;
        public string Path;
        public System.Collections.Specialized.NameValueCollection Query;
        public string Method;
        public string Body;
        public HttpListenerRequest Raw;

        public System.Collections.Specialized.NameValueCollection Form
        {
            get { return System.Web.HttpUtility.ParseQueryString(Body ?? string.Empty); }
        }
    }

    /// <summary>What a handler answers.</summary>
    public class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>();

        public static Reply Json(object value, int status = 200)
        {
            string text = value is string s ? s : Newtonsoft.Json.JsonConvert.SerializeObject(value);
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(text) };
        }

        public static Reply Text(string text, string contentType = "text/plain", int status = 200)
        {
            return new Reply { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
        }
    }

    public static partial class Program
    {
        /// <summary>services.json, read at start.</summary>
        public static JObject Data;
        /// <summary>The file that usage metrics, error reports and bug reports are written to.</summary>
        public static string LogPath;
        static readonly object LogLock = new object();

        static readonly Dictionary<string, MethodInfo> Handlers = typeof(Program).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .SelectMany(m => m.GetCustomAttributes<HostAttribute>().Select(h => new { h.Name, m }))
            .ToDictionary(x => x.Name, x => x.m, StringComparer.OrdinalIgnoreCase);

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AltaRio.Services.exe PORT [DATAFILE] [LOGFILE]");
                return 2;
            }

            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string dataPath = args.Length > 1 ? args[1] : Path.Combine(folder, "services.json");
            LogPath = args.Length > 2 ? args[2] : Path.Combine(folder, "services.log");
            Data = JObject.Parse(File.ReadAllText(dataPath));

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("services listening on http://127.0.0.1:" + args[0] + "/ log " + LogPath);

            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
            return 0;
        }

        static void Serve(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                string[] parts = context.Request.Url.AbsolutePath.TrimStart('/').Split(new[] { '/' }, 2);
                var request = new Request
                {
                    Host = parts[0],
                    Path = "/" + (parts.Length > 1 ? parts[1] : string.Empty),
                    Query = context.Request.QueryString,
                    Method = context.Request.HttpMethod,
                    Raw = context.Request,
                };
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    request.Body = reader.ReadToEnd();
                }

                MethodInfo handler;
                reply = Handlers.TryGetValue(request.Host, out handler)
                    ? (Reply)handler.Invoke(null, new object[] { request })
                    : Reply.Text("unknown service " + request.Host, status: 404);
            }
            catch (Exception exc)
            {
                // A handler that throws, for instance on a request body that is not valid JSON,
                // gets a plain-text 500 with the exception's message here, not the service's own
                // error format, such as Google's JSON error object.
                reply = Reply.Text((exc.InnerException ?? exc).Message, status: 500);
            }

            try
            {
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.ContentType;
                foreach (var header in reply.Headers)
                {
                    context.Response.Headers[header.Key] = header.Value;
                }
                context.Response.ContentLength64 = reply.Body.Length;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException)
            {
            }
        }

        /// <summary>Appends one line to the log file.</summary>
        public static void Log(string kind, string text)
        {
            lock (LogLock)
            {
                File.AppendAllText(LogPath, DateTime.UtcNow.ToString("o") + "\t" + kind + "\t" + text.Replace("\r", " ").Replace("\n", " ") + Environment.NewLine);
            }
        }
    }
}
