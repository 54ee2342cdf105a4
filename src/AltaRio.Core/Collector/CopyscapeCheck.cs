/*
 * Asks Copyscape's csearch for copies of the page at the URL and reads the XML answer. The total
 * goes into the copies column, and the first result supplies the top copy's address and its words
 * matched.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using AltaRio.Core.ThirdPartyMetrics;

namespace AltaRio.Core.Collector
{
    /// <summary>Copyscape's search for copies of the page at the URL: how many, the closest one and its words matched.</summary>
    internal class CopyscapeCheck : ServiceCheck
    {
        public CopyscapeCheck()
            : base(false, new[] { "Copyscape Copies", "Copyscape Top Copy", "Copyscape Words Matched" })
        {
        }

        public override string Name => "Copyscape";

        public override bool Enabled(DataCollectorSettings settings) => settings.CheckCopyscape;

        protected override void Fill(DataCollectorSettings settings, string target, Dictionary<string, object> values)
        {
            var client = new CopyscapeClient(settings.CopyscapeUsername, settings.CopyscapeApiKey);
            // The URL itself, URL-encoded, is the search query.
            var response = Answer(client.Request("csearch", "q=" + WebUtility.UrlEncode(target), out string error), error);
            // The first result element is taken as the closest copy.
            var top = response.Elements("result").FirstOrDefault();
            values["Copyscape Copies"] = (int)response.Element("count");
            values["Copyscape Top Copy"] = (string)top?.Element("url") ?? string.Empty;
            // With no results, both the address and the words matched stay empty strings rather
            // than 0.
            values["Copyscape Words Matched"] = top == null ? (object)string.Empty : (int)top.Element("minwordsmatched");
        }
    }
}
