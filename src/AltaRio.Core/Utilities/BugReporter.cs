using System;
using System.Collections.Generic;
using System.Net;
using AltaRio.Core.Licensing;
using AltaRio.Core.User;
using Newtonsoft.Json;

namespace AltaRio.Core.Utilities
{
    /// <summary>Sends a bug report from the bug report panel to the vendor's bug report server.</summary>
    public static class BugReporter
    {
        const string Server = "https://bugs.vendor.example/report";

        public static void Report(string name, string email, string description, UserSettings settings)
        {
            var fields = new Dictionary<string, string>
            {
                { "name", name },
                { "email", email },
                { "description", description },
                { "settings", JsonConvert.SerializeObject(settings) },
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
