using System.Collections.Generic;
using System.Linq;
using System.Net;
using AltaRio.Core.ThirdPartyMetrics;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Collector
{
    /// <summary>Google's Mobile-Friendly Test with the Google API key: the verdict and the issues found.</summary>
    internal class MobileFriendlyCheck : Check
    {
        public const string ApiUrl = "https://searchconsole.googleapis.com/v1/urlTestingTools/mobileFriendlyTest:run";
        public const string Verdict = "Mobile Friendly";
        public const string Issues = "Mobile Friendly Issues";

        public override string Name => "Mobile Friendly";

        public override bool Enabled(DataCollectorSettings settings) => settings.CheckMobileFriendly;

        public override string[] UrlColumns => new[] { Verdict, Issues };

        public override void CheckUrl(UrlContext context)
        {
            string url = ApiUrl + "?key=" + WebUtility.UrlEncode(context.Settings.GoogleApiKey ?? string.Empty);
            string body = new JObject { ["url"] = context.Row.Url }.ToString();
            JObject json = SearchRequests.Json(ServiceHttp.Post(url, body, "application/json"), "Google");
            string status = (string)json["testStatus"]?["status"];
            if (status != "COMPLETE")
            {
                context.Row.Values[Verdict] = status;
                context.Row.Values[Issues] = (string)json["testStatus"]?["details"] ?? string.Empty;
                return;
            }
            context.Row.Values[Verdict] = (string)json["mobileFriendliness"] == "MOBILE_FRIENDLY" ? "Yes" : "No";
            IEnumerable<string> issues = (json["mobileFriendlyIssues"] ?? new JArray()).Select(issue => (string)issue["rule"]);
            context.Row.Values[Issues] = string.Join(", ", issues);
        }
    }
}
