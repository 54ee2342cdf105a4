using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using AltaRio.Core;
using AltaRio.Core.Scrapers;
using MiniExcelLibs;
using Xunit;

namespace AltaRio.Tests
{
    public class ChromeTests
    {
        private const string TallPage = "<html><body style=\"margin:0\"><div style=\"height:3000px\">tall</div></body></html>";

        private const string ScriptPage = "<html><body><p id=\"out\">fetched</p><script>setTimeout(function () "
            + "{ document.getElementById('out').textContent = ['Written', 'by', 'a', 'script'].join(' '); }, 500);</script></body></html>";

        private const string Scraped = "Data 1: CSS #out (Inner Text)";

        [Fact]
        public void UseChromeGivesOnPageChecksTheDomItsScriptsWrote()
        {
            TestEnvironment.Start();
            using (var site = new Site(ScriptPage))
            {
                var row = Profile(ScrapeWithChrome(), site.Url + "/script");

                Assert.Equal("200", Cell(row, "HTTP Status"));
                Assert.Equal("Written by a script", Cell(row, Scraped));
            }
        }

        [Fact]
        public void MissingChromiumIsTheOnPageChecksErrorAndTheStatusStays()
        {
            TestEnvironment.Start();
            string path = Environment.GetEnvironmentVariable("PATH");
            using (var site = new Site(ScriptPage))
            {
                Environment.SetEnvironmentVariable("PATH", TestEnvironment.ConfigFolder);
                try
                {
                    var row = Profile(ScrapeWithChrome(), site.Url + "/script");

                    Assert.Equal("200", Cell(row, "HTTP Status"));
                    Assert.StartsWith("Chromium is not installed", Cell(row, Scraped));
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
            using (var site = new Site(TallPage))
            {
                string folder = Path.Combine(TestEnvironment.ConfigFolder, "out");
                var settings = Settings(folder);
                settings.ScreenCapture = true;
                settings.ScreenCaptureEntirePage = entirePage;
                settings.ScreenCaptureDirectoryPerDomain = perDomain;
                settings.ScreenCaptureDirectoryPerUrl = perUrl;
                settings.ScreenCaptureRenderTimeout = 1;
                settings.ScreenCaptureResolutions = ScreenCaptureResolution.CreateDefaultResolutions();
                settings.ScreenCaptureResolutions.ForEach(r => r.Active = r.ScreenResolution == ScreenResolution.PhonePortrait || r.ScreenResolution == ScreenResolution.LargeTabletLandscape);

                var row = Profile(settings, site.Url + "/tall");

                string urlFolder = "127.0.0.1_" + new Uri(site.Url).Port + "_tall";
                string sub = Path.Combine(perDomain ? "127.0.0.1" : "", perUrl ? urlFolder : "");
                var files = new[] { "LargeTabletLandscape-1024x768", "PhonePortrait-375x667" }
                    .Select(size => Path.Combine(sub, urlFolder + "-" + size + ".png")).ToArray();
                Assert.Equal(string.Join("; ", files), Cell(row, "Screen Captures"));
                Assert.Equal(new[] { 1024, entirePage ? 3000 : 768 }, PngSize(Path.Combine(folder, files[0])));
                Assert.Equal(new[] { 375, entirePage ? 3000 : 667 }, PngSize(Path.Combine(folder, files[1])));
            }
        }

        private static DataCollectorSettings ScrapeWithChrome()
        {
            var settings = Settings(Path.Combine(TestEnvironment.ConfigFolder, "out"));
            settings.UseChrome = true;
            settings.RenderingTimeout = 2;
            settings.UrlCheckHttpStatus = true;
            settings.ScrapeData = true;
            settings.CustomScrapeItems.Add(new CustomScrapeItem { ScrapeType = CustomScrapeType.Css, Lookup = "#out" });
            return settings;
        }

        private static DataCollectorSettings Settings(string folder)
        {
            Directory.CreateDirectory(folder);
            return new DataCollectorSettings
            {
                MaximumUrls = 10,
                MaximumConnections = 1,
                ResponseTimeout = 10,
                SaveFilePath = Path.Combine(folder, "results.xlsx"),
            };
        }

        /// <summary>Profiles url and returns its row of the written URL sheet.</summary>
        private static IDictionary<string, object> Profile(DataCollectorSettings settings, string url)
        {
            var collector = new DataCollector(settings);
            var urls = new List<string> { url };
            collector.Process(urls);
            collector.BuildAndSaveFile(settings.SaveFilePath, urls, null);
            return MiniExcel.Query(settings.SaveFilePath, useHeaderRow: true, sheetName: DataCollector.UrlSheet).Cast<IDictionary<string, object>>().Single();
        }

        private static string Cell(IDictionary<string, object> row, string column)
        {
            return row.TryGetValue(column, out var value) ? Convert.ToString(value) : "(no column)";
        }

        /// <summary>Width and height from a PNG's IHDR chunk.</summary>
        private static int[] PngSize(string file)
        {
            var bytes = File.ReadAllBytes(file);
            Assert.Equal("PNG", Encoding.ASCII.GetString(bytes, 1, 3));
            return new[] { 16, 20 }.Select(at => (bytes[at] << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3]).ToArray();
        }

        /// <summary>Serves html for every path on 127.0.0.1.</summary>
        private sealed class Site : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();

            public Site(string html)
            {
                Url = "http://127.0.0.1:" + TestEnvironment.FreePort();
                _listener.Prefixes.Add(Url + "/");
                _listener.Start();
                new Thread(() =>
                {
                    var body = Encoding.UTF8.GetBytes(html);
                    while (_listener.IsListening)
                    {
                        try
                        {
                            var response = _listener.GetContext().Response;
                            response.ContentType = "text/html; charset=utf-8";
                            response.OutputStream.Write(body, 0, body.Length);
                            response.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }) { IsBackground = true }.Start();
            }

            public string Url { get; }

            public void Dispose()
            {
                _listener.Close();
            }
        }
    }
}
