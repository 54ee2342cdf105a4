using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace AltaRio.Core.Collector
{
    /// <summary>A fetched URL: its own status and redirect, and the page finally reached.</summary>
    internal class FetchedPage
    {
        private Lazy<string> _body;

        public int StatusCode { get; set; }
        public string RedirectUrl { get; set; }
        public string FinalUrl { get; set; }
        public int FinalStatusCode { get; set; }
        public WebHeaderCollection Headers { get; set; }

        /// <summary>The page's HTML: as fetched, or as rendered once some check first reads it.</summary>
        public string Body
        {
            get => _body?.Value;
            set => _body = new Lazy<string>(() => value);
        }

        /// <summary>Body becomes what render gives, run on the first read; a failure is that read's error.</summary>
        public void RenderWith(Func<string> render)
        {
            _body = new Lazy<string>(render);
        }
    }

    /// <summary>
    /// Fetches the user's own URLs directly (never through ServicesUrl) with the run's user agent,
    /// timeout and retries, download size limit and, where asked, its proxies.
    /// </summary>
    internal class PageFetcher
    {
        private const int MaximumRedirects = 10;
        private readonly DataCollectorSettings _settings;
        private readonly string _userAgent;
        private readonly string[] _proxies;
        private readonly int _connections;
        private int _nextProxy = -1;

        public PageFetcher(DataCollectorSettings settings, string userAgent, string[] proxies, int connections)
        {
            _settings = settings;
            _userAgent = userAgent;
            _proxies = proxies;
            _connections = connections;
        }

        public string UserAgent => _userAgent;

        /// <summary>The page as the on-page checks read it: with UseChrome its Body is the DOM chromium renders from the URL reached; the status stays the fetch's.</summary>
        public FetchedPage FetchRendered(string url, bool useProxies, CancellationToken token)
        {
            var page = Fetch(url, useProxies, token);
            if (_settings.UseChrome)
            {
                page.RenderWith(() => ChromeRenderer.DumpDom(page.FinalUrl, _settings.RenderingTimeout, token));
            }
            return page;
        }

        /// <summary>
        /// FetchRendered for url, run once direct and once through the proxies as each is first asked
        /// for; a failed fetch is kept too.
        /// </summary>
        public Func<bool, FetchedPage> FetchRenderedOnce(string url, CancellationToken token)
        {
            var pages = new[] { false, true }.Select(proxied => new Lazy<FetchedPage>(() => FetchRendered(url, proxied, token))).ToArray();
            return useProxies => pages[useProxies && HasProxies ? 1 : 0].Value;
        }

        public FetchedPage Fetch(string url, bool useProxies, CancellationToken token)
        {
            HttpWebRequest request = null;
            using (token.Register(() => request?.Abort()))
            {
                var page = new FetchedPage();
                var current = url;
                for (int hop = 0; ; hop++)
                {
                    using (var response = Get(current, useProxies && HasProxies, token, r => request = r))
                    {
                        int status = (int)response.StatusCode;
                        string location = response.Headers[HttpResponseHeader.Location];
                        string next = status >= 300 && status < 400 && !string.IsNullOrEmpty(location)
                            ? new Uri(new Uri(current), location).AbsoluteUri
                            : null;
                        if (hop == 0)
                        {
                            page.StatusCode = status;
                            page.RedirectUrl = next;
                        }
                        if (next == null || hop == MaximumRedirects)
                        {
                            page.FinalUrl = current;
                            page.FinalStatusCode = status;
                            page.Headers = response.Headers;
                            page.Body = Read(response, token);
                            return page;
                        }
                        current = next;
                    }
                }
            }
        }

        private HttpWebResponse Get(string url, bool useProxies, CancellationToken token, Action<HttpWebRequest> started)
        {
            int timeouts = 0;
            int proxyFailures = 0;
            while (true)
            {
                token.ThrowIfCancellationRequested();
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.AllowAutoRedirect = false;
                request.UserAgent = _userAgent;
                request.Proxy = useProxies ? NextProxy() : null;
                request.ServicePoint.ConnectionLimit = Math.Max(request.ServicePoint.ConnectionLimit, _connections);
                // Mono keeps a timed-out request's pooled connection busy for good; a group of its
                // own per attempt keeps that from stalling the host's other requests, and no
                // keep-alive keeps the groups' idle connections from piling up.
                request.ConnectionGroupName = Guid.NewGuid().ToString("N");
                request.KeepAlive = false;
                if (_settings.ResponseTimeout > 0)
                {
                    request.Timeout = _settings.ResponseTimeout * 1000;
                    request.ReadWriteTimeout = _settings.ResponseTimeout * 1000;
                }
                started(request);
                try
                {
                    return (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (token.IsCancellationRequested)
                {
                    throw new OperationCanceledException(e.Message, e, token);
                }
                catch (WebException e) when (e.Response is HttpWebResponse response)
                {
                    return response;
                }
                catch (WebException e) when (e.Status == WebExceptionStatus.Timeout && timeouts < _settings.ResponseTimeoutRetries)
                {
                    timeouts++;
                }
                catch (WebException) when (useProxies && proxyFailures < _settings.ProxyReties)
                {
                    proxyFailures++;
                }
            }
        }

        private string Read(HttpWebResponse response, CancellationToken token)
        {
            long limit = _settings.MaximumDownloadSize > 0 ? _settings.MaximumDownloadSize * 1024L : long.MaxValue;
            var bytes = new MemoryStream();
            var buffer = new byte[8192];
            try
            {
                using (var stream = response.GetResponseStream())
                {
                    int read;
                    while (bytes.Length < limit && (read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, limit - bytes.Length))) > 0)
                    {
                        bytes.Write(buffer, 0, read);
                    }
                }
            }
            catch (Exception e) when (token.IsCancellationRequested)
            {
                throw new OperationCanceledException(e.Message, e, token);
            }
            var charset = Regex.Match(response.ContentType ?? string.Empty, "charset=\"?([^;\"]+)", RegexOptions.IgnoreCase);
            Encoding encoding = Encoding.UTF8;
            if (charset.Success)
            {
                try
                {
                    encoding = Encoding.GetEncoding(charset.Groups[1].Value.Trim());
                }
                catch (ArgumentException)
                {
                }
            }
            return encoding.GetString(bytes.ToArray());
        }

        /// <summary>Whether the run has stored proxies to send requests through.</summary>
        public bool HasProxies => _proxies.Length > 0;

        /// <summary>The next stored proxy, in turn.</summary>
        public IWebProxy NextProxy()
        {
            int index = Interlocked.Increment(ref _nextProxy) & int.MaxValue;
            return ParseProxy(_proxies[index % _proxies.Length]);
        }

        /// <summary>host:port, host:port:user:password, or http://user:password@host:port.</summary>
        internal static WebProxy ParseProxy(string text)
        {
            text = text.Trim();
            if (text.Contains("://"))
            {
                var uri = new Uri(text);
                var proxy = new WebProxy(new Uri(uri.GetLeftPart(UriPartial.Authority)));
                if (!string.IsNullOrEmpty(uri.UserInfo))
                {
                    var userInfo = uri.UserInfo.Split(new[] { ':' }, 2).Select(Uri.UnescapeDataString).ToArray();
                    proxy.Credentials = new NetworkCredential(userInfo[0], userInfo.Length > 1 ? userInfo[1] : string.Empty);
                }
                return proxy;
            }
            var parts = text.Split(':');
            var plain = new WebProxy(parts[0], int.Parse(parts[1]));
            if (parts.Length >= 4)
            {
                plain.Credentials = new NetworkCredential(parts[2], parts[3]);
            }
            return plain;
        }
    }
}
