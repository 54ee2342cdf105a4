/*
 * Asks the PageSpeed Insights API for one URL's performance report and writes its score, load time
 * and page size into the row. The constructor fixes the strategy to desktop or mobile. That choice
 * also picks which setting enables the check and the label inside each column name, so a desktop
 * and a mobile instance can run side by side with distinct columns.
 */
using System;
using System.Net;
using AltaRio.Core.ThirdPartyMetrics;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Collector
{
    /// <summary>PageSpeed Insights (v5) for desktop or mobile with the Google API key: score, load time and page size.</summary>
    internal class PageSpeedCheck : Check
    {
        public const string ApiUrl = "https://www.googleapis.com/pagespeedonline/v5/runPagespeed";
        private readonly string _strategy;
        private readonly string _label;

        public PageSpeedCheck(bool mobile)
        {
            _strategy = mobile ? "mobile" : "desktop";
            _label = mobile ? "Mobile" : "Desktop";
        }

        public override string Name => "PageSpeed " + _label;

        /// <summary>
        /// Keyed on the strategy string set in the constructor: only "mobile" reads the mobile
        /// setting, and anything else reads the desktop one.
        /// </summary>
        public override bool Enabled(DataCollectorSettings settings) => _strategy == "mobile" ? settings.CheckMobilePageSpeed : settings.CheckDesktopPageSpeed;

        public override string[] UrlColumns => new[] { Score, LoadTime, PageSize };

        private string Score => "PageSpeed " + _label + " Score";

        private string LoadTime => "PageSpeed " + _label + " Load Time (ms)";

        private string PageSize => "PageSpeed " + _label + " Page Size (KB)";

        public override void CheckUrl(UrlContext context)
        {
            // Only the performance category is requested. The row URL and the key are URL-encoded,
            // and a missing key is sent as an empty value.
            string url = ApiUrl + "?url=" + WebUtility.UrlEncode(context.Row.Url) + "&strategy=" + _strategy
                + "&category=performance&key=" + WebUtility.UrlEncode(context.Settings.GoogleApiKey ?? string.Empty);
            JObject json = SearchRequests.Json(ServiceHttp.Get(url), "Google");
            JToken result = json["lighthouseResult"];
            // The score arrives as a fraction from 0 to 1, so 0.87 becomes 87.
            context.Row.Values[Score] = (int)Math.Round((double)result["categories"]["performance"]["score"] * 100);
            // Time to interactive, in milliseconds, rounded to a whole number.
            context.Row.Values[LoadTime] = (int)Math.Round((double)result["audits"]["interactive"]["numericValue"]);
            // Bytes become kilobytes with one decimal, so 1234567 bytes give 1205.6.
            context.Row.Values[PageSize] = Math.Round((double)result["audits"]["total-byte-weight"]["numericValue"] / 1024, 1);
        }
    }
}
