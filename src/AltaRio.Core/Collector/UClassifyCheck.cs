using System.Collections.Generic;
using System.Linq;
using AltaRio.Core.ThirdPartyMetrics;

namespace AltaRio.Core.Collector
{
    /// <summary>The most likely class one chosen uClassify classifier gives the page at the URL.</summary>
    internal class UClassifyCheck : ServiceCheck
    {
        private readonly string _classifier;
        private readonly System.Func<DataCollectorSettings, bool> _chosen;

        public UClassifyCheck(string title, string classifier, System.Func<DataCollectorSettings, bool> chosen)
            : base(false, new[] { "uClassify " + title })
        {
            _classifier = classifier;
            _chosen = chosen;
        }

        /// <summary>The classifiers the settings can choose, as checks.</summary>
        public static IEnumerable<Check> All => new[]
        {
            new UClassifyCheck("Age", "Ageanalyzer", s => s.UClassifyAge),
            new UClassifyCheck("Language", "Text Language", s => s.UClassifyLanguage),
            new UClassifyCheck("Mood", "prfekt/Mood", s => s.UClassifyMood),
            new UClassifyCheck("Sentiment", "Sentiment", s => s.UClassifySentiment),
            new UClassifyCheck("Tonality", "prfekt/Tonality", s => s.UClassifyTonality),
            new UClassifyCheck("Topics", "Topics", s => s.UClassifyTopics),
        };

        public override string Name => UrlColumns[0];

        public override bool Enabled(DataCollectorSettings settings) => settings.CheckUClassify && _chosen(settings);

        protected override void Fill(DataCollectorSettings settings, string target, Dictionary<string, object> values)
        {
            var classes = Answer(UClassifyClient.ClassifyUrl(settings.UClassifyReadApiKey, _classifier, target, out string error), error);
            values[UrlColumns[0]] = classes.OrderByDescending(c => c.Value).First().Key;
        }
    }
}
