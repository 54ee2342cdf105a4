/*
 * Runs DataCollector against pages from a local HttpListener with the page speed, mobile-friendly,
 * safe browsing, analytics, search console, Wayback, Bing, index, share and duplicate-content
 * checks. It then reads the URL and domain sheets back from the saved workbook. Each test turns on
 * only the checks it asserts and pins the exact values written. Wrong credentials must leave each
 * service's own error in its cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using AltaRio.Core;
using AltaRio.Core.Google;
using AltaRio.Core.Scrapers;
using Xunit;
using static AltaRio.Tests.Workbook;

namespace AltaRio.Tests
{
    public class SearchChecksTests
    {
        /// <summary>
        /// This viewport tag is what separates the mobile-friendly page from the one expected to
        /// fail with CONFIGURE_VIEWPORT.
        /// </summary>
        const string Viewport = "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">";

        [Fact]
        public void PageSpeedMobileFriendlyAndSafeBrowsingJudgeThePages()
        {
            TestEnvironment.Start();
            using (var site = new Site())
            {
                site.Pages["/fast"] = "<html><head>" + Viewport + "</head><body>Hello</body></html>";
                // 2 MiB of text makes this page far heavier than /fast, and its path is the one
                // expected to be reported as MALWARE.
                site.Pages["/malware/big"] = "<html><body>" + new string('x', 2 * 1024 * 1024) + "</body></html>";
                var settings = Settings();
                settings.CheckDesktopPageSpeed = settings.CheckMobilePageSpeed = settings.CheckMobileFriendly = settings.CheckMalware = true;
                settings.GoogleApiKey = "AIzaSyAltaRio-test-key-01";
                settings.SafeBrowsingApi = "sb-key-01";

                var rows = Run(settings, site.Url("/fast"), site.Url("/malware/big")).Urls;

                Assert.Equal(new[] { "Safe", "MALWARE" }, rows.Select(r => Cell(r, "Safe Browsing")));
                // Each pair is verdict:issues, and the friendly page has an empty issue list.
                Assert.Equal(new[] { "Yes:", "No:CONFIGURE_VIEWPORT" }, rows.Select(r => Cell(r, "Mobile Friendly") + ":" + Cell(r, "Mobile Friendly Issues")));
                // 2 * 1024 * 1024 bytes plus 26 bytes of markup is 2048.03 KB, which rounds to
                // 2048 at precision 0.
                Assert.Equal(2048.0, Number(rows[1], "PageSpeed Desktop Page Size (KB)"), 0);
                Assert.Equal(2048.0, Number(rows[1], "PageSpeed Mobile Page Size (KB)"), 0);
                // Speed results are compared rather than fixed: the small page beats the large
                // one, the large page scores lower on mobile, and its mobile load takes longer.
                Assert.True(Number(rows[0], "PageSpeed Desktop Score") > Number(rows[1], "PageSpeed Desktop Score"));
                Assert.True(Number(rows[1], "PageSpeed Desktop Score") > Number(rows[1], "PageSpeed Mobile Score"));
                Assert.True(Number(rows[1], "PageSpeed Mobile Load Time (ms)") > Number(rows[1], "PageSpeed Desktop Load Time (ms)"));
            }
        }

        [Fact]
        public void WrongCredentialsLeaveEachServicesErrorInItsCells()
        {
            TestEnvironment.Start();
            using (var site = new Site())
            {
                var settings = Settings();
                settings.CheckDesktopPageSpeed = settings.CheckMobileFriendly = settings.CheckMalware = true;
                // PageSpeed, Mobile Friendly and Safe Browsing all get the wrong key here, so each
                // of their cells carries the same key error.
                settings.GoogleApiKey = "AIzaSy-wrong";
                settings.SafeBrowsingApi = "sb-wrong";
                settings.CheckGoogleAnalytics = settings.GoogleSearchConsole = true;
                // Profile 123 and a site the account does not own give permission errors from
                // analytics and search console.
                settings.GoogleAnalyticsProfileId = 123;
                settings.GoogleSearchConsoleSiteUrl = "https://not-mine.example.com/";

                // /landing is not in Pages, so the default page is served.
                var row = Run(settings, site.Url("/landing")).Urls[0];

                const string keyError = "API key not valid. Please pass a valid API key.";
                Assert.Equal(keyError, Cell(row, "PageSpeed Desktop Score"));
                Assert.Equal(keyError, Cell(row, "Mobile Friendly Issues"));
                Assert.Equal(keyError, Cell(row, "Safe Browsing"));
                Assert.Equal("User does not have sufficient permissions for this profile.", Cell(row, "GA Sessions"));
                Assert.StartsWith("User does not have sufficient permission for site 'https://not-mine.example.com/'", Cell(row, "GSC Clicks"));
            }
        }

        [Fact]
        public void WaybackBingGoogleIndexAndSharesReadTheUrlAndItsDomain()
        {
            TestEnvironment.Start();
            using (var site = new Site())
            {
                var settings = Settings();
                settings.CheckArchive = settings.BingOutLinkStats = settings.UrlCheckGoogleIndex = settings.DomainCheckGoogleIndex = true;
                settings.UrlCheckSocialMetrics = settings.DomainCheckSocialMetrics = settings.PinterestShares = true;

                var result = Run(settings, site.Url("/about"));

                // URL results come from the URL sheet and domain totals from the domain sheet;
                // with one URL there is a single domain row.
                var row = result.Urls[0];
                Assert.Equal("Yes", Cell(row, "Google Indexed"));
                // Shares, comments, reactions and pins are joined with / so they can be compared
                // in one step.
                Assert.Equal("12/3/40/7", Cell(row, "Facebook Shares") + "/" + Cell(row, "Facebook Comments") + "/" + Cell(row, "Facebook Reactions") + "/" + Cell(row, "Pinterest Pins"));
                var domain = result.Domains.Single();
                Assert.Equal("3", Cell(domain, "Google Indexed Pages"));
                Assert.Equal("3", Cell(domain, "Wayback Snapshots"));
                Assert.Equal("2015-03-01", Cell(domain, "Wayback First Snapshot"));
                Assert.Equal("2024-01-02", Cell(domain, "Wayback Last Snapshot"));
                Assert.Equal("3", Cell(domain, "Bing Outbound Links"));
                Assert.Equal("crumbs.example.net, flour.example.com", Cell(domain, "Bing Linked Domains"));
                Assert.Equal("100/15", Cell(domain, "Facebook Shares") + "/" + Cell(domain, "Pinterest Pins"));
            }
        }

        [Fact]
        public void AnalyticsAndSearchConsoleTotalTheUrlForTheChosenFilters()
        {
            TestEnvironment.Start();
            using (var site = new Site())
            {
                var settings = Settings();
                settings.CheckGoogleAnalytics = settings.GoogleSearchConsole = true;
                settings.GoogleAnalyticsProfileId = 90011;
                // Both services get the same date range, and the segment, device and country
                // filters follow.
                settings.GoogleAnalyticsFromDate = settings.GoogleSearchFromDate = new DateTime(2026, 3, 1);
                settings.GoogleAnalyticsToDate = settings.GoogleSearchToDate = new DateTime(2026, 3, 31);
                settings.GoogleAnalyticsSegment = GaSegments.Organic;
                settings.GoogleSearchConsoleSiteUrl = "https://shop.example.com/";
                settings.GoogleSearchDevice = "Mobile";
                settings.GoogleSearchCountry = "usa";

                var row = Run(settings, site.Url("/landing")).Urls[0];

                Assert.Equal("16/14/21/43.75", string.Join("/", new[] { "GA Sessions", "GA Users", "GA Pageviews", "GA Bounce Rate" }.Select(c => Cell(row, c))));
                // A CTR of 5 agrees with 20 clicks over 400 impressions taken as a percentage.
                Assert.Equal("20/400/5/5", string.Join("/", new[] { "GSC Clicks", "GSC Impressions", "GSC CTR", "GSC Position" }.Select(c => Cell(row, c))));
            }
        }

        [Theory]
        [InlineData(0, false, "http://127.0.0.1/about http://crumbs.example.net/sourdough-tips")]
        [InlineData(1, false, "http://127.0.0.1/about")]
        [InlineData(2, true, "http://crumbs.example.net/sourdough-tips http://breadmirror.example.org/sourdough-tips")]
        public void DuplicateContentSearchesTheAreasLongestSentence(int searchType, bool filterParameter, string expected)
        {
            TestEnvironment.Start();
            // The boilerplate is saved to DuplicateContentChecker and is the longest sentence in
            // the post area, so the snippet must skip it; the footer sentence is also longer but
            // lies outside div.post.
            const string boilerplate = "Subscribe to our newsletter for weekly offers, seasonal recipes, opening hours, events and all the latest news from everyone at the bakery.";
            DuplicateContentChecker.Save(new[] { boilerplate });
            using (var site = new Site())
            {
                site.Pages["/post"] = "<html><body><div class=\"post\"><p>Fresh bread.</p><p>Our starter is fed twice a day with rye flour and spring water so the loaves rise slowly overnight.</p><p>"
                    + boilerplate + "</p></div><footer>Copyright Riverside Bakery, all rights reserved, no part of this site may be copied or reproduced in any form without the written permission of the owners.</footer></body></html>";
                var settings = Settings();
                settings.CheckDuplicateContent = true;
                settings.DuplicateContentSearchType = searchType;
                settings.DuplicateContentDomainUrl = "http://127.0.0.1/";
                settings.DuplicateContentAreaCss = "div.post";
                settings.AddDuplicateContentFilterParameter = filterParameter;

                var row = Run(settings, site.Url("/post")).Urls[0];

                // The snippet is the longest remaining sentence in the area, without its final
                // period; "Fresh bread." is shorter.
                Assert.Equal("Our starter is fed twice a day with rye flour and spring water so the loaves rise slowly overnight", Cell(row, "Duplicate Content Snippet"));
                // URLs are separated by newlines. Type 0 gives the domain's own page and another
                // site, type 1 only the DuplicateContentDomainUrl host, and type 2 with the filter
                // parameter only other sites.
                Assert.Equal(expected.Split(' '), Cell(row, "Duplicate Content URLs").Split('\n'));
                // The Results count equals the number of URLs listed.
                Assert.Equal(expected.Split(' ').Length.ToString(), Cell(row, "Duplicate Content Results"));
            }
        }

        static DataCollectorSettings Settings()
        {
            return new DataCollectorSettings
            {
                MaximumUrls = 100,
                MaximumConnections = 10,
                OverrideThreadCount = true,
                Threads = 2,
                ResponseTimeout = 30,
                UserAgent = "AltaRio tests",
            };
        }

        static (List<IDictionary<string, object>> Urls, List<IDictionary<string, object>> Domains) Run(DataCollectorSettings settings, params string[] urls)
        {
            var collector = new DataCollector(settings);
            // Unlike Run in OnPageTests there is no timeout here, so a stuck check blocks the
            // test.
            collector.Process(urls);
            // Every test writes run.xlsx in the config folder, replacing any earlier file.
            string file = Path.Combine(TestEnvironment.ConfigFolder, "run.xlsx");
            collector.BuildAndSaveFile(file, urls, null);
            return (Read(file, DataCollector.UrlSheet), Read(file, DataCollector.DomainSheet));
        }

        static double Number(IDictionary<string, object> row, string column)
        {
            // Invariant culture makes a value such as "2048" or "43.75" parse the same under any
            // system locale.
            return double.Parse(Cell(row, column), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Serves Pages by path on 127.0.0.1; any other path is a small 200 page.</summary>
        sealed class Site : IDisposable
        {
            readonly HttpListener _listener = new HttpListener();
            readonly int _port = TestEnvironment.FreePort();

            public Site()
            {
                _listener.Prefixes.Add($"http://127.0.0.1:{_port}/");
                _listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public Dictionary<string, string> Pages { get; } = new Dictionary<string, string>();

            public string Url(string path) => $"http://127.0.0.1:{_port}{path}";

            public void Dispose()
            {
                _listener.Close();
            }

            void Serve()
            {
                // The loop stops once Dispose closes the listener; a GetContext that throws on
                // close returns at once.
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // Each request is answered on the thread pool, so parallel fetches are served
                    // together and the large page does not hold up the rest.
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        Pages.TryGetValue(context.Request.Url.AbsolutePath, out var html);
                        // Any path not in Pages gets a small 200 page, so URLs such as /about and
                        // /landing need no setup.
                        var body = Encoding.UTF8.GetBytes(html ?? "<html><body>Page</body></html>");
                        try
                        {
                            context.Response.ContentType = "text/html; charset=utf-8";
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
            }
        }
    }
}
