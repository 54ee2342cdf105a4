using System;
using System.Collections.Generic;
using System.Linq;
using AltaRio.Core.ThirdPartyMetrics;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// Moz's url_metrics for the domain or URL (basic or full), spaced to MozRate requests a second
    /// (1 on a free Moz plan, 3 on a paid one).
    /// </summary>
    internal class MozCheck : ServiceCheck
    {
        private static readonly string[] Titles = { "Domain Authority", "Page Authority", "Spam Score", "Linking Root Domains", "External Links" };
        private static readonly Throttle Rate = new Throttle();
        private readonly bool _full;

        public MozCheck(bool domain, bool full)
            : base(domain, Titles.Take(full ? Titles.Length : 2).Select(title => "Moz " + title).ToArray())
        {
            _full = full;
        }

        public override string Name => "Moz";

        public override bool Enabled(DataCollectorSettings settings)
        {
            return (IsDomain ? settings.DomainCheckMozscape : settings.UrlCheckMozscape) && _full == !settings.MozscapeBasic;
        }

        protected override void Fill(DataCollectorSettings settings, string target, Dictionary<string, object> values)
        {
            Rate.Wait(TimeSpan.FromSeconds(1.0 / Math.Max(1, settings.MozRate)));
            var metrics = Answer(new MozApi.Client(settings.MozscapeAccessId, settings.MozscapeSecretKey).UrlMetrics(target, out string error), error);
            string of = IsDomain ? "root_domain" : "page";
            string[] fields = { "domain_authority", "page_authority", "spam_score", "root_domains_to_" + of, "external_pages_to_" + of };
            string[] columns = IsDomain ? DomainColumns : UrlColumns;
            for (int i = 0; i < columns.Length; i++)
            {
                values[columns[i]] = Cell(metrics[fields[i]]);
            }
        }
    }
}
