using System;
using System.Collections.Generic;
using System.Net;
using AltaRio.Core.Licensing;
using Newtonsoft.Json;

namespace AltaRio.Core
{
    /// <summary>Sends an exception, with the licence and any extra details, to the vendor's error report server.</summary>
    public static class ErrorReportingClient
    {
        const string Server = "https://errors.vendor.example/report";

        public static void SendError(Exception exception, License license, string message, Dictionary<string, string> extraInfo)
        {
            var fields = new Dictionary<string, string>
            {
                { "type", exception.GetType().FullName },
                { "error", exception.Message },
                { "stackTrace", exception.ToString() },
                { "message", message ?? string.Empty },
                { "serial", license?.SerialNumber ?? string.Empty },
                { "licenseType", license?.LicenseType.ToString() ?? string.Empty },
                { "extra", JsonConvert.SerializeObject(extraInfo ?? new Dictionary<string, string>()) },
                { "version", LicensingHelper.Version() },
                { "os", Environment.OSVersion.ToString() },
            };
            try
            {
                VendorHttp.Post(Server, fields);
            }
            catch (WebException)
            {
                // A report that cannot be sent is dropped; reporting must not raise a new error.
            }
        }
    }
}
