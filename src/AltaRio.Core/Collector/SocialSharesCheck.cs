/*
 * Reads share counts for a page from the Facebook Graph API and, when PinterestShares is on, from
 * the Pinterest count endpoint, then writes them into the URL row or the domain row. There is one
 * instance per level: the constructor flag decides which sheet it serves, which setting enables it
 * and which sheet gets its column list. Both levels go through Count, which sends the requests
 * through SearchRequests with the context's fetcher and cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// Share counts of the URL, or of the domain's home page: Facebook engagement and, with
    /// PinterestShares, Pinterest pins; through the proxies when ProxiesSocialShares is on.
    /// </summary>
    internal class SocialSharesCheck : Check
    {
        public const string FacebookUrl = "https://graph.facebook.com/";
        public const string PinterestUrl = "https://api.pinterest.com/v1/urls/count.json";
        public const string Shares = "Facebook Shares";
        public const string Comments = "Facebook Comments";
        public const string Reactions = "Facebook Reactions";
        public const string Pins = "Pinterest Pins";
        private readonly bool _domain;

        public SocialSharesCheck(bool domain)
        {
            _domain = domain;
        }

        public override string Name => "Social Shares";

        public override bool Enabled(DataCollectorSettings settings) => _domain ? settings.DomainCheckSocialMetrics : settings.UrlCheckSocialMetrics;

        public override bool UrlLevel => !_domain;

        public override bool DomainLevel => _domain;

        /// <summary>
        /// The column list depends on the settings, so the Pinterest column appears only when
        /// PinterestShares is on; Count checks the same flag before writing it.
        /// </summary>
        public override string[] UrlColumnsFor(DataCollectorSettings settings) => _domain ? new string[0] : Columns(settings);

        public override string[] DomainColumnsFor(DataCollectorSettings settings) => _domain ? Columns(settings) : new string[0];

        private static string[] Columns(DataCollectorSettings settings) =>
            settings.PinterestShares ? new[] { Shares, Comments, Reactions, Pins } : new[] { Shares, Comments, Reactions };

        public override void CheckUrl(UrlContext context)
        {
            Count(context.Row.Url, context.Row.Values, context.Settings, context.Fetcher, context.Token);
        }

        public override void CheckDomain(DomainContext context)
        {
            var home = new Uri(context.Domain.Urls[0].Url).GetLeftPart(UriPartial.Authority) + "/";
            Count(home, context.Domain.Values, context.Settings, context.Fetcher, context.Token);
        }

        private static void Count(string page, Dictionary<string, object> values, DataCollectorSettings settings, PageFetcher fetcher, CancellationToken token)
        {
            var facebook = Read(FacebookUrl + "?id=" + WebUtility.UrlEncode(page) + "&fields=engagement", settings, fetcher, token, "Facebook");
            var engagement = facebook["engagement"];
            // A missing engagement object or a missing count becomes 0, so these cells always hold
            // numbers even when Facebook returns no figures.
            values[Shares] = (int?)engagement?["share_count"] ?? 0;
            values[Comments] = (int?)engagement?["comment_count"] ?? 0;
            values[Reactions] = (int?)engagement?["reaction_count"] ?? 0;
            if (settings.PinterestShares)
            {
                // A missing count in the parsed Pinterest answer becomes 0, the same as for the
                // Facebook counts.
                values[Pins] = (int?)Read(PinterestUrl + "?callback=receiveCount&url=" + WebUtility.UrlEncode(page), settings, fetcher, token, "Pinterest")["count"] ?? 0;
            }
        }

        private static JObject Read(string url, DataCollectorSettings settings, PageFetcher fetcher, CancellationToken token, string service)
        {
            // Requests go through the proxies only when ProxiesSocialShares is on.
            return SearchRequests.Json(SearchRequests.Get(url, settings, fetcher, settings.ProxiesSocialShares, "shares", TimeSpan.Zero, TimeSpan.Zero, token), service);
        }
    }
}
