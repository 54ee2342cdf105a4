// Stand-in for Google's sign-in (accounts.google.com consent, oauth2.googleapis.com token and
// revoke) and the Google APIs on www.googleapis.com that the dashboard's panels read: the
// Analytics Management API v3 (accounts, web properties, profiles) and Search Console's site list
// (webmasters/v3/sites), the Core Reporting API v3 (analytics/v3/data/ga: totals over the
// "analyticsData" rows of a profile, by dates, a filter and a segment), Search Console's
// searchAnalytics/query (over the "searchAnalytics" rows of a site) and PageSpeed v5 (Search.cs,
// with the "apiKeys"). The "google" entry of services.json holds the registered OAuth clients,
// the account signed in to the browser that answers the consent page, and what each account has.
// Grants live in memory: each code gives one grant, revoking it refuses its tokens from then on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace AltaRio.Services
{
    public static partial class Program
    {
        class GoogleGrant
        {
            public string User;
            public string Scope;
            public string RefreshToken;
            public readonly HashSet<string> AccessTokens = new HashSet<string>();
            public bool Revoked;
        }

        static readonly object GoogleLock = new object();
        static readonly Dictionary<string, GoogleGrant> GoogleCodes = new Dictionary<string, GoogleGrant>();
        static readonly List<GoogleGrant> GoogleGrants = new List<GoogleGrant>();

        const string AnalyticsScope = "https://www.googleapis.com/auth/analytics.readonly";
        const string WebmastersScope = "https://www.googleapis.com/auth/webmasters.readonly";

        static bool GoogleClientKnown(string id, string secret)
        {
            return Data["google"]["clients"].Any(c => (string)c["id"] == id && (secret == null || (string)c["secret"] == secret));
        }

        /// <summary>The consent page, as the browser of the signed-in person answers it: a page titled with the code.</summary>
        [Host("accounts.google.com")]
        static Reply GoogleAccounts(Request request)
        {
            // Neither redirect_uri nor response_type is read, so a redirect_uri that Google would
            // refuse as a mismatch is accepted here.
            if (request.Path != "/o/oauth2/v2/auth" && request.Path != "/o/oauth2/auth")
            {
                return GooglePage("Error 404 (Not Found)", 404);
            }
            if (!GoogleClientKnown(request.Query["client_id"], null))
            {
                return GooglePage("Error 401: invalid_client", 401);
            }
            string user = (string)Data["google"]["signedIn"];
            if (string.IsNullOrEmpty(user))
            {
                return GooglePage("Sign in - Google Accounts", 200);
            }

            string code = "4/" + Guid.NewGuid().ToString("N");
            lock (GoogleLock)
            {
                // The code is not bound to the client_id that asked for it, so any known client
                // can redeem it at the token endpoint, unlike Google.
                GoogleCodes[code] = new GoogleGrant { User = user, Scope = request.Query["scope"] ?? string.Empty };
            }
            return GooglePage("Success code=" + code, 200);
        }

        static Reply GooglePage(string title, int status)
        {
            return Reply.Text("<html><head><title>" + WebUtility.HtmlEncode(title) + "</title></head><body>" + WebUtility.HtmlEncode(title) + "</body></html>", "text/html", status);
        }

        [Host("oauth2.googleapis.com")]
        static Reply GoogleOAuth(Request request)
        {
            var form = request.Form;
            lock (GoogleLock)
            {
                if (request.Path == "/revoke")
                {
                    string token = form["token"] ?? request.Query["token"];
                    GoogleGrant revoked = GoogleGrants.FirstOrDefault(g => !g.Revoked && (g.RefreshToken == token || g.AccessTokens.Contains(token)));
                    if (revoked == null)
                    {
                        return Reply.Json(new { error = "invalid_token", error_description = "Token expired or revoked" }, 400);
                    }
                    revoked.Revoked = true;
                    return Reply.Json(new { });
                }
                if (request.Path != "/token")
                {
                    return Reply.Json(new { error = "not_found" }, 404);
                }
                if (!GoogleClientKnown(form["client_id"], form["client_secret"]))
                {
                    return Reply.Json(new { error = "invalid_client", error_description = "The OAuth client was not found." }, 401);
                }

                GoogleGrant grant;
                switch (form["grant_type"])
                {
                    case "authorization_code":
                        if (!GoogleCodes.TryGetValue(form["code"] ?? string.Empty, out grant))
                        {
                            return Reply.Json(new { error = "invalid_grant", error_description = "Malformed auth code." }, 400);
                        }
                        GoogleCodes.Remove(form["code"]);
                        // A refresh token is issued on every code exchange, whereas Google issues
                        // one only when the consent asked for offline access.
                        grant.RefreshToken = "1//" + Guid.NewGuid().ToString("N");
                        GoogleGrants.Add(grant);
                        break;
                    case "refresh_token":
                        grant = GoogleGrants.FirstOrDefault(g => g.RefreshToken == form["refresh_token"] && !g.Revoked);
                        if (grant == null)
                        {
                            return Reply.Json(new { error = "invalid_grant", error_description = "Token has been expired or revoked." }, 400);
                        }
                        break;
                    default:
                        return Reply.Json(new { error = "unsupported_grant_type", error_description = "Invalid grant_type: " + form["grant_type"] }, 400);
                }

                string access = "ya29." + Guid.NewGuid().ToString("N");
                // Access tokens here stay valid until their grant is revoked, even though
                // expires_in says 3599 seconds; Google's stop working once that time passes.
                grant.AccessTokens.Add(access);
                var answer = new JObject { ["access_token"] = access, ["expires_in"] = 3599, ["scope"] = grant.Scope, ["token_type"] = "Bearer" };
                if (form["grant_type"] == "authorization_code")
                {
                    answer["refresh_token"] = grant.RefreshToken;
                }
                return Reply.Json(answer.ToString());
            }
        }

        /// <summary>The Google APIs, told apart by path; each needs a live access token with its scope.</summary>
        [Host("www.googleapis.com")]
        static Reply GoogleApis(Request request)
        {
            if (request.Path.StartsWith("/pagespeedonline/"))
            {
                return PageSpeed(request);
            }
            string header = request.Raw?.Headers["Authorization"] ?? string.Empty;
            string token = header.StartsWith("Bearer ") ? header.Substring(7) : null;
            GoogleGrant grant;
            lock (GoogleLock)
            {
                grant = GoogleGrants.FirstOrDefault(g => !g.Revoked && token != null && g.AccessTokens.Contains(token));
            }
            if (grant == null)
            {
                return GoogleError(401, "Request had invalid authentication credentials. Expected OAuth 2 access token, login cookie or other valid authentication credential.");
            }

            JToken user = Data["google"]["users"][grant.User] ?? new JObject();
            if (request.Path.StartsWith("/analytics/v3/management/"))
            {
                return GrantHas(grant, AnalyticsScope) ? AnalyticsManagement(user, request.Path) : GoogleError(403, "Request had insufficient authentication scopes.");
            }
            if (request.Path == "/analytics/v3/data/ga")
            {
                return GrantHas(grant, AnalyticsScope) ? AnalyticsData(user, request) : GoogleError(403, "Request had insufficient authentication scopes.");
            }
            Match query = Regex.Match(request.Raw?.RawUrl ?? request.Path, "/webmasters/v3/sites/([^/?]+)/searchAnalytics/query$");
            if (query.Success)
            {
                return GrantHas(grant, WebmastersScope) ? SearchAnalytics(user, Uri.UnescapeDataString(query.Groups[1].Value), JObject.Parse(request.Body)) : GoogleError(403, "Request had insufficient authentication scopes.");
            }
            if (request.Path == "/webmasters/v3/sites")
            {
                if (!GrantHas(grant, WebmastersScope))
                {
                    return GoogleError(403, "Request had insufficient authentication scopes.");
                }
                var sites = (JArray)user["sites"] ?? new JArray();
                return Reply.Json(sites.Count == 0 ? new JObject().ToString() : new JObject { ["siteEntry"] = sites }.ToString());
            }
            return GoogleError(404, "Not Found");
        }

        static bool GrantHas(GoogleGrant grant, string scope)
        {
            return grant.Scope.Split(' ').Contains(scope);
        }

        static Reply AnalyticsManagement(JToken user, string path)
        {
            Match match = Regex.Match(path, "^/analytics/v3/management/accounts(?:/([^/]+)/webproperties(?:/([^/]+)/profiles)?)?$");
            if (!match.Success)
            {
                return GoogleError(404, "Not Found");
            }

            IEnumerable<JToken> items = (JArray)user["analytics"] ?? new JArray();
            string kind = "account", collection = "accounts";
            if (match.Groups[1].Success)
            {
                JToken account = items.FirstOrDefault(a => (string)a["id"] == Uri.UnescapeDataString(match.Groups[1].Value));
                if (account == null)
                {
                    return GoogleError(403, "User does not have sufficient permissions for this account.");
                }
                items = account["properties"] ?? new JArray();
                kind = "webproperty";
                collection = "webproperties";
            }
            if (match.Groups[2].Success)
            {
                JToken property = items.FirstOrDefault(p => (string)p["id"] == Uri.UnescapeDataString(match.Groups[2].Value));
                if (property == null)
                {
                    return GoogleError(403, "User does not have sufficient permissions for this web property.");
                }
                items = property["profiles"] ?? new JArray();
                kind = "profile";
                collection = "profiles";
            }

            var list = new JArray(items.Select(i => new JObject { ["id"] = i["id"], ["kind"] = "analytics#" + kind, ["name"] = i["name"] }));
            var answer = new JObject { ["kind"] = "analytics#" + collection, ["totalResults"] = list.Count, ["items"] = list };
            return Reply.Json(answer.ToString());
        }

        static readonly Dictionary<string, string> BuiltInSegments = new Dictionary<string, string>
        {
            ["gaid::-1"] = string.Empty, ["gaid::-4"] = "ga:medium=~^(cpc|ppc|paid)$", ["gaid::-5"] = "ga:medium==organic",
            ["gaid::-7"] = "ga:medium==(none)", ["gaid::-8"] = "ga:medium==referral", ["gaid::-13"] = "ga:deviceCategory==tablet",
            ["gaid::-14"] = "ga:deviceCategory==mobile",
        };

        /// <summary>Whether a row meets every condition of "ga:name==value;ga:name=~regex;ga:name>number".</summary>
        static bool Meets(JToken row, string conditions)
        {
            foreach (string condition in conditions.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Match c = Regex.Match(condition, "^ga:(\\w+)(==|=~|>)(.*)$");
                if (!c.Success)
                {
                    return false;
                }
                string value = (string)row[c.Groups[1].Value] ?? string.Empty, wanted = c.Groups[3].Value;
                bool met = c.Groups[2].Value == "==" ? value == wanted : c.Groups[2].Value == "=~" ? Regex.IsMatch(value, wanted)
                    : double.Parse(value, System.Globalization.CultureInfo.InvariantCulture) > double.Parse(wanted, System.Globalization.CultureInfo.InvariantCulture);
                if (!met)
                {
                    return false;
                }
            }
            return true;
        }

        static Reply AnalyticsData(JToken user, Request request)
        {
            string profile = (request.Query["ids"] ?? string.Empty).Replace("ga:", string.Empty);
            bool owns = ((JArray)user["analytics"] ?? new JArray()).SelectMany(a => a["properties"]).SelectMany(p => p["profiles"]).Any(p => (string)p["id"] == profile);
            if (!owns)
            {
                return GoogleError(403, "User does not have sufficient permissions for this profile.");
            }
            string segment = request.Query["segment"] ?? string.Empty;
            string conditions;
            if (segment.StartsWith("gaid::") && !BuiltInSegments.TryGetValue(segment, out conditions))
            {
                return GoogleError(400, "Invalid value '" + segment + "' for segment parameter.");
            }
            conditions = segment.StartsWith("gaid::") ? BuiltInSegments[segment] : Regex.Replace(segment, "^(sessions|users)::condition::", string.Empty);
            // Dates are compared as plain strings, so only yyyy-MM-dd values work; Google also
            // accepts relative dates such as today, yesterday and NdaysAgo.
            string from = request.Query["start-date"], to = request.Query["end-date"];
            var rows = (user["analyticsData"]?[profile] ?? new JArray())
                .Where(r => string.CompareOrdinal((string)r["date"], from) >= 0 && string.CompareOrdinal((string)r["date"], to) <= 0)
                .Where(r => Meets(r, request.Query["filters"] ?? string.Empty) && Meets(r, conditions)).ToList();
            double sessions = rows.Sum(r => (double?)r["sessions"] ?? 0), bounces = rows.Sum(r => (double?)r["bounces"] ?? 0);
            var values = new Dictionary<string, double>
            {
                ["ga:sessions"] = sessions, ["ga:users"] = rows.Sum(r => (double?)r["users"] ?? 0), ["ga:pageviews"] = rows.Sum(r => (double?)r["pageviews"] ?? 0),
                ["ga:bounces"] = bounces, ["ga:bounceRate"] = sessions == 0 ? 0 : bounces * 100 / sessions,
            };
            var totals = new JObject();
            foreach (string metric in (request.Query["metrics"] ?? string.Empty).Split(','))
            {
                totals[metric] = values[metric].ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            }
            // Only totals are returned, with no rows or columnHeaders, even when dimensions are
            // asked for.
            return Reply.Json(new JObject { ["kind"] = "analytics#gaData", ["totalResults"] = rows.Count, ["totalsForAllResults"] = totals }.ToString());
        }

        static Reply SearchAnalytics(JToken user, string site, JObject query)
        {
            bool verified = ((JArray)user["sites"] ?? new JArray()).Any(s => (string)s["siteUrl"] == site && (string)s["permissionLevel"] != "siteUnverifiedUser");
            if (!verified)
            {
                return GoogleError(403, "User does not have sufficient permission for site '" + site + "'. See also: https://support.google.com/webmasters/answer/2451999.");
            }
            string from = (string)query["startDate"], to = (string)query["endDate"];
            var filters = (query["dimensionFilterGroups"] ?? new JArray()).SelectMany(g => g["filters"]).ToList();
            var rows = (user["searchAnalytics"]?[site] ?? new JArray())
                .Where(r => string.CompareOrdinal((string)r["date"], from) >= 0 && string.CompareOrdinal((string)r["date"], to) <= 0)
                .Where(r => filters.All(f => (string)f["dimension"] == "page"
                    ? PageKey((string)r["page"]) == PageKey((string)f["expression"])
                    : string.Equals((string)r[(string)f["dimension"]], (string)f["expression"], StringComparison.OrdinalIgnoreCase)));
            var dimensions = (query["dimensions"] ?? new JArray()).Select(d => (string)d).ToList();
            // Every group is returned, because rowLimit and startRow are not applied; Google
            // returns at most 1000 rows unless rowLimit says otherwise.
            var answer = new JArray(rows.GroupBy(r => string.Join("\n", dimensions.Select(d => (string)r[d]))).Select(g =>
            {
                double clicks = g.Sum(r => (double)r["clicks"]), impressions = g.Sum(r => (double)r["impressions"]);
                return new JObject
                {
                    ["keys"] = new JArray(dimensions.Select(d => (string)g.First()[d])), ["clicks"] = clicks, ["impressions"] = impressions,
                    ["ctr"] = impressions == 0 ? 0 : clicks / impressions,
                    ["position"] = impressions == 0 ? 0 : g.Sum(r => (double)r["position"] * (double)r["impressions"]) / impressions,
                };
            }));
            var result = new JObject();
            if (answer.Count > 0)
            {
                result["rows"] = answer;
            }
            result["responseAggregationType"] = dimensions.Contains("page") ? "byPage" : "byProperty";
            return Reply.Json(result.ToString());
        }

        static Reply GoogleError(int code, string message)
        {
            // Google's error bodies also carry an errors array of reasons; only code and message
            // are given here.
            return Reply.Json(new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } }.ToString(), code);
        }
    }
}
