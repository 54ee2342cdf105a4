using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AltaRio.Core.LinkAnaylzer;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// Link analysis of BacklinkCheckerDomain: the page's links to it with their anchor texts, nofollow and
    /// anchor classes (one entry a link, separated by " | "), and whether the URL is disavowed, whitelisted or blacklisted.
    /// </summary>
    internal class LinkAnalysisCheck : Check
    {
        public const string Links = "Links To Target";
        public const string Anchors = "Anchor Texts";
        public const string Nofollow = "Nofollow";
        public const string Classes = "Anchor Classes";
        public const string Disavowed = "Disavowed";
        public const string Whitelisted = "Whitelisted";
        public const string Blacklisted = "Blacklisted";
        private const string Separator = " | ";

        private static readonly Regex NakedUrl = new Regex(@"^(https?://)?(www\.)?[\w-]+(\.[\w-]+)+(:\d+)?(/\S*)?$", RegexOptions.IgnoreCase);

        public override string Name => "Link analysis";

        public override bool Enabled(DataCollectorSettings settings) => !string.IsNullOrWhiteSpace(settings.BacklinkCheckerDomain);

        public override string[] UrlColumns => new[] { Links, Anchors, Nofollow, Classes, Disavowed, Whitelisted, Blacklisted };

        public override void CheckUrl(UrlContext context)
        {
            var settings = context.Settings;
            var url = new Uri(context.Row.Url);
            context.Row.Values[Disavowed] = YesNo(DisavowClient.Fetch().Any(line => IsDisavowed(line, url)));
            context.Row.Values[Whitelisted] = YesNo(UrlWhitelistClient.Fetch().Any(line => IsListed(line, url)));
            context.Row.Values[Blacklisted] = YesNo(UrlBlacklistClient.Fetch().Any(line => IsListed(line, url)));

            var page = context.Page(settings.ProxiesUrlScraping);
            var target = HtmlPage.BareHost(settings.BacklinkCheckerDomain.Trim());
            var links = HtmlPage.Links(HtmlPage.Parse(page.Body), page.FinalUrl)
                .Where(link => OnDomain(link.Value.Host, target))
                .Select(link => link.Key)
                .ToList();
            var texts = links.Select(HtmlPage.Text).ToList();
            context.Row.Values[Links] = links.Count;
            context.Row.Values[Anchors] = string.Join(Separator, texts);
            context.Row.Values[Nofollow] = string.Join(Separator, links.Select(link =>
                YesNo(link.GetAttributeValue("rel", string.Empty).Split(' ').Contains("nofollow", StringComparer.OrdinalIgnoreCase))));
            context.Row.Values[Classes] = string.Join(Separator, links.Select((link, i) => Classify(texts[i], link.Descendants("img").Any(), settings)));
        }

        /// <summary>Naked URL, Branded, Money, Generic (the first whose terms the anchor holds as whole words), Image or Other.</summary>
        internal static string Classify(string anchor, bool hasImage, DataCollectorSettings settings)
        {
            if (anchor.Length == 0)
            {
                return hasImage ? "Image" : "Other";
            }
            if (NakedUrl.IsMatch(anchor))
            {
                return "Naked URL";
            }
            if (Holds(anchor, settings.BrandedAnchors))
            {
                return "Branded";
            }
            if (Holds(anchor, settings.UnnaturalAnchors))
            {
                return "Money";
            }
            return Holds(anchor, settings.GenericAnchors) ? "Generic" : "Other";
        }

        private static bool Holds(string anchor, IEnumerable<string> terms)
        {
            return (terms ?? Enumerable.Empty<string>())
                .Where(term => !string.IsNullOrWhiteSpace(term))
                .Any(term => Regex.IsMatch(anchor, @"(?<!\w)" + Regex.Escape(term.Trim()) + @"(?!\w)", RegexOptions.IgnoreCase));
        }

        private static bool OnDomain(string host, string domain)
        {
            host = HtmlPage.BareHost(host);
            return host == domain || host.EndsWith("." + domain);
        }

        /// <summary>A disavow file line: "domain:example.com", a URL, or a "#" comment.</summary>
        private static bool IsDisavowed(string line, Uri url)
        {
            if (line.StartsWith("#"))
            {
                return false;
            }
            return line.StartsWith("domain:", StringComparison.OrdinalIgnoreCase)
                ? OnDomain(url.Host, HtmlPage.BareHost(line.Substring(7).Trim()))
                : SameUrl(line, url);
        }

        /// <summary>A whitelist or blacklist line: a URL, or a domain (with or without a scheme).</summary>
        private static bool IsListed(string line, Uri url)
        {
            if (SameUrl(line, url))
            {
                return true;
            }
            var domain = Regex.Replace(line, "^https?://", string.Empty, RegexOptions.IgnoreCase).TrimEnd('/');
            return !domain.Contains("/") && OnDomain(url.Host, HtmlPage.BareHost(domain.Split(':')[0]));
        }

        private static bool SameUrl(string line, Uri url)
        {
            return Uri.TryCreate(line, UriKind.Absolute, out var listed)
                && string.Equals(listed.AbsoluteUri.TrimEnd('/'), url.AbsoluteUri.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }

        private static string YesNo(bool value) => value ? "Yes" : "No";
    }
}
