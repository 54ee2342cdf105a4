/*
 * Runs the data collector over a few fixed URLs with third-party SEO service checks switched on,
 * then reads the saved workbook back and checks its URL and domain sheets. Each test first calls
 * TestEnvironment.Start, which makes sure the services program is running and gives the test a new
 * config folder. It then takes the baseline from Settings, turns on the services under test and
 * passes the result to Run. Run processes the URLs, saves the workbook into that folder and
 * returns both sheets as rows keyed by header, which the assertions read through Cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AltaRio.Core;
using Xunit;
using static AltaRio.Tests.Workbook;

namespace AltaRio.Tests
{
    public class ServiceChecksTests
    {
        private const string Home = "http://www.example.com/";
        private const string Soap = "http://www.example.com/shop/soap";
        /// <summary>
        /// Unknown is the URL the assertions expect no data for, such as a Majestic Trust Flow of
        /// "0" and "No Alexa data" messages.
        /// </summary>
        private const string Unknown = "http://unknown.example.org/page";

        /// <summary>
        /// The cases are a Majestic token in basic mode, the same token in full mode, and no token
        /// in full mode. The Moz and Ahrefs basic flags follow the same full switch.
        /// </summary>
        [Theory]
        [InlineData("majestic-token-02", false)]
        [InlineData("majestic-token-02", true)]
        [InlineData(null, true)]
        public void MajesticMozAndAhrefsFillDomainAndUrlColumnsBasicOrFull(string majesticToken, bool full)
        {
            TestEnvironment.Start();
            var settings = Settings();
            settings.DomainCheckMajesticSeo = settings.UrlCheckMajesticSeo = true;
            settings.MajesticSEOAccessToken = majesticToken;
            settings.MajesticSeoBasic = !full;
            settings.MajesticSeoTopicalTrustFlow = true;
            settings.DomainCheckMozscape = settings.UrlCheckMozscape = true;
            settings.MozscapeAccessId = "mozscape-paid01";
            settings.MozscapeSecretKey = "moz-paid-secret";
            settings.MozscapeBasic = !full;
            settings.MozRate = 3;
            settings.CheckDomainAhrefs = settings.CheckUrlAhrefs = true;
            settings.AhrefsToken = "ahrefs-token-01";
            settings.AhrefsBasic = !full;
            settings.AhrefsMode = full ? "domain" : "subdomains";
            settings.AhrefsScheme = full ? "https" : "http+https";

            var (rows, domains) = Run(settings, Home, Soap, Unknown);

            var soap = rows[1];
            var example = domains.Single(d => Cell(d, "Domain") == "www.example.com");
            Assert.Equal(new[] { "37", "19", "0" }, rows.Select(r => Cell(r, "Majestic Trust Flow")));
            Assert.Equal("41", Cell(example, "Majestic Citation Flow"));
            Assert.Equal("1130", Cell(example, "Majestic Referring Domains"));
            // Both example.com URLs share Domain Authority 52 while Page Authority differs per URL
            // (48 and 31). The unknown host reads 0 in both.
            Assert.Equal(new[] { "52", "52", "0" }, rows.Select(r => Cell(r, "Moz Domain Authority")));
            Assert.Equal(new[] { "48", "31", "0" }, rows.Select(r => Cell(r, "Moz Page Authority")));
            Assert.Equal("58", Cell(example, "Ahrefs Domain Rating"));
            // Full settings use mode "domain" and scheme "https" and expect 26000 backlinks. Basic
            // settings use "subdomains" and "http+https" and expect 33100.
            Assert.Equal(full ? "26000" : "33100", Cell(example, "Ahrefs Backlinks"));
            Assert.Equal("17", Cell(soap, "Ahrefs URL Rating"));
            Assert.Equal("12", Cell(soap, "Ahrefs Referring Domains"));

            // Referring IPs need both full mode and a token, so only the (token, true) case
            // expects 980; (token, false) and (null, true) expect "(no column)". The topic columns
            // depend on the token alone, because topical trust flow is on in every case.
            bool paidFull = full && majesticToken != null;
            Assert.Equal(paidFull ? "980" : "(no column)", Cell(example, "Majestic Referring IPs"));
            Assert.Equal(majesticToken != null ? "Business/Shopping" : "(no column)", Cell(example, "Majestic Topic 1"));
            Assert.Equal(majesticToken != null ? "31" : "(no column)", Cell(example, "Majestic Topic 1 Trust Flow"));
            Assert.Equal(majesticToken != null ? "Health/Beauty" : "(no column)", Cell(soap, "Majestic Topic 1"));
            // The Moz and Ahrefs full-only columns follow the full flag alone, so the no-token
            // full case still expects them.
            Assert.Equal(full ? "1240" : "(no column)", Cell(example, "Moz Linking Root Domains"));
            Assert.Equal(full ? "18" : "(no column)", Cell(soap, "Moz Linking Root Domains"));
            Assert.Equal(full ? "8" : "(no column)", Cell(example, "Ahrefs EDU Backlinks"));
            Assert.Equal(full ? "15" : "(no column)", Cell(soap, "Ahrefs Nofollow Backlinks"));
        }

        /// <summary>
        /// With an empty SEMRushDatabase the sheet is expected to report "uk" and rank 4120. Asking
        /// for "us" reports "us" and rank 15230.
        /// </summary>
        [Theory]
        [InlineData("", "uk", "4120")]
        [InlineData("us", "us", "15230")]
        public void AlexaWhoisAndSemrushFillDomainColumns(string database, string expectedDatabase, string expectedRank)
        {
            TestEnvironment.Start();
            var settings = Settings();
            settings.CheckAlexa = settings.Whois = settings.WhoisEmails = true;
            settings.AlexaKey = "alexa-7f3a9c21";
            settings.WhoisKey = "whois-5be80d44";
            settings.SEMRush = true;
            settings.SEMRushApiKey = "semrush-key-01";
            settings.SEMRushDatabase = database;

            var (_, domains) = Run(settings, Home, Unknown);

            var example = domains.Single(d => Cell(d, "Domain") == "www.example.com");
            var unknown = domains.Single(d => Cell(d, "Domain") == "unknown.example.org");
            Assert.Equal("48210", Cell(example, "Alexa Rank"));
            Assert.Equal("United States", Cell(example, "Alexa Top Country"));
            Assert.Equal("Example Registrar, Inc.", Cell(example, "Whois Registrar"));
            Assert.Equal("hostmaster@example.com, abuse@example-registrar.net", Cell(example, "Whois Emails"));
            Assert.Equal(expectedDatabase, Cell(example, "SEMrush Database"));
            Assert.Equal(expectedRank, Cell(example, "SEMrush Rank"));
            // The unknown host's cells are not left blank: each service's no-data text, including
            // SEMrush's error line, is expected as the value.
            Assert.Equal("No Alexa data for unknown.example.org", Cell(unknown, "Alexa Rank"));
            Assert.Equal("No match for domain unknown.example.org", Cell(unknown, "Whois Emails"));
            Assert.Equal("ERROR 50 :: NOTHING FOUND", Cell(unknown, "SEMrush Rank"));
        }

        [Fact]
        public void CopyscapeAndChosenUClassifyClassifiersReadThePage()
        {
            TestEnvironment.Start();
            // The page is served locally so the Copyscape and uClassify checks have real text to
            // read; "missing" has no file and answers 404.
            using (var site = new TestSite())
            {
                site.Add("/soap", "<html><head><style>p { color: red }</style></head><body><p>Our handmade soap is made in small batches from olive oil and shea butter. "
                    + "We love it, and our customers say it is the best and a great gift.</p></body></html>");
                var settings = Settings();
                settings.CheckCopyscape = true;
                settings.CopyscapeUsername = "copyrun";
                settings.CopyscapeApiKey = "copyscape-key-02";
                settings.CheckUClassify = true;
                settings.UClassifyReadApiKey = "uclassify-read-01";
                // Age is not switched on, so its column is expected to be absent.
                settings.UClassifyLanguage = settings.UClassifyMood = settings.UClassifySentiment = settings.UClassifyTopics = true;

                var (rows, _) = Run(settings, site.Root + "soap", site.Root + "missing");

                Assert.Equal("2", Cell(rows[0], "Copyscape Copies"));
                Assert.Equal("http://soap-copies.example.net/handmade", Cell(rows[0], "Copyscape Top Copy"));
                Assert.Equal("14", Cell(rows[0], "Copyscape Words Matched"));
                Assert.Equal("positive", Cell(rows[0], "uClassify Sentiment"));
                Assert.Equal("English_en", Cell(rows[0], "uClassify Language"));
                Assert.Equal("happy", Cell(rows[0], "uClassify Mood"));
                Assert.Equal("Home", Cell(rows[0], "uClassify Topics"));
                Assert.Equal("(no column)", Cell(rows[0], "uClassify Age"));
                // A failed download fills the row's service cells with an error message; only the
                // opening words are checked.
                Assert.StartsWith("Unable to fetch the URL", Cell(rows[1], "Copyscape Copies"));
                Assert.StartsWith("Could not download", Cell(rows[1], "uClassify Sentiment"));
            }
        }

        /// <summary>
        /// Each case enables one service with a credential that is rejected, for Alexa and Whois by
        /// giving each the other's key. Every cell of that service is then expected to hold its
        /// error text.
        /// </summary>
        [Theory]
        [InlineData("Majestic", "The access token is not valid or has been revoked.")]
        [InlineData("Moz", "Permission denied: Your authentication failed. Check your access id and secret key.")]
        [InlineData("Ahrefs", "Invalid token")]
        [InlineData("Alexa", "Invalid API key")]
        [InlineData("Whois", "Invalid API key")]
        [InlineData("SEMrush", "ERROR 120 :: WRONG KEY - ID PAIR")]
        [InlineData("Copyscape", "Username or API key is incorrect")]
        [InlineData("uClassify", "Invalid read API key")]
        public void WrongCredentialLeavesTheServiceErrorInItsCells(string service, string error)
        {
            TestEnvironment.Start();
            var s = Settings();
            switch (service)
            {
                case "Majestic":
                    s.DomainCheckMajesticSeo = s.UrlCheckMajesticSeo = s.MajesticSeoTopicalTrustFlow = true;
                    s.MajesticSEOAccessToken = "revoked";
                    break;
                case "Moz":
                    s.DomainCheckMozscape = s.UrlCheckMozscape = true;
                    s.MozscapeAccessId = "mozscape-paid01";
                    s.MozscapeSecretKey = "wrong";
                    s.MozRate = 3;
                    break;
                case "Ahrefs":
                    s.CheckDomainAhrefs = s.CheckUrlAhrefs = true;
                    s.AhrefsToken = "wrong";
                    break;
                case "Alexa":
                    s.CheckAlexa = true;
                    s.AlexaKey = "whois-5be80d44";
                    break;
                case "Whois":
                    s.Whois = s.WhoisEmails = true;
                    s.WhoisKey = "alexa-7f3a9c21";
                    break;
                case "SEMrush":
                    s.SEMRush = true;
                    s.SEMRushApiKey = "wrong";
                    break;
                case "Copyscape":
                    s.CheckCopyscape = true;
                    s.CopyscapeUsername = "copyuser";
                    s.CopyscapeApiKey = "wrong";
                    break;
                case "uClassify":
                    s.CheckUClassify = s.UClassifySentiment = s.UClassifyTopics = true;
                    s.UClassifyReadApiKey = "wrong";
                    break;
            }

            var (rows, domains) = Run(s, Home, Soap);

            // Cells are picked by header prefix, the service name plus a space. For example, "Moz"
            // picks "Moz Domain Authority" and "Moz Page Authority", and "Whois" picks "Whois
            // Registrar" and "Whois Emails".
            var cells = rows.Concat(domains).SelectMany(row => row.Where(cell => cell.Key.StartsWith(service + " "))).ToList();
            // Without this check, a service that wrote no columns would pass, since Assert.All
            // over an empty list succeeds.
            Assert.NotEmpty(cells);
            Assert.All(cells, cell => Assert.Equal(error, Convert.ToString(cell.Value)));
        }

        /// <summary>
        /// Baseline shared by every test: at most 100 URLs and 10 connections, and four threads
        /// forced by OverrideThreadCount. Each test switches on only the services it checks.
        /// </summary>
        private static DataCollectorSettings Settings()
        {
            return new DataCollectorSettings
            {
                MaximumUrls = 100,
                MaximumConnections = 10,
                OverrideThreadCount = true,
                Threads = 4,
                ResponseTimeout = 10,
                UserAgent = "AltaRio tests",
            };
        }

        private static (List<IDictionary<string, object>> Urls, List<IDictionary<string, object>> Domains) Run(DataCollectorSettings settings, params string[] urls)
        {
            var collector = new DataCollector(settings);
            // Process runs on a pool thread so the wait can be capped at 60000 ms; a run that has
            // not finished fails the test before any workbook is written.
            var run = Task.Run(() => collector.Process(urls));
            Assert.True(run.Wait(60000));
            // The file lands in the current test's fresh config folder, so tests do not share one
            // workbook.
            string file = Path.Combine(TestEnvironment.ConfigFolder, "services.xlsx");
            collector.BuildAndSaveFile(file, urls, null);
            return (Read(file, DataCollector.UrlSheet), Read(file, DataCollector.DomainSheet));
        }
    }
}
