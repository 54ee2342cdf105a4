/*
 * Queries Search Console's search analytics for the row URL over the configured date range,
 * optionally narrowed by device and country. It writes clicks, impressions, CTR and position into
 * the row. One client is kept per settings object and reused for every URL that shares those
 * settings.
 */
using System;
using System.Runtime.CompilerServices;
using AltaRio.Core.Google;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Collector
{
    /// <summary>Search Console's clicks, impressions, CTR and position of the URL for the chosen site, dates, device and country.</summary>
    internal class SearchConsoleCheck : Check
    {
        public const string Clicks = "GSC Clicks";
        public const string Impressions = "GSC Impressions";
        public const string Ctr = "GSC CTR";
        public const string Position = "GSC Position";
        private static readonly ConditionalWeakTable<DataCollectorSettings, GoogleWebmasterTools> Clients =
            new ConditionalWeakTable<DataCollectorSettings, GoogleWebmasterTools>();

        public override string Name => "Search Console";

        public override bool Enabled(DataCollectorSettings settings) => settings.GoogleSearchConsole;

        public override string[] UrlColumns => new[] { Clicks, Impressions, Ctr, Position };

        public override void CheckUrl(UrlContext context)
        {
            var settings = context.Settings;
            // The page filter uses equals, so only the exact URL as written in the row counts.
            var filters = new JArray(Filter("page", context.Row.Url));
            // "All" means no device filter. Any other value is upper-cased, so "Mobile" becomes
            // "MOBILE".
            if (!string.IsNullOrEmpty(settings.GoogleSearchDevice) && settings.GoogleSearchDevice != "All")
            {
                filters.Add(Filter("device", settings.GoogleSearchDevice.ToUpperInvariant()));
            }
            // Lowercase "all" means no country filter. Any other value is passed on unchanged.
            if (!string.IsNullOrEmpty(settings.GoogleSearchCountry) && settings.GoogleSearchCountry != "all")
            {
                filters.Add(Filter("country", settings.GoogleSearchCountry));
            }
            var query = new JObject
            {
                ["startDate"] = settings.GoogleSearchFromDate.ToString("yyyy-MM-dd"),
                ["endDate"] = settings.GoogleSearchToDate.ToString("yyyy-MM-dd"),
                ["dimensions"] = new JArray("page"),
                ["dimensionFilterGroups"] = new JArray(new JObject { ["groupType"] = "and", ["filters"] = filters }),
            };
            // Only the first returned row is used. With no rows, an empty object stands in, which
            // yields zero clicks and impressions.
            var rows = Clients.GetValue(settings, key => new GoogleWebmasterTools()).SearchAnalytics(settings.GoogleSearchConsoleSiteUrl, query);
            var row = rows.Count > 0 ? rows[0] : new JObject();
            // Counts arrive as JSON numbers, are read as double and cut to int. An absent count
            // becomes 0.
            context.Row.Values[Clicks] = (int?)(double?)row["clicks"] ?? 0;
            context.Row.Values[Impressions] = (int?)(double?)row["impressions"] ?? 0;
            // CTR arrives as a fraction, so 0.03456 becomes 3.46 percent. An absent CTR becomes 0.
            context.Row.Values[Ctr] = Math.Round(((double?)row["ctr"] ?? 0) * 100, 2);
            // Without a position the cell is left blank rather than 0. Otherwise the position is
            // rounded to one decimal, so 7.26 becomes 7.3.
            context.Row.Values[Position] = row["position"] == null ? (object)string.Empty : Math.Round((double)row["position"], 1);
        }

        private static JObject Filter(string dimension, string expression)
        {
            return new JObject { ["dimension"] = dimension, ["operator"] = "equals", ["expression"] = expression };
        }
    }
}
