using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using AltaRio.Core.Licensing;
using AltaRio.Core.User;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Utilities
{
    /// <summary>Sends a bug report from the bug report panel to the vendor's bug report server.</summary>
    public static class BugReporter
    {
        const string Server = "https://bugs.vendor.example/report";

        /// <summary>Credentials and the like stay on this machine; every other setting goes with the report.</summary>
        static readonly Regex Private = new Regex("(Key|Password|Token|Secret|AccessId|Username|Api|Email|CertificatePath)$");

        public static void Report(string name, string email, string description, UserSettings settings)
        {
            JObject choices = JObject.FromObject(settings);
            foreach (JProperty property in choices.Properties().Where(p => Private.IsMatch(p.Name)).ToList())
            {
                property.Remove();
            }

            var fields = new Dictionary<string, string>
            {
                { "name", name },
                { "email", email },
                { "description", description },
                { "settings", choices.ToString(Formatting.None) },
                { "version", LicensingHelper.Version() },
                { "os", Environment.OSVersion.ToString() },
            };
            try
            {
                VendorHttp.Post(Server, fields);
            }
            catch (WebException)
            {
                // The panel thanks the user either way; a lost report is not worth an error.
            }
        }
    }
}
