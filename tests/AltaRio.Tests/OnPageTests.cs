/*
 * Runs DataCollector over pages served by a local HttpListener, then reads the saved workbook back
 * to check the on-page columns. These cover robots.txt, readability, e-mail and social profile
 * extraction, custom scrape items, backlink anchors to a target domain, the disavow, whitelist and
 * blacklist lists, and per-domain IP, site type and contacts. Term and list files are saved
 * through their clients before the run, and the settings decide which columns appear. The second
 * test checks that checks with nothing chosen add no columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AltaRio.Core;
using AltaRio.Core.LinkAnaylzer;
using AltaRio.Core.Scrapers;
using Xunit;
using static AltaRio.Tests.Workbook;

namespace AltaRio.Tests
{
    public class OnPageTests
    {
        /// <summary>
        /// Article holds one of each case: a content div that drives readability, a mailto link and
        /// an entity-encoded address beside an image name containing @, profile links beside share
        /// and intent links, and links to the target domain in every anchor class, plus a
        /// look-alike domain and a relative link.
        /// </summary>
        private const string Article = "<html><head><meta name=\"description\" content=\"Shop page\"></head><body>"
            + "<h1 class=\"title\">Blue &amp; Red</h1><div id=\"content\"><p>The cat sat on the mat. The dog ran.</p></div>"
            + "<p>SKU-123 and SKU-456</p><a class=\"buy\" href=\"/cart\"><b>Buy</b> now</a>"
            + "<a href=\"mailto:sales@shop.example\">Mail</a> contact&#64;acme.example <img src=\"logo@2x.png\">"
            + "<a href=\"https://www.facebook.com/acme\">f</a><a href=\"https://www.facebook.com/sharer.php?u=x\">share</a>"
            + "<a href=\"https://twitter.com/acme\">t</a><a href=\"https://twitter.com/intent/tweet?text=x\">tweet</a>"
            + "<a href=\"https://www.linkedin.com/company/acme\">in</a><a href=\"https://www.youtube.com/channel/UC1\">yt</a>"
            + "<a href=\"https://www.instagram.com/acme\">ig</a>"
            + "<a href=\"http://www.target.example/\">Acme</a><a href=\"https://target.example/shoes\" rel=\"nofollow sponsored\">Cheap Shoes online</a>"
            + "<a href=\"http://blog.target.example/x\">click here</a><a href=\"http://target.example\">www.target.example</a>"
            + "<a href=\"http://target.example/y\"><img src=\"b.png\"></a><a href=\"http://nottarget.example/\">Acme</a><a href=\"/local\">Acme shoes</a>"
            + "</body></html>";

        [Fact]
        public void AllOnPageChecksFillTheirColumnsAndAFailingCheckLeavesItsError()
        {
            TestEnvironment.Start();
            var pages = new Dictionary<string, string>
            {
                ["127.0.0.1/robots.txt"] = "User-agent: *\nDisallow: /\n\nUser-agent: AltaRio\nDisallow: /blocked # not here\nAllow: /blocked/open\n",
                ["127.0.0.1/article"] = Article,
                ["127.0.0.1/blocked/page"] = "<html><body>Nothing here.</body></html>",
                ["127.0.0.1/"] = "<html><head><meta name=\"generator\" content=\"WordPress 6.4\"></head><body>info@example.com <a href=\"https://facebook.com/home-page\">f</a></body></html>",
                ["localhost/article"] = Article,
                ["localhost/"] = "<html><body><img src=\"/sites/default/files/logo.png\"></body></html>",
            };
            using (var site = new Site(pages))
            {
                BrandedTermClient.Save("Acme");
                MoneyTermsClient.Save("cheap shoes\n");
                GenericTermClient.Save("click here");
                // The disavowed URL ends in a slash but still matches /article, domain:localhost
                // covers every localhost URL, and the # line is skipped.
                DisavowClient.Save("# old links\n" + site.Url("127.0.0.1", "/article/") + "\ndomain:localhost");
                UrlWhitelistClient.Save("localhost");
                UrlBlacklistClient.Save(site.Url("127.0.0.1", "/blocked/page"));
                var settings = Settings();
                settings.CheckRobotsFile = settings.UrlTextAnalysis = settings.UrlCheckEmailAddresses = settings.DomainCheckEmailAddresses = true;
                settings.UrlCheckSocialNetworks = settings.DomainCheckSocialNetworks = true;
                settings.FacebookAccounts = settings.TwitterAccounts = settings.LinkedInAccounts = settings.YouTubeAccounts = true;
                settings.ScrapeData = settings.IpAddress = settings.SiteType = true;
                settings.ContentXPath = "//div[@id='content']";
                settings.BacklinkCheckerDomain = "target.example";
                settings.BrandedAnchors = BrandedTermClient.Load().ToList();
                settings.UnnaturalAnchors = MoneyTermsClient.Load().ToList();
                settings.GenericAnchors = GenericTermClient.Load().ToList();
                settings.CustomScrapeItems = new List<CustomScrapeItem>
                {
                    Item(CustomScrapeType.Css, "h1.title"),
                    Item(CustomScrapeType.XPath, "//meta[@name='description']", CustomScrapeValueType.Attribute, "content"),
                    Item(CustomScrapeType.Regex, @"SKU-(\d+)"),
                    Item(CustomScrapeType.Css, "a.buy", CustomScrapeValueType.InnerHtml),
                    Item(CustomScrapeType.None, ""),
                    Item(CustomScrapeType.XPath, "//*["),
                    Item(CustomScrapeType.XPath, "count(//p)"),
                };
                var urls = new List<string> { site.Url("127.0.0.1", "/article"), site.Url("127.0.0.1", "/blocked/page"), site.Url("localhost", "/article") };

                var file = Run(settings, urls, "onpage.xlsx");

                var rows = Read(file, DataCollector.UrlSheet);
                Assert.Equal(new[] { "Yes", "Yes", "No" }, Column(rows, "Robots.txt"));
                Assert.Equal(new[] { "Yes", "No", "Yes" }, Column(rows, "Robots.txt Allows URL"));
                // The content div holds 9 words in 2 sentences, and these values fit 9 syllables
                // in the Flesch formulas: 206.835 - 1.015*4.5 - 84.6*1 = 117.7, and 0.39*4.5 +
                // 11.8*1 - 15.59 = -2.0.
                Assert.Equal(new[] { "9", "2", "117.7", "-2" }, new[] { "Word Count", "Sentence Count", "Flesch Reading Ease", "Flesch-Kincaid Grade Level" }.Select(c => Cell(rows[0], c)));
                // The blocked page has no div#content, so the cell holds this error instead of a
                // count.
                Assert.Equal("Nothing found at the content XPath //div[@id='content']", Cell(rows[1], "Word Count"));
                Assert.Equal("sales@shop.example, contact@acme.example", Cell(rows[0], "E-mail Addresses"));
                // Only profile links are kept; the sharer and intent links are dropped.
                Assert.Equal(new[] { "https://www.facebook.com/acme", "https://twitter.com/acme", "https://www.linkedin.com/company/acme", "https://www.youtube.com/channel/UC1" },
                    new[] { "Facebook", "Twitter", "LinkedIn", "YouTube" }.Select(n => Cell(rows[0], n + " Accounts")));
                // No Instagram option is set, so that column is absent and Cell gives "(no
                // column)".
                Assert.Equal("(no column)", Cell(rows[0], "Instagram Accounts"));
                // Headers read "Data n: type lookup (value)", where n is the item's 1-based place
                // in the list. The h1 entity is decoded, the regex gives its captures joined by "
                // | ", Inner HTML keeps tags, and count(//p) counts the 2 paragraphs.
                Assert.Equal(new[] { "Blue & Red", "Shop page", "123 | 456", "<b>Buy</b> now", "2" },
                    new[] { "Data 1: CSS h1.title (Inner Text)", "Data 2: XPath //meta[@name='description'] (content)", @"Data 3: Regex SKU-(\d+) (Inner Text)", "Data 4: CSS a.buy (Inner HTML)", "Data 7: XPath count(//p) (Inner Text)" }
                    .Select(c => Cell(rows[0], c)));
                // On the blocked page the h1 matches nothing and count(//p) is 0.
                Assert.Equal(new[] { "", "0" }, new[] { "Data 1: CSS h1.title (Inner Text)", "Data 7: XPath count(//p) (Inner Text)" }.Select(c => Cell(rows[1], c)));
                // The malformed XPath leaves its error text in the cell instead of failing the
                // run.
                Assert.NotEqual("", Cell(rows[0], "Data 6: XPath //*[ (Inner Text)"));
                // An item of type None adds no column.
                Assert.DoesNotContain(rows[0].Keys, k => k.StartsWith("Data 5"));
                // target.example and its www and blog subdomains count, which gives 5 links on
                // each article page; nottarget.example and /local do not count.
                Assert.Equal(new[] { "5", "0", "5" }, Column(rows, "Links To Target"));
                // Anchors are joined in page order, and the image link has empty text, which
                // explains the trailing separator.
                Assert.Equal("Acme | Cheap Shoes online | click here | www.target.example | ", Cell(rows[0], "Anchor Texts"));
                // rel="nofollow sponsored" still counts as nofollow.
                Assert.Equal("No | Yes | No | No | No", Cell(rows[0], "Nofollow"));
                // "Cheap Shoes online" is classed as Money although the saved term is "cheap
                // shoes", so matching ignores case and accepts the term inside longer text.
                Assert.Equal("Branded | Money | Generic | Naked URL | Image", Cell(rows[0], "Anchor Classes"));
                Assert.Equal("", Cell(rows[1], "Anchor Texts"));
                Assert.Equal(new[] { "Yes", "No", "Yes" }, Column(rows, "Disavowed"));
                Assert.Equal(new[] { "No", "No", "Yes" }, Column(rows, "Whitelisted"));
                Assert.Equal(new[] { "No", "Yes", "No" }, Column(rows, "Blacklisted"));

                // Domain rows are sorted here so the assertions do not depend on the sheet order.
                var domains = Read(file, DataCollector.DomainSheet).OrderBy(r => Cell(r, "Domain")).ToList();
                Assert.Equal(new[] { "127.0.0.1", "localhost" }, Column(domains, "Domain"));
                Assert.Equal(new[] { "127.0.0.1", "127.0.0.1" }, Column(domains, "IP Address"));
                Assert.Equal(new[] { "WordPress", "Drupal" }, Column(domains, "Site Type"));
                // Domain contacts come from each home page; localhost/ has none, which gives empty
                // cells rather than a missing column.
                Assert.Equal(new[] { "info@example.com", "" }, Column(domains, "E-mail Addresses"));
                Assert.Equal(new[] { "https://facebook.com/home-page", "" }, Column(domains, "Facebook Accounts"));
            }
        }

        [Fact]
        public void ChecksThatAreOffOrHaveNothingChosenAddNoColumnsAndReadabilityFallsBackToTheBody()
        {
            TestEnvironment.Start();
            var pages = new Dictionary<string, string>
            {
                ["127.0.0.1/plain"] = "<html><body><h1>Hello</h1><p>Reading is a beautiful habit. Dogs bark loudly!</p><script>var x = 'not counted. really.';</script></body></html>",
            };
            using (var site = new Site(pages))
            {
                var settings = Settings();
                settings.UrlTextAnalysis = true;
                // Social checks are on but no account kind is chosen, and the only scrape item has
                // type None.
                settings.ScrapeData = settings.UrlCheckSocialNetworks = settings.DomainCheckSocialNetworks = true;
                settings.CustomScrapeItems = new List<CustomScrapeItem> { Item(CustomScrapeType.None, "") };

                var file = Run(settings, new List<string> { site.Url("127.0.0.1", "/plain") }, "off.xlsx");

                var row = Read(file, DataCollector.UrlSheet).Single();
                // Only the base columns and the four readability columns appear, and Keys keeps
                // the column order.
                Assert.Equal(new[] { "URL", "Domain", "Profiled", "Word Count", "Sentence Count", "Flesch Reading Ease", "Flesch-Kincaid Grade Level" }, row.Keys);
                // Without a content XPath the body is read: Hello plus the paragraph give 9 words
                // and 2 sentences, and the script text is left out. With 15 syllables the formulas
                // give 206.835 - 4.5675 - 141 = 61.3, and 1.755 + 19.67 - 15.59 = 5.8.
                Assert.Equal(new[] { "9", "2", "61.3", "5.8" }, row.Values.Skip(3).Select(v => Convert.ToString(v)));
                Assert.Equal(new[] { "Domain", "URLs", "Profiled" }, Read(file, DataCollector.DomainSheet).Single().Keys);
            }
        }

        private static CustomScrapeItem Item(CustomScrapeType type, string lookup, CustomScrapeValueType value = CustomScrapeValueType.InnerText, string attribute = "")
        {
            return new CustomScrapeItem { ScrapeType = type, Lookup = lookup, ScrapeValueType = value, Attribute = attribute };
        }

        private static DataCollectorSettings Settings()
        {
            return new DataCollectorSettings { MaximumUrls = 100, MaximumConnections = 10, ResponseTimeout = 10, UserAgent = "AltaRio tests" };
        }

        private static string Run(DataCollectorSettings settings, List<string> urls, string name)
        {
            var collector = new DataCollector(settings);
            // Process runs on a task, so the test fails after 30 seconds instead of hanging.
            Assert.True(Task.Run(() => collector.Process(urls)).Wait(30000));
            string file = Path.Combine(TestEnvironment.ConfigFolder, name);
            collector.BuildAndSaveFile(file, urls, null);
            return file;
        }

        private static string[] Column(IEnumerable<IDictionary<string, object>> rows, string column)
        {
            return rows.Select(r => Cell(r, column)).ToArray();
        }

        /// <summary>Serves "host/path" pages on 127.0.0.1 and localhost; anything else is a 404.</summary>
        private sealed class Site : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly Dictionary<string, string> _pages;
            /// <summary>
            /// One port is shared by both host prefixes.
            /// </summary>
            private readonly int _port = TestEnvironment.FreePort();

            public Site(Dictionary<string, string> pages)
            {
                _pages = pages;
                // Both loopback names are registered on the same port, so one listener serves both
                // hosts.
                _listener.Prefixes.Add($"http://127.0.0.1:{_port}/");
                _listener.Prefixes.Add($"http://localhost:{_port}/");
                _listener.Start();
                // The thread runs in the background, so it does not keep the test process alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public string Url(string host, string path) => $"http://{host}:{_port}{path}";

            public void Dispose()
            {
                // Closing the listener makes the waiting GetContext throw, which ends Serve
                // through its catch.
                _listener.Close();
            }

            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        // Requests are answered one at a time on this single thread.
                        var context = _listener.GetContext();
                        // The key is host plus path without the query, for example
                        // "localhost/article".
                        var found = _pages.TryGetValue(context.Request.Url.Host + context.Request.Url.AbsolutePath, out var page);
                        // Unknown keys get a 404 with a "Not found" body.
                        context.Response.StatusCode = found ? 200 : 404;
                        context.Response.ContentType = "text/html; charset=utf-8";
                        var body = Encoding.UTF8.GetBytes(page ?? "Not found");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
