using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AltaRio.Core;
using AltaRio.Core.Proxies;
using Xunit;
using static AltaRio.Tests.Workbook;

namespace AltaRio.Tests
{
    public class CollectorTests
    {
        [Fact]
        public void ProfilesUrlsIntoWorkbookWithStatusesDomainsAndMergedCsv()
        {
            TestEnvironment.Start();
            using (var site = new Site())
            {
                // A FreePort port with nothing listening makes the fetch fail, so this row gets
                // error text in its status column instead of a number.
                string closed = $"http://127.0.0.1:{TestEnvironment.FreePort()}/gone";
                var urls = new List<string> { site.Url("127.0.0.1", "/redirect"), site.Url("localhost", "/b"), site.Url("127.0.0.1", "/missing"), site.Url("localhost", "/c"), closed };
                var collector = new DataCollector(Settings());
                decimal overall = 0;
                // Only the highest percent reported is kept, and it must reach 100 by the end of
                // the run.
                collector.UpdateCurrentProgress += (text, percent) => overall = Math.Max(overall, percent);

                var domains = Profile(collector, urls);

                Assert.Equal(new[] { "127.0.0.1", "localhost" }, domains.Select(d => d.Name).OrderBy(n => n));
                Assert.Equal(100m, overall);
                string csv = Path.Combine(TestEnvironment.ConfigFolder, "crawl.csv");
                // The CSV, keyed by Address, supplies Title 1 for the one URL it names.
                // BuildAndSaveFile merges it by URL and leaves Title 1 blank in the other rows.
                File.WriteAllText(csv, "\"Address\",\"Title 1\"\n\"" + site.Url("localhost", "/c") + "\",\"Page C\"\n");
                string file = Path.Combine(TestEnvironment.ConfigFolder, "results.xlsx");
                collector.BuildAndSaveFile(file, urls, csv);

                var rows = Read(file, DataCollector.UrlSheet);
                Assert.Equal(urls, rows.Select(r => Cell(r, "URL")));
                // Take(4) leaves out the closed-port row, whose status is error text checked
                // below.
                Assert.Equal(new[] { "301", "200", "404", "200" }, rows.Take(4).Select(r => Cell(r, "HTTP Status")));
                // The 301 points at the relative path /a, and both Redirect URL and Final URL come
                // out as the absolute /a address on the same host.
                Assert.Equal(site.Url("127.0.0.1", "/a"), Cell(rows[0], "Redirect URL"));
                Assert.Equal(site.Url("127.0.0.1", "/a"), Cell(rows[0], "Final URL"));
                Assert.Equal("", Cell(rows[1], "Redirect URL"));
                Assert.Equal(site.Url("localhost", "/b"), Cell(rows[1], "Final URL"));
                Assert.False(string.IsNullOrEmpty(Cell(rows[4], "HTTP Status")));
                Assert.False(int.TryParse(Cell(rows[4], "HTTP Status"), out _));
                Assert.Equal(new[] { "", "", "", "Page C", "" }, rows.Select(r => Cell(r, "Title 1")));

                var domainRows = Read(file, DataCollector.DomainSheet);
                Assert.Equal(new[] { "127.0.0.1:3", "localhost:2" }, domainRows.Select(r => Cell(r, "Domain") + ":" + Cell(r, "URLs")).OrderBy(s => s));
            }
        }

        [Fact]
        public void KeepsToMaximumUrlsPerDomainAndLicenceUrlCap()
        {
            TestEnvironment.Start();
            using (var site = new Site())
            {
                var urls = new List<string> { site.Url("127.0.0.1", "/a"), site.Url("127.0.0.1", "/missing"), site.Url("127.0.0.1", "/redirect"), site.Url("localhost", "/b"), site.Url("localhost", "/c") };
                var settings = Settings();
                settings.MaximumUrlsPerDomain = 2;
                settings.MaximumUrls = 3;
                var collector = new DataCollector(settings);

                Profile(collector, urls);
                string file = Path.Combine(TestEnvironment.ConfigFolder, "capped.xlsx");
                collector.BuildAndSaveFile(file, urls, null);

                var rows = Read(file, DataCollector.UrlSheet);
                Assert.Equal(new[] { "Yes", "Yes", "No - maximum URLs per domain", "Yes", "No - licence URL limit" }, rows.Select(r => Cell(r, "Profiled")));
                Assert.Equal(new[] { "200", "404", "", "200", "" }, rows.Select(r => Cell(r, "HTTP Status")));
                // Exactly three requests reach the site, one per profiled URL; capped rows are
                // never fetched.
                Assert.Equal(3, site.Requests);
            }
        }

