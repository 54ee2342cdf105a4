/*
 * Runs the custom scraper's items against each page's HTML and writes one column per usable item.
 * Used numbers the configured items and drops the empty ones, and Column builds each name from
 * that number and the item. UrlColumnsFor and CheckUrl both go through these two helpers, so the
 * column names agree. CheckUrl parses the page at most once per parser, using AngleSharp for CSS,
 * HtmlAgilityPack for XPath and plain Regex otherwise, and joins each item's trimmed matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using AltaRio.Core.Scrapers;
using AngleSharp.Html.Parser;
using HtmlAgilityPack;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// The custom scraper: each used item (CSS, XPath or Regex) adds a column holding what it matched in the
    /// page (inner text, inner HTML or an attribute), matches separated by " | ".
    /// </summary>
    internal class ScrapeCheck : Check
    {
        private const string Separator = " | ";

        public override string Name => "Custom scraper";

        /// <summary>
        /// The check stays off when scraping is switched on but every item is null, has no type or
        /// has a blank lookup.
        /// </summary>
        public override bool Enabled(DataCollectorSettings settings) => settings.ScrapeData && Used(settings).Any();

        public override bool UrlLevel => true;

        public override string[] UrlColumnsFor(DataCollectorSettings settings) => Used(settings).Select(used => Column(used.Key, used.Value)).ToArray();

        public override void CheckUrl(UrlContext context)
        {
            var body = context.Page(context.Settings.ProxiesUrlScraping).Body ?? string.Empty;
            // Each document is parsed the first time an item needs it and then reused by later
            // items of the same kind.
            HtmlDocument xpathDocument = null;
            AngleSharp.Html.Dom.IHtmlDocument cssDocument = null;
            foreach (var used in Used(context.Settings))
            {
                var item = used.Value;
                string column = Column(used.Key, item);
                // Errors stay within their item: the message goes into that item's column and the
                // other items still run. Cancellation is not caught and ends the whole check.
                try
                {
                    IEnumerable<string> values;
                    switch (item.ScrapeType)
                    {
                        case CustomScrapeType.Css:
                            cssDocument = cssDocument ?? new HtmlParser().ParseDocument(body);
                            // GetAttribute gives null when an element lacks the attribute. Those
                            // nulls are dropped when the values are joined.
                            values = cssDocument.QuerySelectorAll(item.Lookup).Select(element =>
                                item.ScrapeValueType == CustomScrapeValueType.InnerHtml ? element.InnerHtml
                                : item.ScrapeValueType == CustomScrapeValueType.Attribute ? element.GetAttribute(item.Attribute)
                                : element.TextContent);
                            break;
                        case CustomScrapeType.XPath:
                            xpathDocument = xpathDocument ?? HtmlPage.Parse(body);
                            values = XPath(xpathDocument, item);
                            break;
                        default:
                            // Regex items run on the raw HTML. In Attribute mode the group named
                            // by the attribute is taken. Otherwise the first group is taken if the
                            // pattern has one, and else the whole match, so "id=(\d+)" on "id=42"
                            // gives "42".
                            values = Regex.Matches(body, item.Lookup).Cast<Match>().Select(match =>
                                item.ScrapeValueType == CustomScrapeValueType.Attribute ? match.Groups[item.Attribute].Value
                                : match.Groups.Count > 1 ? match.Groups[1].Value
                                : match.Value);
                            break;
                    }
                    // Nulls are dropped and each value is trimmed, so "a ", null and " b" become
                    // "a | b".
                    context.Row.Values[column] = string.Join(Separator, values.Where(value => value != null).Select(value => value.Trim()));
                }
                catch (Exception e) when (!(e is OperationCanceledException))
                {
                    context.Row.Values[column] = e.Message;
                }
            }
        }

        /// <summary>Nodes give their text, HTML or attribute; attribute nodes and scalar results give their value.</summary>
        private static IEnumerable<string> XPath(HtmlDocument document, CustomScrapeItem item)
        {
            // Evaluate returns either a node iterator or a scalar. For example, "count(//a)" on a
            // page with three links gives 3, written as "3".
            var result = document.DocumentNode.CreateNavigator().Evaluate(item.Lookup);
            if (!(result is XPathNodeIterator nodes))
            {
                return new[] { Convert.ToString(result, CultureInfo.InvariantCulture) };
            }
            var values = new List<string>();
            foreach (XPathNavigator navigator in nodes)
            {
                // Only HtmlAgilityPack's own navigator exposes the node behind the current
                // position.
                var node = ((HtmlNodeNavigator)navigator).CurrentNode;
                // An attribute step such as //a/@href yields the attribute's value whatever value
                // type is chosen. Text and attribute values are de-entitized, but inner HTML is
                // not.
                values.Add(navigator.NodeType == XPathNodeType.Attribute ? navigator.Value
                    : item.ScrapeValueType == CustomScrapeValueType.InnerHtml ? node.InnerHtml
                    : item.ScrapeValueType == CustomScrapeValueType.Attribute ? HtmlEntity.DeEntitize(node.GetAttributeValue(item.Attribute, null))
                    : HtmlEntity.DeEntitize(node.InnerText));
            }
            return values;
        }

        /// <summary>The items in use with their number (1 to 10), as the custom scraper window shows them.</summary>
        private static IEnumerable<KeyValuePair<int, CustomScrapeItem>> Used(DataCollectorSettings settings)
        {
            // Numbers come from each item's position before filtering. A null first item therefore
            // leaves the next one numbered 2, as in the window.
            return (settings.CustomScrapeItems ?? new List<CustomScrapeItem>())
                .Select((item, index) => new KeyValuePair<int, CustomScrapeItem>(index + 1, item))
                .Where(used => used.Value != null && used.Value.ScrapeType != CustomScrapeType.None && !string.IsNullOrWhiteSpace(used.Value.Lookup));
        }

        /// <summary>E.g. "Data 1: CSS h1 (Inner Text)", "Data 2: XPath //a (href)".</summary>
        private static string Column(int number, CustomScrapeItem item)
        {
            // Any type other than CSS or XPath is labelled Regex, matching the default branch in
            // CheckUrl.
            string type = item.ScrapeType == CustomScrapeType.Css ? "CSS" : item.ScrapeType == CustomScrapeType.XPath ? "XPath" : "Regex";
            string value = item.ScrapeValueType == CustomScrapeValueType.InnerHtml ? "Inner HTML"
                : item.ScrapeValueType == CustomScrapeValueType.Attribute ? item.Attribute
                : "Inner Text";
            return $"Data {number}: {type} {item.Lookup} ({value})";
        }
    }
}
