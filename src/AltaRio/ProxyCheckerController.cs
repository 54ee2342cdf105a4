using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using AltaRio.Core;
using AltaRio.Core.Proxies;

namespace AltaRio
{
    /// <summary>
    /// Checks each saved proxy with one request through it and lists which work. Run as a sheet
    /// by the dashboard (Shift + key code 35); Close ends the sheet.
    /// </summary>
    [Register("ProxyCheckerController")]
    public class ProxyCheckerController : NSWindowController
    {
        private const string TestUrl = "https://www.google.com/";

        public ProxyCheckerController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ProxyCheckerController(NSCoder coder) : base(coder)
        {
        }

        public ProxyCheckerController() : base("ProxyChecker")
        {
        }

        public new ProxyChecker Window
        {
            get { return (ProxyChecker)base.Window; }
        }

        [Outlet]
        NSTextView ResultsTextView { get; set; }

        [Outlet]
        NSButton CheckButton { get; set; }

        [Outlet]
        NSButton CloseButton { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            ResultsTextView.Value = string.Empty;

            CheckButton.Activated += (sender, e) => CheckAll();

            CloseButton.Activated += (sender, e) =>
            {
                NSApplication.SharedApplication.StopModal();
            };
        }

        /// <summary>
        /// Checks the proxies side by side and shows one line each, then the count that work.
        /// </summary>
        private void CheckAll()
        {
            var proxies = new ProxyManager(true).Fetch() ?? new string[0];
            if (proxies.Length == 0)
            {
                ResultsTextView.Value = "No proxies saved. Add them in Settings > Proxies.";
                return;
            }

            var lines = new string[proxies.Length];
            var working = 0;
            Parallel.For(0, proxies.Length, i =>
            {
                string error;
                var watch = Stopwatch.StartNew();
                if (Check(proxies[i], out error))
                {
                    Interlocked.Increment(ref working);
                    lines[i] = proxies[i] + " - working (" + watch.ElapsedMilliseconds + " ms)";
                }
                else
                {
                    lines[i] = proxies[i] + " - failed: " + error;
                }
            });

            ResultsTextView.Value = string.Join("\n", lines) + "\n" + working + " of " + proxies.Length + " proxies working";
        }

        /// <summary>
        /// A proxy works when a request sent through it gets an HTTP answer. Proxies are
        /// written host:port or host:port:username:password.
        /// </summary>
        private static bool Check(string proxy, out string error)
        {
            error = null;
            var parts = proxy.Trim().Split(':');
            int port;
            if (parts.Length < 2 || !int.TryParse(parts[1], out port))
            {
                error = "not in the form host:port";
                return false;
            }

            var webProxy = new ProxyOnly(new Uri("http://" + parts[0] + ":" + port));
            if (parts.Length >= 4)
            {
                webProxy.Credentials = new NetworkCredential(parts[2], parts[3]);
            }

            var request = (HttpWebRequest)WebRequest.Create(ServicesUrl.Rewrite(TestUrl));
            request.Proxy = webProxy;
            request.Timeout = 15000;
            try
            {
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                // An answer from the far side counts; the proxy's own refusals do not.
                using (var response = (HttpWebResponse)ex.Response)
                {
                    var status = (int)response.StatusCode;
                    if (status == 407 || status == 502 || status == 503 || status == 504)
                    {
                        error = status + " " + response.StatusDescription;
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }
    
        /// <summary>
        /// Sends every request through the proxy; WebProxy would go straight to a loopback
        /// address.
        /// </summary>
        private class ProxyOnly : IWebProxy
        {
            private readonly Uri _proxy;

            public ProxyOnly(Uri proxy)
            {
                _proxy = proxy;
            }

            public ICredentials Credentials { get; set; }

            public Uri GetProxy(Uri destination)
            {
                return _proxy;
            }

            public bool IsBypassed(Uri host)
            {
                return false;
            }
        }
    }
}
