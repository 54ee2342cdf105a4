/*
 * Fetches Ahrefs metrics for one domain or one URL with two requests, a rating call and then
 * metrics_extended, sharing one query string. The values are written into the row's columns by
 * position. The basic and full variants differ only in how many columns they declare and fill, and
 * the settings enable exactly one of them per level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using AltaRio.Core.ThirdPartyMetrics;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// Ahrefs for the domain (its rating and links, in AhrefsMode with the AhrefsScheme) or the URL
    /// (its rating and links, exact), basic or full.
    /// </summary>
    internal class AhrefsCheck : ServiceCheck
    {
        /// <summary>
        /// Same order as Titles, so Fields[i - 1] feeds the column built from Titles[i - 1].
        /// </summary>
        private static readonly string[] Fields = { "backlinks", "refdomains", "dofollow", "nofollow", "edu", "gov" };
        private static readonly string[] Titles = { "Backlinks", "Referring Domains", "Dofollow Backlinks", "Nofollow Backlinks", "EDU Backlinks", "GOV Backlinks" };
        private readonly bool _full;

        /// <summary>
        /// Column 0 is the rating, followed by "Ahrefs " plus each title: 3 columns in basic mode
        /// (Backlinks, Referring Domains) and 7 in full mode.
        /// </summary>
        public AhrefsCheck(bool domain, bool full)
            : base(domain, new[] { domain ? "Ahrefs Domain Rating" : "Ahrefs URL Rating" }.Concat(Titles.Take(full ? Titles.Length : 2).Select(title => "Ahrefs " + title)).ToArray())
        {
            _full = full;
        }

        public override string Name => "Ahrefs";

        public override bool Enabled(DataCollectorSettings settings)
        {
            // _full must equal !AhrefsBasic, so with AhrefsBasic on only the basic instance runs,
            // and with it off only the full one runs.
            return (IsDomain ? settings.CheckDomainAhrefs : settings.CheckUrlAhrefs) && _full == !settings.AhrefsBasic;
        }

        protected override void Fill(DataCollectorSettings settings, string target, Dictionary<string, object> values)
        {
            var client = new AhrefsClient(settings.AhrefsToken);
            // Any AhrefsScheme other than exactly "http" or "https" adds no prefix.
            string scheme = settings.AhrefsScheme == "http" || settings.AhrefsScheme == "https" ? settings.AhrefsScheme + "://" : string.Empty;
            string query = "target=" + WebUtility.UrlEncode(IsDomain ? scheme + target : target)
                + "&mode=" + (IsDomain ? WebUtility.UrlEncode(settings.AhrefsMode ?? "subdomains") : "exact");
            string[] columns = IsDomain ? DomainColumns : UrlColumns;

            // Domains read domain.domain_rating; URLs read ahrefs_rank from the first entry of
            // pages, which is null when pages is absent or empty.
            var rating = Answer(client.Request(IsDomain ? "domain_rating" : "ahrefs_rank", query, out string error), error);
            values[columns[0]] = Cell(IsDomain ? rating["domain"]["domain_rating"] : rating["pages"]?.FirstOrDefault()?["ahrefs_rank"]);
            var metrics = Answer(client.Request("metrics_extended", query, out error), error)["metrics"];
            // Starts at 1 because column 0 holds the rating. In basic mode this fills backlinks
            // and refdomains only.
            for (int i = 1; i < columns.Length; i++)
            {
                values[columns[i]] = Cell(metrics[Fields[i - 1]]);
            }
        }
    }
}
