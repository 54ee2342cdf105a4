// Stand-in for the vendor's own servers: the licence server (check, activation, deactivation,
// trial registration: always refused), the update server (newest version from services.json
// "vendorUpdates") and the collectors of usage metrics, error reports and bug reports (appended
// to the log file).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AltaRio.Services
{
    public static partial class Program
    {
        [Host("licensing.vendor.example")]
        static Reply Licensing(Request request)
        {
            var form = request.Form;
            string serial = form["serial"] ?? string.Empty;
            switch (request.Path)
            {
                case "/check":
                    return serial.Length == 0
                        ? Refuse("no_serial", "No licence or trial is registered for machine " + form["machineId"] + ".")
                        : Refuse("unknown_serial", "Serial " + serial + " is not known to this licence server.");
                case "/activate":
                case "/deactivate":
                    return Refuse("unknown_serial", "Serial " + serial + " is not known to this licence server.");
                case "/trial":
                    return Reply.Json(new
                    {
                        Title = "Registration Refused",
                        Message = "A trial cannot be registered for " + form["email"] + ": this licence server issues no trials or licences.",
                    });
                default:
                    return Reply.Text("unknown licensing request " + request.Path, status: 404);
            }
        }

        static Reply Refuse(string reason, string message)
        {
            return Reply.Json(new { status = "refused", reason, message });
        }

        /// <summary>Answers the newest version's notes and download address when it is newer than the version sent.</summary>
        [Host("updates.vendor.example")]
        static Reply Updates(Request request)
        {
            Version running;
            if (!Version.TryParse(request.Query["version"] ?? string.Empty, out running))
            {
                return Reply.Text("version missing or malformed", status: 400);
            }

            JObject newest = ((JArray)Data["vendorUpdates"] ?? new JArray()).Cast<JObject>()
                .OrderByDescending(v => Full(Version.Parse((string)v["version"])))
                .FirstOrDefault();
            if (newest == null || Full(Version.Parse((string)newest["version"])) <= Full(running))
            {
                return Reply.Json(new { update = false });
            }

            return Reply.Json(new
            {
                update = true,
                version = (string)newest["version"],
                html = (string)newest["html"],
                updateUrl = (string)newest["updateUrl"],
                informationUrl = (string)newest["informationUrl"],
            });
        }

        /// <summary>1.2 and 1.2.0.0 are the same version.</summary>
        static Version Full(Version v)
        {
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }

        [Host("metrics.vendor.example")]
        static Reply Metrics(Request request)
        {
            return Collect("usage", request);
        }

        [Host("errors.vendor.example")]
        static Reply Errors(Request request)
        {
            return Collect("error", request);
        }

        [Host("bugs.vendor.example")]
        static Reply Bugs(Request request)
        {
            return Collect("bug", request);
        }

        /// <summary>Appends the posted fields to the log.</summary>
        static Reply Collect(string kind, Request request)
        {
            if (request.Method != "POST")
            {
                return Reply.Text("POST only", status: 405);
            }
            var form = request.Form;
            Log(kind, string.Join(" ", form.AllKeys.Select(k => k + "=" + form[k])));
            return Reply.Json(new { received = true });
        }
    }
}