        [Fact]
        public void ASlowPageTimesOutOnceForAllChecksWithoutStallingTheFastPagesOfItsHost()
        {
            TestEnvironment.Start();
            using (var site = new Site())
            {
                var urls = new List<string> { site.Url("127.0.0.1", "/slow"), site.Url("127.0.0.1", "/a"), site.Url("127.0.0.1", "/b"), site.Url("127.0.0.1", "/c") };
                var settings = Settings();
                settings.UrlCheckEmailAddresses = true;
                // A 1 s timeout with one retry means /slow is tried twice and times out both
                // times.
                settings.ResponseTimeout = 1;
                settings.ResponseTimeoutRetries = 1;
                var collector = new DataCollector(settings);

                Profile(collector, urls);
                string file = Path.Combine(TestEnvironment.ConfigFolder, "timeouts.xlsx");
                collector.BuildAndSaveFile(file, urls, null);

                var rows = Read(file, DataCollector.UrlSheet);
                Assert.Equal(new[] { "The operation has timed out.", "200", "200", "200" }, rows.Select(r => Cell(r, "HTTP Status")));
                Assert.Equal("The operation has timed out.", Cell(rows[0], "E-mail Addresses"));
                // Two attempts at /slow plus one fetch for each of the three fast pages, so the
                // status and email checks share a single fetch per page. The same timeout text
                // reappears under E-mail Addresses rather than causing a new request.
                Assert.Equal(2 + 3, site.Requests);
            }
        }

        [Fact]
        public void UrlScrapingProxiesCarryThePageContentChecksAndNotTheStatusFetch()
        {
            TestEnvironment.Start();
            using (var proxy = new Proxy())
            {
                // Stores this proxy's address in the proxy list that the collector draws on when
                // ProxiesUrlScraping is set.
                new ProxyManager(false).Save(new[] { proxy.Address });
                var settings = Settings();
                settings.UrlCheckEmailAddresses = true;
                settings.ProxiesUrlScraping = true;
                var collector = new DataCollector(settings);
                // A host under .example does not resolve, so an email result can only arrive
                // through the proxy.
                var urls = new List<string> { "http://pages.example/a" };

                Profile(collector, urls);
                string file = Path.Combine(TestEnvironment.ConfigFolder, "proxied.xlsx");
                collector.BuildAndSaveFile(file, urls, null);

                var row = Read(file, DataCollector.UrlSheet)[0];
                // Exactly one request line reaches the proxy, the absolute-form GET of the page,
                // so only the content check went through it.
                Assert.Equal(new[] { "GET http://pages.example/a HTTP/1.1" }, proxy.Requests);
                Assert.Equal("info@pages.example", Cell(row, "E-mail Addresses"));
                // The status fetch did not use the proxy, so it could not reach the host and left
                // error text instead of a code.
                Assert.False(int.TryParse(Cell(row, "HTTP Status"), out _));
            }
        }

        [Fact]
        public void PauseHoldsResumeReleasesAndSkipRecordsTheUrlInHandAsSkipped()
        {
            TestEnvironment.Start();
            using (var site = new Site())
            {
                var urls = new List<string> { site.Url("127.0.0.1", "/slow"), site.Url("127.0.0.1", "/a") };
                var collector = new DataCollector(Settings());
                // Pausing before Process starts must hold back every request until Resume.
                collector.Pause();

                Profile(collector, urls, () =>
                {
                    // Half a second with no requests shows the pause held.
                    Thread.Sleep(500);
                    Assert.Equal(0, site.Requests);
                    collector.Resume();
                    // Skip is called only once /slow is being served, so the URL in hand is the
                    // slow one. It is recorded as Skipped with no status, and /a still completes
                    // afterwards.
                    Assert.True(site.SlowRequested.Wait(10000));
                    collector.Skip();
                });
                string file = Path.Combine(TestEnvironment.ConfigFolder, "skipped.xlsx");
                collector.BuildAndSaveFile(file, urls, null);

                var rows = Read(file, DataCollector.UrlSheet);
                Assert.Equal(new[] { "Skipped", "Yes" }, rows.Select(r => Cell(r, "Profiled")));
                Assert.Equal(new[] { "", "200" }, rows.Select(r => Cell(r, "HTTP Status")));
            }
        }

        [Fact]
        public void CancelEndsWithFinishedNull()
        {
            TestEnvironment.Start();
            using (var site = new Site())
            {
                var urls = new List<string> { site.Url("127.0.0.1", "/slow"), site.Url("127.0.0.1", "/a") };
                var collector = new DataCollector(Settings());

                var domains = Profile(collector, urls, () =>
                {
                    // Cancelling while /slow is held means /a is never requested, and Finished
                    // fires once with null.
                    Assert.True(site.SlowRequested.Wait(10000));
                    collector.Cancel();
                });

                Assert.Null(domains);
                Assert.Equal(1, site.Requests);
            }
        }

