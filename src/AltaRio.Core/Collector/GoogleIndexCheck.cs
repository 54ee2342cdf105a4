using System;
using System.Net;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// Google indexation by a site: search, for the URL (indexed or not) or the domain (pages indexed);
    /// through the proxies when ProxiesGoogleIndexCheck is on, else a random 1-3 s apart.
    /// </summary>
    internal class GoogleIndexCheck : Check
    {
        public const string SearchUrl = "https://www.google.com/search";
        public const string UrlColumn = "Google Indexed";
        public const string DomainColumn = "Google Indexed Pages";
        private readonly bool _domain;

        public GoogleIndexCheck(bool domain)
        {
            _domain = domain;
        }

        public override string Name => "Google Index";

        public override bool Enabled(DataCollectorSettings settings) => _domain ? settings.DomainCheckGoogleIndex : settings.UrlCheckGoogleIndex;

        public override string[] UrlColumns => _domain ? new string[0] : new[] { UrlColumn };

        public override string[] DomainColumns => _domain ? new[] { DomainColumn } : new string[0];

        public override void CheckUrl(UrlContext context)
        {
            var uri = new Uri(context.Row.Url);
            var results = Search(uri.Authority + uri.PathAndQuery, context.Settings, context.Fetcher, context.Token);
            context.Row.Values[UrlColumn] = results.Count > 0 ? "Yes" : "No";
        }

        public override void CheckDomain(DomainContext context)
        {
            context.Domain.Values[DomainColumn] = Search(context.Domain.Name, context.Settings, context.Fetcher, context.Token).Count;
        }

        private static SearchResults Search(string site, DataCollectorSettings settings, PageFetcher fetcher, System.Threading.CancellationToken token)
        {
            string url = SearchUrl + "?q=" + WebUtility.UrlEncode("site:" + site) + "&hl=en&num=10";
            var answer = SearchRequests.Get(url, settings, fetcher, settings.ProxiesGoogleIndexCheck, "google-index", TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(3), token);
            return SearchRequests.Google(answer);
        }
    }
}
