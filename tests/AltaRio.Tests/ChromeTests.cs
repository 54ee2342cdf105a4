/*
 * Runs DataCollector over a single TestSite page and reads the one resulting row back from the
 * saved workbook. One test turns on Chrome rendering and checks that a CSS scrape sees text
 * written by a delayed script when Chromium can be found on PATH, and sees the missing-Chromium
 * text when PATH hides it. The other checks the Screen Captures cell and the pixel size of each
 * PNG written, for different capture and folder options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AltaRio.Core;
using AltaRio.Core.Scrapers;
using Xunit;

namespace AltaRio.Tests
{
    public class ChromeTests
    {
        /// <summary>
        /// The script rewrites #out 500 ms after load, so a plain fetch still sees "fetched". Only
        /// a renderer that waits, bounded by the RenderingTimeout set below, scrapes the script's
        /// text.
        /// </summary>
        private const string ScriptPage = "<html><body><p id=\"out\">fetched</p><script>setTimeout(function () "
            + "{ document.getElementById('out').textContent = 'Written by' + ' a script'; }, 500);</script></body></html>";

        [Theory]
        [InlineData(true, "Written by a script")]
        [InlineData(false, "Chromium is not installed")]
        public void UseChromeGivesOnPageChecksTheDomScriptsWroteOrSaysChromiumIsMissing(bool installed, string scraped)
        {
            TestEnvironment.Start();
            string path = Environment.GetEnvironmentVariable("PATH");
            using (var site = new TestSite())
            {
                site.Add("/script", ScriptPage);
                var settings = Settings();
                settings.UseChrome = true;
                settings.RenderingTimeout = 2;
                settings.UrlCheckHttpStatus = true;
                settings.ScrapeData = true;
                settings.CustomScrapeItems.Add(new CustomScrapeItem { ScrapeType = CustomScrapeType.Css, Lookup = "#out" });
                // In the false case PATH is pointed at the config folder so Chromium cannot be
                // found; the finally block puts the saved value back so later tests see the real
                // PATH.
                Environment.SetEnvironmentVariable("PATH", installed ? path : TestEnvironment.ConfigFolder);
                try
                {
                    var row = Profile(settings, site.Root + "script");

                    Assert.Equal("200", Convert.ToString(row["HTTP Status"]));
                    // StartsWith rather than Equal lets the cell carry more text after the
                    // expected start.
                    Assert.StartsWith(scraped, Convert.ToString(row["Data 1: CSS #out (Inner Text)"]));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PATH", path);
                }
            }
        }

        [Theory]
        [InlineData(false, true, false)]
        [InlineData(true, false, true)]
        public void ScreenCaptureSavesAPngPerActiveResolutionInTheChosenFolders(bool entirePage, bool perDomain, bool perUrl)
        {
            TestEnvironment.Start();
            using (var site = new TestSite())
            {
                site.Add("/tall", "<html><body style=\"margin:0\"><div style=\"height:3000px\">tall</div></body></html>");
                var settings = Settings();
                settings.ScreenCapture = true;
                settings.ScreenCaptureEntirePage = entirePage;
                settings.ScreenCaptureDirectoryPerDomain = perDomain;
                settings.ScreenCaptureDirectoryPerUrl = perUrl;
                settings.ScreenCaptureRenderTimeout = 1;
                settings.ScreenCaptureResolutions = ScreenCaptureResolution.CreateDefaultResolutions();
                // Only the 375 and 1024 wide presets are active, so exactly two PNGs are expected.
                settings.ScreenCaptureResolutions.ForEach(r => r.Active = r.Width == 375 || r.Width == 1024);

                var row = Profile(settings, site.Root + "tall");

                string name = "127.0.0.1_" + new Uri(site.Root).Port + "_tall";
                string sub = Path.Combine(perDomain ? "127.0.0.1" : "", perUrl ? name : "");
                var files = new[] { "LargeTabletLandscape-1024x768", "PhonePortrait-375x667" }.Select(size => Path.Combine(sub, name + "-" + size + ".png")).ToArray();
                Assert.Equal(string.Join("; ", files), Convert.ToString(row["Screen Captures"]));
                // With entire-page capture the height follows the 3000 px div on a body with no
                // margin; otherwise it is the preset's viewport height, 768 or 667.
                Assert.Equal(new[] { 1024, entirePage ? 3000 : 768 }, PngSize(files[0]));
                Assert.Equal(new[] { 375, entirePage ? 3000 : 667 }, PngSize(files[1]));
            }
        }

        private static DataCollectorSettings Settings()
        {
            return new DataCollectorSettings
            {
                MaximumUrls = 10,
                MaximumConnections = 1,
                ResponseTimeout = 10,
                SaveFilePath = Path.Combine(TestEnvironment.ConfigFolder, "results.xlsx"),
            };
        }

        private static IDictionary<string, object> Profile(DataCollectorSettings settings, string url)
        {
            var collector = new DataCollector(settings);
            var urls = new[] { url };
            collector.Process(urls);
            collector.BuildAndSaveFile(settings.SaveFilePath, urls, null);
            // Single() also asserts that the URL sheet holds exactly one row.
            return Workbook.Read(settings.SaveFilePath, DataCollector.UrlSheet).Single();
        }

        /// <summary>Width and height from the IHDR chunk of a PNG in the workbook's folder.</summary>
        private static int[] PngSize(string file)
        {
            var bytes = File.ReadAllBytes(Path.Combine(TestEnvironment.ConfigFolder, file));
            // Bytes 1 to 3 of the PNG signature read "PNG".
            Assert.Equal("PNG", Encoding.ASCII.GetString(bytes, 1, 3));
            // IHDR width and height are big-endian 32-bit values at offsets 16 and 20, after the
            // 8-byte signature and the chunk's 4-byte length and 4-byte type.
            return new[] { 16, 20 }.Select(at => (bytes[at] << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3]).ToArray();
        }
    }
}
