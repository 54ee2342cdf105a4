/*
 * Fills the domain sheet's five SEMrush columns from the rows that SemrushClient.DomainRanks
 * returns for the domain. ServiceCheck routes CheckDomain here and throws on an error or a missing
 * answer. Of the returned rows, the one with the smallest numeric Rank is kept. Its database is
 * stored as text and its other four figures as decimals when they parse.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AltaRio.Core.ThirdPartyMetrics;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// The domain's SEMrush rank and organic figures in the chosen database, or in its best-ranked
    /// database when none is chosen.
    /// </summary>
    internal class SemrushCheck : ServiceCheck
    {
        private static readonly string[] Titles = { "Database", "Rank", "Organic Keywords", "Organic Traffic", "Organic Cost" };

        public SemrushCheck()
            : base(true, Titles.Select(title => "SEMrush " + title).ToArray())
        {
        }

        public override string Name => "SEMrush";

        public override bool Enabled(DataCollectorSettings settings) => settings.SEMRush;

        protected override void Fill(DataCollectorSettings settings, string target, Dictionary<string, object> values)
        {
            var rows = Answer(SemrushClient.DomainRanks(settings.SEMRushApiKey, target, settings.SEMRushDatabase, out string error), error);
            // A Rank that does not parse sorts last as long.MaxValue, so ranks "120", "" and "45"
            // pick the "45" row. An empty row list makes First throw, and the run then writes that
            // message into the cells.
            var best = rows.OrderBy(row => long.TryParse(row["Rank"], out long rank) ? rank : long.MaxValue).First();
            values["SEMrush Database"] = best["Database"];
            foreach (string title in Titles.Skip(1))
            {
                // Parsing uses NumberStyles.Number with the invariant culture, so "1,234.5"
                // becomes 1234.5; a figure that does not parse, such as an empty one, is kept as
                // written.
                values["SEMrush " + title] = decimal.TryParse(best[title], NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number) ? (object)number : best[title];
            }
        }
    }
}
