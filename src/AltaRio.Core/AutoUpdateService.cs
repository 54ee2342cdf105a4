using System;
using System.Net;
using AltaRio.Core.Licensing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core
{
    /// <summary>Asks the vendor's update server whether a newer version than the running one exists.</summary>
    public class AutoUpdateService
    {
        const string Server = "https://updates.vendor.example/mac/latest";

        /// <summary>Raised with the new version's notes (HTML), its download address and its information page.</summary>
        public event Action<string, string, string> UpdateAvailable;

        /// <summary>The version compared with the server's newest: the core library's own.</summary>
        public Version RunningVersion { get; set; } = typeof(AutoUpdateService).Assembly.GetName().Version;

        public void Check()
        {
            JObject answer;
            try
            {
                answer = JObject.Parse(VendorHttp.Get(Server + "?version=" + Uri.EscapeDataString(RunningVersion.ToString())));
            }
            catch (Exception exc) when (exc is WebException || exc is JsonException)
            {
                return;
            }

            if ((bool?)answer["update"] == true)
            {
                UpdateAvailable?.Invoke((string)answer["html"], (string)answer["updateUrl"], (string)answer["informationUrl"]);
            }
        }
    }
}
