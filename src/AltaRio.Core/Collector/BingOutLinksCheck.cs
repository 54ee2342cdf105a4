using System;
using System.Linq;
using System.Net;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// The domain's outbound links as Bing knows them (linkfromdomain: search): their count and the
    /// domains linked from the first results page; proxies and pace as for the Google index check.
    /// </summary>
    internal class BingOutLinksCheck : Check
    {
        public const string SearchUrl = "https://www.bing.com/search";
        public const string Links = "Bing Outbound Links";
        public const string LinkedDomains = "Bing Linked Domains";

        public override string Name => "Bing Outbound Links";

        public override bool Enabled(DataCollectorSettings settings) => settings.BingOutLinkStats;

        public override string[] DomainColumns => new[] { Links, LinkedDomains };

        public override void CheckDomain(DomainContext context)
        {
            string url = SearchUrl + "?q=" + WebUtility.UrlEncode("linkfromdomain:" + context.Domain.Name);
            var answer = SearchRequests.Get(url, context.Settings, context.Fetcher, context.Settings.ProxiesGoogleIndexCheck, "bing", TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(3), context.Token);
            var results = SearchRequests.Bing(answer);
            context.Domain.Values[Links] = results.Count;
            context.Domain.Values[LinkedDomains] = string.Join(", ", results.Urls.Select(link => new Uri(link).Host.ToLowerInvariant()).Distinct());
        }
    }
}
