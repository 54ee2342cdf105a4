// Stand-in for AppKit: WebKit's web view, holding the loaded HTML in memory and asking its policy delegate.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace WebKit
{
    public enum WebNavigationType
    {
        LinkClicked,
        FormSubmitted,
        BackForward,
        Reload,
        FormResubmitted,
        Other
    }

    public class WebView : NSView
    {
        public WebView()
        {
            MainFrame = new WebFrame(this);
        }

        public WebPolicyDelegate PolicyDelegate { get; set; }

        public WebFrame MainFrame { get; }

        internal string Html { get; set; } = string.Empty;

        internal NSUrl BaseUrl { get; set; }

        /// <summary>The page's text followed by its links.</summary>
        internal string Text => NSAttributedString.HtmlToText(Html) + string.Concat(Links().Select(l => " [" + l + "]"));

        internal string[] Links() => Regex.Matches(Html, "href\\s*=\\s*['\"]([^'\"]*)['\"]", RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

        /// <summary>A person's click on a link of the page: the policy delegate decides.</summary>
        internal bool ClickLink(string href)
        {
            var url = Links().Select(Resolve).FirstOrDefault(u => u == href || u == Resolve(href));
            if (url == null)
            {
                return false;
            }

            if (Navigate(WebNavigationType.LinkClicked, new NSUrl(url)))
            {
                Html = string.Empty;
                BaseUrl = new NSUrl(url);
            }

            return true;
        }

        private string Resolve(string href)
        {
            return BaseUrl != null && Uri.TryCreate(BaseUrl.AbsoluteString, UriKind.Absolute, out var root) && Uri.TryCreate(root, href, out var absolute)
                ? absolute.AbsoluteUri
                : href;
        }

        /// <summary>Asks the policy delegate; without one the navigation goes ahead.</summary>
        internal bool Navigate(WebNavigationType type, NSUrl url)
        {
            if (PolicyDelegate == null)
            {
                return true;
            }

            var info = new NSDictionary(
                WebPolicyDelegate.WebActionNavigationTypeKey, new NSNumber((int)type),
                WebPolicyDelegate.WebActionOriginalUrlKey, url);
            var token = new WebPolicyDecision();
            Messaging.Send(PolicyDelegate, "webView:decidePolicyForNavigationAction:request:frame:decisionListener:", this, info, new NSUrlRequest(url), MainFrame, token);
            return token.Use;
        }
    }

    public class WebFrame : NSObject
    {
        private readonly WebView _view;

        internal WebFrame(WebView view)
        {
            _view = view;
        }

        /// <summary>
        /// The HTML is stored before this call returns. WebKit loads the page asynchronously after
        /// the call.
        /// </summary>
        public void LoadHtmlString(string htmlString, NSUrl baseUrl)
        {
            if (_view.Navigate(WebNavigationType.Other, baseUrl))
            {
                _view.Html = htmlString ?? string.Empty;
                _view.BaseUrl = baseUrl;
            }
        }
    }

    public class WebPolicyDelegate : NSObject
    {
        public static NSString WebActionNavigationTypeKey { get; } = new NSString("WebActionNavigationTypeKey");

        public static NSString WebActionOriginalUrlKey { get; } = new NSString("WebActionOriginalURLKey");

        [Export("webView:decidePolicyForNavigationAction:request:frame:decisionListener:")]
        public virtual void DecidePolicyForNavigation(WebView webView, NSDictionary actionInformation, NSUrlRequest request, WebFrame frame, NSObject decisionToken)
        {
            DecideUse(decisionToken);
        }

        public static void DecideUse(NSObject decisionToken)
        {
            ((WebPolicyDecision)decisionToken).Use = true;
        }

        public static void DecideIgnore(NSObject decisionToken)
        {
            ((WebPolicyDecision)decisionToken).Use = false;
        }
    }

    internal class WebPolicyDecision : NSObject
    {
        public bool Use { get; set; }
    }
}
