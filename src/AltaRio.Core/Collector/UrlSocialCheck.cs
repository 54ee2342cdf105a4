/*
 * Finds links to social network profiles in a URL's page and writes, for each network chosen in
 * the settings, the distinct matching links into that network's column. Networks pairs each column
 * with its setting and a case-insensitive pattern, which is matched against the link with its http
 * or https scheme removed. The same filter drives Columns, Enabled and Find, so the sheet's
 * columns and the filled cells stay in step.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace AltaRio.Core.Collector
{
    /// <summary>Links to profile pages of the social networks chosen in the settings, found in the URL's page.</summary>
    internal class UrlSocialCheck : Check
    {
        /// <summary>Column, setting, and the pattern of a profile link (host and path) of each network.</summary>
        private static readonly Tuple<string, Func<DataCollectorSettings, bool>, Regex>[] Networks =
        {
            Network("Google Accounts", s => s.GoogleAccounts, @"^(plus\.google\.com/(?!share)|(www\.)?google\.com/\+)[^/?#]+"),
            Network("Facebook Accounts", s => s.FacebookAccounts, @"^((www|m)\.)?(facebook|fb)\.com/(?!(sharer|share|dialog|plugins|tr|login|home)(\.php)?([/?#]|$))[^/?#]+"),
            Network("LinkedIn Accounts", s => s.LinkedInAccounts, @"^([a-z]{2,3}\.)?linkedin\.com/(in|company|school)/[^/?#]+"),
            Network("Twitter Accounts", s => s.TwitterAccounts, @"^(www\.)?(twitter|x)\.com/(?!(share|intent|home|hashtag|search|i)([/?#]|$))[^/?#]+"),
            Network("YouTube Accounts", s => s.YouTubeAccounts, @"^(www\.)?youtube\.com/((user|channel|c)/[^/?#]+|@[^/?#]+)"),
            Network("Instagram Accounts", s => s.InstagramAccounts, @"^(www\.)?instagram\.com/(?!(p|explore|accounts|reel)([/?#]|$))[^/?#]+"),
            Network("Pinterest Accounts", s => s.PinterestAccounts, @"^([a-z]{2}\.|www\.)?pinterest\.[a-z.]+/(?!(pin|search)([/?#]|$))[^/?#]+"),
        };

        public override string Name => "Social accounts";

        /// <summary>
        /// With the master switch on but no network chosen, the check is left out of the run.
        /// </summary>
        public override bool Enabled(DataCollectorSettings settings) => settings.UrlCheckSocialNetworks && Columns(settings).Length > 0;

        public override bool UrlLevel => true;

        public override string[] UrlColumnsFor(DataCollectorSettings settings) => Columns(settings);

        public override void CheckUrl(UrlContext context)
        {
            Find(context.Page(context.Settings.ProxiesUrlScraping), context.Settings, context.Row.Values);
        }

        internal static string[] Columns(DataCollectorSettings settings)
        {
            return Networks.Where(n => n.Item2(settings)).Select(n => n.Item1).ToArray();
        }

        /// <summary>Fills each chosen network's column with the distinct profile links of the page, comma separated.</summary>
        internal static void Find(FetchedPage page, DataCollectorSettings settings, System.Collections.Generic.IDictionary<string, object> values)
        {
            // Links are resolved against page.FinalUrl, so relative hrefs are matched in absolute
            // form.
            var links = HtmlPage.Links(HtmlPage.Parse(page.Body), page.FinalUrl)
                .Select(link => link.Value.AbsoluteUri)
                .ToList();
            foreach (var network in Networks.Where(n => n.Item2(settings)))
            {
                var profiles = links.Where(link => network.Item3.IsMatch(Regex.Replace(link, "^https?://", string.Empty))).Distinct();
                // A chosen network with no profile link gets an empty string rather than no cell.
                values[network.Item1] = string.Join(", ", profiles);
            }
        }

        private static Tuple<string, Func<DataCollectorSettings, bool>, Regex> Network(string column, Func<DataCollectorSettings, bool> chosen, string profile)
        {
            // IgnoreCase lets the host and path match in any case, so Twitter.com/Acme matches
            // too.
            return Tuple.Create(column, chosen, new Regex(profile, RegexOptions.IgnoreCase));
        }
    }
}
