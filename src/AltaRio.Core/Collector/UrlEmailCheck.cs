/*
 * Scrapes the e-mail addresses out of a URL's page body, fetched through the proxies when
 * ProxiesUrlScraping is on, into one comma-separated cell.
 */
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace AltaRio.Core.Collector
{
    /// <summary>The e-mail addresses found in the URL's page.</summary>
    internal class UrlEmailCheck : Check
    {
        public const string Emails = "E-mail Addresses";

        private static readonly Regex Email = new Regex(@"[A-Za-z0-9._%+-]+@[A-Za-z0-9-]+(?:\.[A-Za-z0-9-]+)*\.([A-Za-z]{2,})");
        private static readonly string[] FileEndings = { "png", "jpg", "jpeg", "gif", "svg", "webp", "css", "js" };

        public override string Name => "E-mail addresses";

        public override bool Enabled(DataCollectorSettings settings) => settings.UrlCheckEmailAddresses;

        public override string[] UrlColumns => new[] { Emails };

        public override void CheckUrl(UrlContext context)
        {
            context.Row.Values[Emails] = Find(context.Page(context.Settings.ProxiesUrlScraping).Body);
        }

        /// <summary>The distinct addresses in the page's source (mailto links included), lower case, comma separated.</summary>
        internal static string Find(string body)
        {
            // Entities are decoded and the text percent-unescaped first, so &#64; and %40 forms of
            // @ in mailto links are matched too; a null body gives an empty string.
            var text = System.Uri.UnescapeDataString(HtmlEntity.DeEntitize(body ?? string.Empty));
            var found = Email.Matches(text).Cast<Match>()
                .Where(m => !FileEndings.Contains(m.Groups[1].Value.ToLowerInvariant()))
                .Select(m => m.Value.Trim('.').ToLowerInvariant())
                .Distinct();
            return string.Join(", ", found);
        }
    }
}
