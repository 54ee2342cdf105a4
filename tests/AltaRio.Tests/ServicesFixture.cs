/*
 * Starts the services program once on a free loopback port and serves small HTML pages from local
 * listeners for tests that need pages to fetch. On first read, ServicesUrl launches the program on
 * a background thread and waits until its port accepts connections. It then publishes the address
 * through the environment variable named by AltaRio.Core.ServicesUrl.Variable. Start touches that
 * property, then points XDG_CONFIG_HOME at a new empty folder. TestSite picks its own port through
 * FreePort and answers each request on a pool thread from its Files map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AltaRio.Tests
{
    /// <summary>
    /// Starts the services stand-in (stubs/Services) once per test run on a free port of
    /// 127.0.0.1, points ALTARIO_SERVICES_URL at it, and gives every run a fresh config folder.
    /// </summary>
    public static class TestEnvironment
    {
        /// <summary>
        /// Guards the one-time start so concurrent first reads cannot launch two instances.
        /// </summary>
        static readonly object Lock = new object();
        static string _servicesUrl;

        public static string ConfigFolder { get; private set; }
        public static string LogPath { get; private set; }

        public static string ServicesUrl
        {
            get
            {
                lock (Lock)
                {
                    if (_servicesUrl == null)
                    {
                        int port = FreePort();
                        string folder = Path.Combine(Path.GetTempPath(), "altario-tests-" + Guid.NewGuid().ToString("N"));
                        Directory.CreateDirectory(folder);
                        LogPath = Path.Combine(folder, "services.log");
                        string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "services.json");
                        // The program gets the port, the services.json file from the test output
                        // folder and the log path as its three arguments.
                        var thread = new Thread(() => AltaRio.Services.Program.Main(new[] { port.ToString(), data, LogPath })) { IsBackground = true };
                        thread.Start();
                        // The address is set before the wait. The wait makes up to 100 tries 50 ms
                        // apart, about five seconds, and carries on even if the port never
                        // answers.
                        _servicesUrl = "http://127.0.0.1:" + port;
                        for (int i = 0; i < 100 && !Answers(_servicesUrl); i++)
                        {
                            Thread.Sleep(50);
                        }
                        // Published only after the wait, so readers normally find a server already
                        // accepting connections.
                        Environment.SetEnvironmentVariable(AltaRio.Core.ServicesUrl.Variable, _servicesUrl);
                    }
                    return _servicesUrl;
                }
            }
        }

        /// <summary>Sets up the services and a fresh, empty config folder for the test that calls it.</summary>
        public static void Start()
        {
            // Reading the property is what starts the services program on first use; the value is
            // not needed here.
            var unused = ServicesUrl;
            ConfigFolder = Path.Combine(Path.GetTempPath(), "altario-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ConfigFolder);
            // Each call makes a new folder, so data saved by one test is not seen by the next.
            // ConfigFolder always names the folder from the latest call.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigFolder);
        }

        public static int FreePort()
        {
            // Port 0 lets the OS choose; the listener is stopped at once so the caller can bind
            // the port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static bool Answers(string url)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    // Only a TCP connect is tried, so any listener on the port counts as ready; a
                    // refused connection throws SocketException and reads as not ready.
                    client.Connect(new Uri(url).Host, new Uri(url).Port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    /// <summary>Files served by path under Root on 127.0.0.1; any other path answers 404.</summary>
    public sealed class TestSite : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();

        public TestSite()
        {
            // Root ends with "/" as HttpListener prefixes require, so Root + "soap" yields the
            // request path "/soap", the key that Add uses.
            Root = "http://127.0.0.1:" + TestEnvironment.FreePort() + "/";
            _listener.Prefixes.Add(Root);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Root { get; }

        /// <summary>
        /// Keys are absolute request paths with the leading slash, for example "/soap"; values are
        /// the exact response bytes.
        /// </summary>
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

        /// <summary>How long each answer is held back, in milliseconds.</summary>
        public int Delay { get; set; }

        public void Add(string path, string html)
        {
            // Adding the same path again replaces the earlier page.
            Files[path] = Encoding.UTF8.GetBytes(html);
        }

        public void Dispose()
        {
            // Closing the listener makes the pending GetContext in Serve throw, which ends the
            // serving loop.
            _listener.Close();
        }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // Each request runs on a pool thread so a Delay on one answer does not hold up
                // accepting the next. Exceptions there are swallowed so they cannot end the
                // process.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        Thread.Sleep(Delay);
                        // Only the path is matched, not the query. Anything not in Files gets a
                        // 404 with an empty body.
                        if (Files.TryGetValue(context.Request.Url.AbsolutePath, out byte[] body))
                        {
                            context.Response.OutputStream.Write(body, 0, body.Length);
                        }
                        else
                        {
                            context.Response.StatusCode = 404;
                        }
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }
    }
}
