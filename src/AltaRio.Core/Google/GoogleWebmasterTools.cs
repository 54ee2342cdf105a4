using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Google
{
    /// <summary>Google Search Console (the Webmasters API v3) for the account signed in to Google.</summary>
    public class GoogleWebmasterTools
    {
        public const string Scope = "https://www.googleapis.com/auth/webmasters.readonly";
        public const string SitesUrl = "https://www.googleapis.com/webmasters/v3/sites";

        private readonly GoogleSignIn _signIn = new GoogleSignIn(Scope, "google-search-console");

        /// <summary>The sites the account may read: unverified entries are left out.</summary>
        public List<string> Sites()
        {
            JObject json = _signIn.Get(SitesUrl);
            return (json["siteEntry"] ?? new JArray())
                .Where(site => (string)site["permissionLevel"] != "siteUnverifiedUser")
                .Select(site => (string)site["siteUrl"])
                .ToList();
        }

        /// <summary>Search Analytics for a site: the rows of the query (none when Google has no data).</summary>
        public JArray SearchAnalytics(string siteUrl, JObject query)
        {
            JObject json = _signIn.Post(SitesUrl + "/" + Uri.EscapeDataString(siteUrl) + "/searchAnalytics/query", query);
            return (JArray)json["rows"] ?? new JArray();
        }

        public void Revoke()
        {
            _signIn.Revoke();
        }
    }
}
