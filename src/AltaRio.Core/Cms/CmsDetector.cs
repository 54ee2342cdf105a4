/*
 * Names a page's CMS by checking three sources in a fixed order: the generator meta tag's content,
 * then the X-Generator and X-Powered-By headers, then patterns in the raw HTML. Every signature is
 * tried against one source before the next source is looked at. A generator tag wins over a
 * header, and a header wins over a source pattern. Within one source, the first matching signature
 * in array order wins, so a page whose source holds both "/wp-content/" and "cdn.shopify.com" is
 * reported as WordPress.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace AltaRio.Core.Cms
{
    /// <summary>Tells the CMS of a page from its generator meta tag, headers and tell-tale paths.</summary>
    public static class CmsDetector
    {
        /// <summary>
        /// Returned only when nothing matched and the page has no non-empty generator text.
        /// </summary>
        public const string Unknown = "Unknown";

        /// <summary>Name, the name in a generator tag or X-Generator/X-Powered-By header, and the tell-tale in the source.</summary>
        private static readonly Tuple<string, Regex, Regex>[] Signatures =
        {
            Cms("WordPress", "wordpress", @"/wp-content/|/wp-includes/"),
            Cms("Joomla", "joomla", @"/media/jui/|/components/com_|/media/system/js/"),
            Cms("Drupal", "drupal", @"/sites/default/files/|drupal-settings-json|Drupal\.settings"),
            Cms("Shopify", "shopify", @"cdn\.shopify\.com|Shopify\.theme"),
            Cms("Wix", @"wix\.com", @"static\.wixstatic\.com|static\.parastorage\.com"),
            Cms("Squarespace", "squarespace", @"static1\.squarespace\.com"),
            Cms("Magento", "magento", @"/static/frontend/|/skin/frontend/|Mage\.Cookies"),
            Cms("PrestaShop", "prestashop", @"var prestashop|/themes/[^/""']+/assets/cache/"),
            Cms("Blogger", "blogger", @"\.blogspot\.com|www\.blogger\.com/static"),
            Cms("Ghost", @"^ghost\b", @"/ghost/api/|ghost-portal"),
            Cms("TYPO3", "typo3", @"/typo3conf/|/typo3temp/"),
            Cms("Webflow", "webflow", @"assets\.website-files\.com|data-wf-site"),
            Cms("Weebly", "weebly", @"editmysite\.com"),
            Cms("HubSpot", "hubspot", @"js\.hs-scripts\.com"),
        };

        /// <summary>
        /// Matches the whole tag, so the content attribute may come before or after name=generator;
        /// only the first such tag in the page counts.
        /// </summary>
        private static readonly Regex Generator = new Regex(@"<meta\s[^>]*name\s*=\s*[""']?generator[""']?[^>]*>", RegexOptions.IgnoreCase);
        /// <summary>
        /// Needs a quoted value: an unquoted content attribute yields no match, and the generator
        /// text becomes empty.
        /// </summary>
        private static readonly Regex Content = new Regex(@"content\s*=\s*[""']([^""']*)", RegexOptions.IgnoreCase);

        /// <summary>The generator tag decides first, then the headers, then the source's paths; a generator nobody knows is named as it is.</summary>
        public static string Detect(string html, WebHeaderCollection headers)
        {
            html = html ?? string.Empty;
            var tag = Generator.Match(html);
            // A generator tag with no usable content attribute gives an empty Groups[1].Value,
            // which no signature pattern matches.
            var generator = tag.Success ? Content.Match(tag.Value).Groups[1].Value.Trim() : string.Empty;
            // A missing header reads as null and concatenates as empty, so only whatever is
            // present, trimmed, is tested; "^ghost" can then match only at the very start.
            var header = headers == null ? string.Empty : (headers["X-Generator"] + " " + headers["X-Powered-By"]).Trim();
            var found = Signatures.FirstOrDefault(cms => cms.Item2.IsMatch(generator))
                ?? Signatures.FirstOrDefault(cms => cms.Item2.IsMatch(header))
                ?? Signatures.FirstOrDefault(cms => cms.Item3.IsMatch(html));
            // An unrecognised generator such as "Hugo 0.80" is returned verbatim when neither the
            // headers nor the source matched anything.
            return found?.Item1 ?? (generator.Length > 0 ? generator : Unknown);
        }

        private static Tuple<string, Regex, Regex> Cms(string name, string generator, string source)
        {
            // Both patterns are case-insensitive, so "WordPress 6.4" in a generator tag matches
            // "wordpress".
            return Tuple.Create(name, new Regex(generator, RegexOptions.IgnoreCase), new Regex(source, RegexOptions.IgnoreCase));
        }
    }
}
