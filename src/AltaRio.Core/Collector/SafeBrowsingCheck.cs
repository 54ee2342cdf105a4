/*
 * Posts the row URL to the Safe Browsing Lookup API with the key from the settings. It then writes
 * "Safe", or the distinct threat types the service returns for that URL.
 */
using System.Linq;
using System.Net;
using AltaRio.Core.ThirdPartyMetrics;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Collector
{
    /// <summary>Google Safe Browsing (v4 Lookup API) with its own key: "Safe" or the threats the URL is listed for.</summary>
    internal class SafeBrowsingCheck : Check
    {
        public const string ApiUrl = "https://safebrowsing.googleapis.com/v4/threatMatches:find";
        public const string Column = "Safe Browsing";

        public override string Name => "Safe Browsing";

        public override bool Enabled(DataCollectorSettings settings) => settings.CheckMalware;

        public override string[] UrlColumns => new[] { Column };

        public override void CheckUrl(UrlContext context)
        {
            // The request asks about four threat types, on any platform, for this single URL.
            var body = new JObject
            {
                ["client"] = new JObject { ["clientId"] = "altario", ["clientVersion"] = "1.0" },
                ["threatInfo"] = new JObject
                {
                    ["threatTypes"] = new JArray("MALWARE", "SOCIAL_ENGINEERING", "UNWANTED_SOFTWARE", "POTENTIALLY_HARMFUL_APPLICATION"),
                    ["platformTypes"] = new JArray("ANY_PLATFORM"),
                    ["threatEntryTypes"] = new JArray("URL"),
                    ["threatEntries"] = new JArray(new JObject { ["url"] = context.Row.Url }),
                },
            };
            // The key is URL-encoded, and a missing key is sent as an empty value.
            string url = ApiUrl + "?key=" + WebUtility.UrlEncode(context.Settings.SafeBrowsingApi ?? string.Empty);
            JObject json = SearchRequests.Json(ServiceHttp.Post(url, body.ToString(), "application/json"), "Google");
            // A missing matches field means the URL is not listed. Distinct collapses repeated
            // types, so two MALWARE matches and one SOCIAL_ENGINEERING match give "MALWARE,
            // SOCIAL_ENGINEERING". A refused request never reaches this line, because Json throws
            // the service's message.
            var threats = (json["matches"] ?? new JArray()).Select(match => (string)match["threatType"]).Distinct().ToList();
            context.Row.Values[Column] = threats.Count == 0 ? "Safe" : string.Join(", ", threats);
        }
    }
}
