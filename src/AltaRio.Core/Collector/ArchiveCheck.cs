/*
 * Counts the Wayback Machine captures of a domain from one CDX JSON query and records the dates of
 * the earliest and latest capture. A failed request throws, and an empty answer records 0 captures
 * and blank dates.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Collector
{
    /// <summary>The Wayback Machine's captures of the domain (CDX API): how many, the first and the last.</summary>
    internal class ArchiveCheck : Check
    {
        public const string ApiUrl = "https://web.archive.org/cdx/search/cdx";
        public const string Snapshots = "Wayback Snapshots";
        public const string First = "Wayback First Snapshot";
        public const string Last = "Wayback Last Snapshot";

        public override string Name => "Wayback Machine";

        public override bool Enabled(DataCollectorSettings settings) => settings.CheckArchive;

        public override string[] DomainColumns => new[] { Snapshots, First, Last };

        public override void CheckDomain(DomainContext context)
        {
            // matchType=domain covers the domain and its subdomains. Each JSON row holds the
            // timestamp first, which is what is read below.
            string url = ApiUrl + "?url=" + WebUtility.UrlEncode(context.Domain.Name) + "&matchType=domain&output=json&fl=timestamp,statuscode";
            // Sent with zero pacing intervals and through the Wayback proxies when that setting is
            // on.
            var answer = SearchRequests.Get(url, context.Settings, context.Fetcher, context.Settings.ProxiesWaybackMachine, "wayback", TimeSpan.Zero, TimeSpan.Zero, context.Token);
            if (!answer.IsSuccess)
            {
                throw new InvalidOperationException("Wayback Machine answered " + answer.Status + ": " + answer.Body.Trim());
            }
            // A blank body is treated as no captures, not as an error.
            var rows = string.IsNullOrWhiteSpace(answer.Body) ? new JArray() : JArray.Parse(answer.Body);
            // The CDX JSON output begins with a row of field names, hence Skip(1). Sorting the
            // fixed-width digit timestamps as text puts them in time order, and every row counts,
            // whatever its status code.
            var stamps = rows.Skip(1).Select(row => (string)row[0]).OrderBy(stamp => stamp).ToList();
            context.Domain.Values[Snapshots] = stamps.Count;
            context.Domain.Values[First] = stamps.Count == 0 ? string.Empty : Date(stamps.First());
            context.Domain.Values[Last] = stamps.Count == 0 ? string.Empty : Date(stamps.Last());
        }

        private static string Date(string stamp)
        {
            // Keeps only the date part; for example "20150304123456" becomes "2015-03-04".
            return DateTime.ParseExact(stamp.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        }
    }
}