        /// <summary>
        /// OverrideThreadCount with Threads = 1 asks for a single worker thread, and HTTP status
        /// checking is on for every test.
        /// </summary>
        private static DataCollectorSettings Settings()
        {
            return new DataCollectorSettings
            {
                UrlCheckHttpStatus = true,
                MaximumUrls = 100,
                MaximumConnections = 10,
                OverrideThreadCount = true,
                Threads = 1,
                ResponseTimeout = 10,
                UserAgent = "AltaRio tests",
            };
        }

        private static IList<Domain> Profile(DataCollector collector, IList<string> urls, Action whileRunning = null)
        {
            IList<Domain> result = new List<Domain>();
            // finished counts Finished calls so that Profile can assert the event fired exactly
            // once. result keeps the domains passed to it, which is null after a cancel.
            int finished = 0;
            collector.Finished += domains =>
            {
                result = domains;
                finished++;
            };
            // Process runs on a pool thread so that whileRunning can act on the collector
            // meanwhile; the 30 s wait keeps a hung run from blocking the test run.
            var run = Task.Run(() => collector.Process(urls));
            whileRunning?.Invoke();
            Assert.True(run.Wait(30000));
            Assert.Equal(1, finished);
            return result;
        }

        /// <summary>An HTTP proxy on 127.0.0.1 that answers each request itself with a page and keeps its request line.</summary>
        private sealed class Proxy : IDisposable
        {
            /// <summary>
            /// Port 0 lets the OS pick a free port, which Address reads back from the bound
            /// endpoint.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

            public Proxy()
            {
                _listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public string Address => "127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port;

            public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

            public void Dispose() => _listener.Stop();

            /// <summary>
            /// Handles one connection at a time, until Stop makes AcceptTcpClient throw; that
            /// exception ends the loop quietly.
            /// </summary>
            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        using (var client = _listener.AcceptTcpClient())
                        using (var stream = client.GetStream())
                        {
                            var reader = new StreamReader(stream, Encoding.ASCII);
                            Requests.Enqueue(reader.ReadLine());
                            // Reads and discards header lines up to the blank line that ends them,
                            // so the reply goes out only after the whole request head.
                            while (!string.IsNullOrEmpty(reader.ReadLine()))
                            {
                            }
                            var body = "<html><body>info@pages.example</body></html>";
                            // Content-Length uses the character count, which equals the byte count
                            // because the body is ASCII. Connection: close matches the socket
                            // being closed by the using block.
                            var reply = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}");
                            stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>Pages on 127.0.0.1 and localhost: /redirect (301 to /a), /missing (404), /slow (held until disposed), anything else 200.</summary>
        private sealed class Site : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            /// <summary>
            /// _release holds /slow answers until Dispose sets it.
            /// </summary>
            private readonly ManualResetEventSlim _release = new ManualResetEventSlim();
            /// <summary>
            /// HttpListener prefixes need a concrete port, so one is taken from FreePort instead of
            /// binding to 0.
            /// </summary>
            private readonly int _port = TestEnvironment.FreePort();
            private int _requests;

            public Site()
            {
                // Registering both hosts on one port lets a single server stand for two domains.
                _listener.Prefixes.Add($"http://127.0.0.1:{_port}/");
                _listener.Prefixes.Add($"http://localhost:{_port}/");
                _listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public ManualResetEventSlim SlowRequested { get; } = new ManualResetEventSlim();

            public int Requests => _requests;

            public string Url(string host, string path) => $"http://{host}:{_port}{path}";

            public void Dispose()
            {
                // Setting _release before closing frees any held /slow answers at once instead of
                // leaving them to wait out their 20 s limit.
                _release.Set();
                _listener.Close();
            }

            private void Serve()
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        // GetContext throws once the listener is closed, which ends this thread.
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // Each request is answered on the thread pool so that a held /slow does not
                    // block the others.
                    ThreadPool.QueueUserWorkItem(state => Answer(context));
                }
            }

            private void Answer(HttpListenerContext context)
            {
                // The count goes up on entry, before any wait, so a held /slow request already
                // counts.
                Interlocked.Increment(ref _requests);
                var path = context.Request.Url.AbsolutePath;
                var response = context.Response;
                if (path == "/slow")
                {
                    SlowRequested.Set();
                    // Waits at most 20 s and then answers like any other path.
                    _release.Wait(20000);
                }
                if (path == "/redirect")
                {
                    response.StatusCode = 301;
                    response.RedirectLocation = "/a";
                }
                else if (path == "/missing")
                {
                    response.StatusCode = 404;
                }
                // Writing can fail when the client has given up on the request or the listener is
                // closed, and those errors are swallowed.
                try
                {
                    var body = Encoding.UTF8.GetBytes("<html><body>" + path + "</body></html>");
                    response.OutputStream.Write(body, 0, body.Length);
                    response.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
