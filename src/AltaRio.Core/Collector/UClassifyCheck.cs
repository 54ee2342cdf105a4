/*
 * Classifies the page at a URL with one uClassify classifier through UClassifyClient. The class
 * with the highest score goes into the single column named "uClassify " plus the title. Each
 * classifier is its own instance, enabled only when CheckUClassify and its own chosen setting are
 * both on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AltaRio.Core.ThirdPartyMetrics;

namespace AltaRio.Core.Collector
{
    /// <summary>The most likely class one chosen uClassify classifier gives the page at the URL.</summary>
    internal class UClassifyCheck : ServiceCheck
    {
        private readonly string _classifier;
        private readonly Func<DataCollectorSettings, bool> _chosen;

        public UClassifyCheck(string title, string classifier, Func<DataCollectorSettings, bool> chosen)
            : base(false, new[] { "uClassify " + title })
        {
            _classifier = classifier;
            _chosen = chosen;
        }

        public override string Name => UrlColumns[0];

        public override bool Enabled(DataCollectorSettings settings) => settings.CheckUClassify && _chosen(settings);

        protected override void Fill(DataCollectorSettings settings, string target, Dictionary<string, object> values)
        {
            var classes = Answer(UClassifyClient.ClassifyUrl(settings.UClassifyReadApiKey, _classifier, target, out string error), error);
            // Ties keep the class the client listed first, because OrderByDescending is stable;
            // scores {A: 0.2, B: 0.7, C: 0.1} give B.
            values[UrlColumns[0]] = classes.OrderByDescending(c => c.Value).First().Key;
        }
    }
}
