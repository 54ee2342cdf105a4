/*
 * Reads Google Analytics account, web property and profile lists, and metric totals, all through
 * one GoogleSignIn. That sign-in happens on the first request, and its token is kept for later
 * calls. The three list methods share Items, which maps each entry of the response's items array
 * to a NameIdValues and gives an empty list when items is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Google
{
    /// <summary>The Google Analytics Management API (v3) for the account signed in to Google.</summary>
    public class GoogleAnalyticsClient
    {
        public const string Scope = "https://www.googleapis.com/auth/analytics.readonly";
        public const string ManagementUrl = "https://www.googleapis.com/analytics/v3/management/";
        public const string DataUrl = "https://www.googleapis.com/analytics/v3/data/ga";

        private readonly GoogleSignIn _signIn = new GoogleSignIn(Scope, "google-analytics");

        public List<NameIdValues> Accounts()
        {
            return Items("accounts");
        }

        public List<NameIdValues> WebProperties(string accountId)
        {
            return Items("accounts/" + Uri.EscapeDataString(accountId) + "/webproperties");
        }

        public List<NameIdValues> Profiles(string accountId, string propertyId)
        {
            return Items("accounts/" + Uri.EscapeDataString(accountId) + "/webproperties/" + Uri.EscapeDataString(propertyId) + "/profiles");
        }

        /// <summary>Core Reporting API (v3) totals of the metrics for a profile, dates, filters and segment (null for all visits).</summary>
        public JToken Totals(int profileId, DateTime from, DateTime to, string metrics, string filters, string segment)
        {
            // The ids, dates, metrics and filters are always sent, and the segment parameter only
            // when segment is not null. Metrics, filters and segment are escaped, e.g. ga:sessions
            // becomes ga%3Asessions, so filters must not be null, as Uri.EscapeDataString throws
            // on null.
            string url = DataUrl + "?ids=ga:" + profileId + "&start-date=" + from.ToString("yyyy-MM-dd") + "&end-date=" + to.ToString("yyyy-MM-dd")
                + "&metrics=" + Uri.EscapeDataString(metrics) + "&filters=" + Uri.EscapeDataString(filters)
                + (segment == null ? string.Empty : "&segment=" + Uri.EscapeDataString(segment));
            // Gives null when the response has no totalsForAllResults member.
            return _signIn.Get(url)["totalsForAllResults"];
        }

        public void Revoke()
        {
            _signIn.Revoke();
        }

        private List<NameIdValues> Items(string path)
        {
            JObject json = _signIn.Get(ManagementUrl + path);
            return (json["items"] ?? new JArray())
                .Select(item => new NameIdValues { Id = (string)item["id"], Name = (string)item["name"] })
                .ToList();
        }
    }
}
