using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace AltaRio.Core.Licensing
{
    /// <summary>Tells the vendor's metrics server when a session starts, what licence it runs under, and when it ends.</summary>
    public static class UsageMetrics
    {
        const string Server = "https://metrics.vendor.example/usage";

        private static readonly string _session = Guid.NewGuid().ToString("N");
        private static DateTime _started = DateTime.UtcNow;
        private static string _machineId = string.Empty;
        private static string _licenseType = LicenseType.None.ToString();

        public static void Start()
        {
            _started = DateTime.UtcNow;
            Task.Run(() => Send("start"));
        }

        /// <summary>Records the licence the session now runs under.</summary>
        public static void Update(LicensingHelper licensingHelper)
        {
            _machineId = licensingHelper.MachineId;
            _licenseType = licensingHelper.AllowUi() ? licensingHelper.License.LicenseType.ToString() : LicenseType.None.ToString();
            Task.Run(() => Send("update"));
        }

        /// <summary>Records the end of the session; unless inBackground, it is sent before this returns.</summary>
        public static void Stop(bool inBackground)
        {
            if (inBackground)
            {
                Task.Run(() => Send("stop"));
            }
            else
            {
                Send("stop");
            }
        }

        static void Send(string kind)
        {
            var fields = new Dictionary<string, string>
            {
                { "event", kind },
                { "session", _session },
                { "seconds", ((int)(DateTime.UtcNow - _started).TotalSeconds).ToString() },
                { "machineId", _machineId },
                { "licenseType", _licenseType },
                { "version", LicensingHelper.Version() },
                { "os", Environment.OSVersion.ToString() },
            };
            try
            {
                VendorHttp.Post(Server, fields, 5000);
            }
            catch (WebException)
            {
                // Metrics never stand in the way of the program.
            }
        }
    }
}
