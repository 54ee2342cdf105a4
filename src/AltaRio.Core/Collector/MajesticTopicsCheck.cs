using System.Collections.Generic;
using System.Linq;

namespace AltaRio.Core.Collector
{
    /// <summary>Majestic's three top topics and their trust flow for the domain or URL (paid tier only).</summary>
    internal class MajesticTopicsCheck : ServiceCheck
    {
        public MajesticTopicsCheck(bool domain)
            : base(domain, Enumerable.Range(1, 3).SelectMany(i => new[] { "Majestic Topic " + i, "Majestic Topic " + i + " Trust Flow" }).ToArray())
        {
        }

        public override string Name => "Majestic Topical Trust Flow";

        public override bool Enabled(DataCollectorSettings settings)
        {
            return (IsDomain ? settings.DomainCheckMajesticSeo : settings.UrlCheckMajesticSeo)
                && settings.MajesticSeoTopicalTrustFlow && !string.IsNullOrEmpty(settings.MajesticSEOAccessToken);
        }

        protected override void Fill(DataCollectorSettings settings, string target, Dictionary<string, object> values)
        {
            var row = MajesticCheck.Item(settings, target);
            for (int i = 0; i < 3; i++)
            {
                row.TryGetValue("TopicalTrustFlow_Topic_" + i, out string topic);
                row.TryGetValue("TopicalTrustFlow_Value_" + i, out string value);
                values["Majestic Topic " + (i + 1)] = topic ?? string.Empty;
                values["Majestic Topic " + (i + 1) + " Trust Flow"] = string.IsNullOrEmpty(value) ? (object)string.Empty : long.Parse(value);
            }
        }
    }
}
