/*
 * Each URL's page is reduced to visible text, and its longest sentence becomes a quoted Google
 * query, optionally limited to or excluding a domain. The results, minus the page itself, are
 * written as three row columns. Text, LongestSentence and the site filter build the query, and
 * Address decides which results count as the page itself.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using AltaRio.Core.Scrapers;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// Duplicate content: the longest sentence of the page's text (the CSS area, else the body; the
    /// excluded phrases taken out) searched on Google in quotes, anywhere (search type 0), on the
    /// domain (1, internal) or off it (2, external), without Google's similar-results filter when
    /// asked. Through the proxies when ProxiesGoogleIndexCheck is on, else one search every 30 s.
    /// </summary>
    internal class DuplicateContentCheck : Check
    {
        public const string Snippet = "Duplicate Content Snippet";
        public const string Results = "Duplicate Content Results";
        public const string Urls = "Duplicate Content URLs";
        /// <summary>
        /// A longer sentence keeps only its first 32 words; a 40-word sentence loses its last 8.
        /// </summary>
        private const int MaximumWords = 32;
        private static readonly TimeSpan Pace = TimeSpan.FromSeconds(30);

        public override string Name => "Duplicate Content";

        public override bool Enabled(DataCollectorSettings settings) => settings.CheckDuplicateContent;

        public override string[] UrlColumns => new[] { Snippet, Results, Urls };

        public override void CheckUrl(UrlContext context)
        {
            var settings = context.Settings;
            string sentence = LongestSentence(Text(context.Page(settings.ProxiesUrlScraping).Body, settings.DuplicateContentAreaCss));
            if (sentence.Length == 0)
            {
                // Throwing here stops the check before any search, so the row's three columns are
                // left unfilled.
                throw new InvalidOperationException("No text to search for");
            }
            string query = "\"" + sentence + "\"";
            // The filter applies only with search type above 0 and a non-blank domain URL. Type 1
            // adds " site:host"; any other positive type adds " -site:host".
            if (settings.DuplicateContentSearchType > 0 && !string.IsNullOrWhiteSpace(settings.DuplicateContentDomainUrl))
            {
                query += (settings.DuplicateContentSearchType == 1 ? " site:" : " -site:") + Host(settings.DuplicateContentDomainUrl);
            }
            // num=100 asks for up to 100 results per query; filter=0 is added only when
            // AddDuplicateContentFilterParameter is on.
            string url = GoogleIndexCheck.SearchUrl + "?q=" + WebUtility.UrlEncode(query) + "&hl=en&num=100"
                + (settings.AddDuplicateContentFilterParameter ? "&filter=0" : string.Empty);
            var answer = SearchRequests.Get(url, settings, context.Fetcher, settings.ProxiesGoogleIndexCheck, "duplicate-content", Pace, Pace, context.Token);
            var results = SearchRequests.Google(answer);
            var self = Address(context.Row.Url);
            var others = results.Urls.Where(found => Address(found) != self).ToList();
            context.Row.Values[Snippet] = sentence;
            context.Row.Values[Results] = others.Count;
            context.Row.Values[Urls] = string.Join("\n", others);
        }

        /// <summary>The visible text of the elements the CSS selector picks (the body without one), excluded phrases removed.</summary>
        private static string Text(string html, string css)
        {
            var document = new HtmlParser().ParseDocument(html ?? string.Empty);
            foreach (var hidden in document.QuerySelectorAll("script, style, noscript, template").ToList())
            {
                // Script, style, noscript and template contents are removed first, so their code
                // never becomes searchable text.
                hidden.Remove();
            }
            // A document without a body gives no areas and so empty text. With a selector, the
            // text of every matching element is joined in document order.
            var areas = string.IsNullOrWhiteSpace(css) ? new[] { document.Body }.Where(body => body != null).Cast<IElement>() : document.QuerySelectorAll(css);
            string text = string.Join(" ", areas.SelectMany(area => area.GetDescendants().OfType<IText>()).Select(node => node.Data));
            // The excluded phrases are read on every call, one per line, with blank lines skipped.
            // Each is removed as literal text, case-insensitively, and replaced by a space so the
            // words around it stay apart.
            foreach (var phrase in DuplicateContentChecker.Fetch().Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0))
            {
                text = Regex.Replace(text, Regex.Escape(phrase), " ", RegexOptions.IgnoreCase);
            }
            // Collapses the spaces left by joins and removals, so splitting on single spaces
            // counts words correctly.
            return Regex.Replace(text, "\\s+", " ").Trim();
        }

        /// <summary>The longest sentence, cut to the words a Google search takes.</summary>
        private static string LongestSentence(string text)
        {
            // Splits after ., ! or ? followed by whitespace. Trailing punctuation and double
            // quotes are stripped, because quotes would break the quoted query. Sentences are
            // ranked by word count, and the first of equal length wins.
            var longest = Regex.Split(text, "(?<=[.!?])\\s+")
                .Select(sentence => sentence.Trim().TrimEnd('.', '!', '?').Replace("\"", string.Empty))
                .OrderByDescending(sentence => sentence.Split(' ').Length)
                .FirstOrDefault() ?? string.Empty;
            return string.Join(" ", longest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Take(MaximumWords));
        }

        private static string Host(string domainUrl)
        {
            string text = domainUrl.Trim();
            return Uri.TryCreate(text.Contains("://") ? text : "http://" + text, UriKind.Absolute, out var uri) ? uri.Host : text;
        }

        private static string Address(string url)
        {
            // A string that is not an absolute URL is compared exactly as given.
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Host.ToLowerInvariant() + uri.AbsolutePath.TrimEnd('/') : url;
        }
    }
}
