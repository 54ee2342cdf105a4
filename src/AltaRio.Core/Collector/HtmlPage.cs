using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace AltaRio.Core.Collector
{
    /// <summary>Parsing shared by the on-page checks.</summary>
    internal static class HtmlPage
    {
        public static HtmlDocument Parse(string body)
        {
            var document = new HtmlDocument();
            document.LoadHtml(body ?? string.Empty);
            return document;
        }

        /// <summary>The page's a elements with their absolute http(s) targets.</summary>
        public static IEnumerable<KeyValuePair<HtmlNode, Uri>> Links(HtmlDocument document, string pageUrl)
        {
            var baseUri = new Uri(pageUrl);
            foreach (var link in document.DocumentNode.Descendants("a"))
            {
                var href = HtmlEntity.DeEntitize(link.GetAttributeValue("href", string.Empty)).Trim();
                if (href.Length > 0 && Uri.TryCreate(baseUri, href, out var target) && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                {
                    yield return new KeyValuePair<HtmlNode, Uri>(link, target);
                }
            }
        }

        /// <summary>The visible text of a node: no scripts or styles, entities decoded, white space collapsed.</summary>
        public static string Text(HtmlNode node)
        {
            var parts = node.DescendantsAndSelf()
                .Where(n => n.NodeType == HtmlNodeType.Text && !n.Ancestors().Any(a => a.Name == "script" || a.Name == "style" || a.Name == "noscript"))
                .Select(n => HtmlEntity.DeEntitize(n.InnerText));
            return string.Join(" ", string.Join(" ", parts).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>A host without a leading "www.", lower case.</summary>
        public static string BareHost(string host)
        {
            host = host.ToLowerInvariant();
            return host.StartsWith("www.") ? host.Substring(4) : host;
        }
    }
}
