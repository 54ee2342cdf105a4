/*
 * Fills the three domain-level Alexa columns from one My-Addr lookup. The answer's rank, country
 * and country_rank fields map to the three columns.
 */
using System.Collections.Generic;
using AltaRio.Core.ThirdPartyMetrics;

namespace AltaRio.Core.Collector
{
    /// <summary>The domain's Alexa rank and top country, from My-Addr's Alexa API with the account's Alexa key.</summary>
    internal class AlexaCheck : ServiceCheck
    {
        public AlexaCheck()
            : base(true, new[] { "Alexa Rank", "Alexa Top Country", "Alexa Country Rank" })
        {
        }

        public override string Name => "Alexa";

        public override bool Enabled(DataCollectorSettings settings) => settings.CheckAlexa;

        protected override void Fill(DataCollectorSettings settings, string target, Dictionary<string, object> values)
        {
            // The lookup sends the domain name as the target with the account's Alexa key; any
            // error text is passed on to Answer along with the result.
            var alexa = Answer(MyAddrClient.Lookup(MyAddrClient.AlexaUrl, settings.AlexaKey, target, out string error), error);
            values["Alexa Rank"] = Cell(alexa["rank"]);
            values["Alexa Top Country"] = Cell(alexa["country"]);
            values["Alexa Country Rank"] = Cell(alexa["country_rank"]);
        }
    }
}
