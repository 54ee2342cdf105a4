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
