using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AltaRio.Tests
{
    /// <summary>
    /// Starts the services stand-in (stubs/Services) once per test run on a free port of
    /// 127.0.0.1, points ALTARIO_SERVICES_URL at it, and gives every run a fresh config folder.
    /// </summary>
    public static class TestEnvironment
    {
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
                        var thread = new Thread(() => AltaRio.Services.Program.Main(new[] { port.ToString(), data, LogPath })) { IsBackground = true };
                        thread.Start();
                        _servicesUrl = "http://127.0.0.1:" + port;
                        for (int i = 0; i < 100 && !Answers(_servicesUrl); i++)
                        {
                            Thread.Sleep(50);
                        }
                        Environment.SetEnvironmentVariable(AltaRio.Core.ServicesUrl.Variable, _servicesUrl);
                    }
                    return _servicesUrl;
                }
            }
        }

        /// <summary>Sets up the services and a fresh, empty config folder for the test that calls it.</summary>
        public static void Start()
        {
            var unused = ServicesUrl;
            ConfigFolder = Path.Combine(Path.GetTempPath(), "altario-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ConfigFolder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigFolder);
        }

        public static int FreePort()
        {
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
}
