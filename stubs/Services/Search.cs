// Stand-in for the search engines and page services of the profiling run: Google web search
// (www.google.com/search: site:, -site:, quoted phrases, filter=0) over the page corpus of the
// "search" entry, Bing's linkfromdomain: search (www.bing.com, "bing" entry), the Wayback Machine's
// CDX API (web.archive.org, "wayback" snapshots), Safe Browsing v4 threatMatches:find
// (safebrowsing.googleapis.com, "safebrowsing" keys and threat list), the Mobile-Friendly Test
// (searchconsole.googleapis.com) and PageSpeed v5 (called from the www.googleapis.com handler),
// which fetch the page themselves, and the share counts of Facebook's Graph API and Pinterest
// ("shares"). URLs are compared as host and path, without scheme, port or trailing slash.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace AltaRio.Services
{
    public static partial class Program
    {
        /// <summary>host/path of an address, lower case, without scheme, port or trailing slash.</summary>
        static string PageKey(string url)
        {
            url = Regex.Replace(url.Trim(), "^[a-z]+://", string.Empty, RegexOptions.IgnoreCase);
            int slash = url.IndexOf('/');
            string host = slash < 0 ? url : url.Substring(0, slash);
            string path = slash < 0 ? string.Empty : url.Substring(slash);
            return (Regex.Replace(host, ":\\d+$", string.Empty) + path.Split('?', '#')[0]).TrimEnd('/').ToLowerInvariant();
        }

        static bool UnderSite(string pageKey, string site)
        {
            string key = PageKey(site);
            string host = pageKey.Split('/')[0];
            return pageKey == key || pageKey.StartsWith(key + "/") || (!key.Contains("/") && host.EndsWith("." + key));
        }

        static string PlainWords(string text)
        {
            return Regex.Replace(Regex.Replace(text.ToLowerInvariant(), "[^\\p{L}\\p{N}]+", " "), "\\s+", " ").Trim();
        }

        [Host("www.google.com")]
        static Reply GoogleSearch(Request request)
        {
            if (request.Path != "/search")
            {
                return Reply.Text("<html><head><title>Error 404 (Not Found)</title></head></html>", "text/html", 404);
            }
            string q = request.Query["q"] ?? string.Empty;
            var phrases = Regex.Matches(q, "\"([^\"]*)\"").Cast<Match>().Select(m => PlainWords(m.Groups[1].Value)).ToList();
            string rest = Regex.Replace(q, "\"[^\"]*\"", " ");
            // Unquoted words other than site: and -site: terms filter nothing here, so a page
            // needs only to meet those operators and the quoted phrases, whereas Google also
            // matches plain words.
            var terms = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var sites = terms.Where(t => t.StartsWith("site:")).Select(t => t.Substring(5)).ToList();
            var notSites = terms.Where(t => t.StartsWith("-site:")).Select(t => t.Substring(6)).ToList();

            var found = Data["search"]["pages"].Where(page =>
            {
                string key = PageKey((string)page["url"]);
                string text = " " + PlainWords((string)page["title"] + " " + (string)page["text"]) + " ";
                return sites.All(s => UnderSite(key, s)) && !notSites.Any(s => UnderSite(key, s))
                    && phrases.All(p => text.Contains(" " + p + " "));
            }).ToList();
            int omitted = 0;
            if (request.Query["filter"] != "0")
            {
                var shown = found.GroupBy(page => PlainWords((string)page["text"])).Select(group => group.First()).ToList();
                omitted = found.Count - shown.Count;
                found = shown;
            }

            var html = new StringBuilder("<html><head><title>" + WebUtility.HtmlEncode(q) + " - Google Search</title></head><body>");
            if (found.Count == 0)
            {
                html.Append("<p>Your search - <b>" + WebUtility.HtmlEncode(q) + "</b> - did not match any documents.</p>");
            }
            else
            {
                html.Append("<div id=\"result-stats\">" + (found.Count == 1 ? "1 result" : "About " + found.Count.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + " results") + "</div>");
            }
            int num = int.TryParse(request.Query["num"], out int n) ? n : 10;
            // Pages keep their order in services.json, with none of Google's relevance ranking,
            // and a start parameter for later pages is ignored.
            foreach (var page in found.Take(num))
            {
                html.Append("<div class=\"g\"><a href=\"" + WebUtility.HtmlEncode((string)page["url"]) + "\"><h3>" + WebUtility.HtmlEncode((string)page["title"]) + "</h3></a></div>");
            }
            if (omitted > 0)
            {
                html.Append("<p id=\"ofr\">In order to show you the most relevant results, we have omitted some entries very similar to the " + found.Count + " already displayed.</p>");
            }
            return Reply.Text(html.Append("</body></html>").ToString(), "text/html");
        }

        [Host("www.bing.com")]
        static Reply BingSearch(Request request)
        {
            string q = request.Query["q"] ?? string.Empty;
            var from = Regex.Match(q, "^linkfromdomain:(\\S+)$");
            // Only a query that is exactly linkfromdomain:<domain> finds anything; any other
            // query, even one with added words, gives no results, unlike Bing.
            var links = from.Success ? (JArray)Data["bing"]["outLinks"][PageKey(from.Groups[1].Value)] ?? new JArray() : new JArray();
            var html = new StringBuilder("<html><head><title>" + WebUtility.HtmlEncode(q) + " - Bing</title></head><body><ol id=\"b_results\">");
            if (links.Count == 0)
            {
                html.Append("<li class=\"b_no\"><h1>There are no results for <strong>" + WebUtility.HtmlEncode(q) + "</strong></h1></li>");
            }
            else
            {
                html.Append("<span class=\"sb_count\">" + links.Count.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + " results</span>");
            }
            foreach (var link in links.Take(50))
            {
                html.Append("<li class=\"b_algo\"><h2><a href=\"" + WebUtility.HtmlEncode((string)link) + "\">" + WebUtility.HtmlEncode((string)link) + "</a></h2></li>");
            }
            return Reply.Text(html.Append("</ol></body></html>").ToString(), "text/html");
        }

        [Host("web.archive.org")]
        static Reply Wayback(Request request)
        {
            if (request.Path != "/cdx/search/cdx")
            {
                return Reply.Text("Not Found", status: 404);
            }
            string url = request.Query["url"] ?? string.Empty;
            var fields = (request.Query["fl"] ?? "timestamp,original,statuscode").Split(',');
            var rows = ((JObject)Data["wayback"]).Properties()
                .Where(p => request.Query["matchType"] == "domain" ? UnderSite(p.Name, url) : p.Name == PageKey(url))
                .SelectMany(p => p.Value.Select(stamp => new JObject { ["timestamp"] = stamp, ["original"] = "http://" + p.Name + "/", ["statuscode"] = "200" }))
                .OrderBy(row => (string)row["timestamp"]).ToList();
            var json = new JArray();
            if (rows.Count > 0)
            {
                json.Add(new JArray(fields));
                rows.ForEach(row => json.Add(new JArray(fields.Select(f => row[f]))));
            }
            // The reply is always a JSON array of arrays with the header row first, while the real
            // CDX server answers in space-separated text unless output=json is asked for.
            return Reply.Json(json.ToString());
        }

        static Reply ApiKeyError(string key, JToken keys)
        {
            if (string.IsNullOrEmpty(key))
            {
                return GoogleError(403, "The request is missing a valid API key.");
            }
            return keys.Any(k => (string)k == key) ? null : GoogleError(400, "API key not valid. Please pass a valid API key.");
        }

        [Host("safebrowsing.googleapis.com")]
        static Reply SafeBrowsing(Request request)
        {
            var refused = ApiKeyError(request.Query["key"], Data["safebrowsing"]["keys"]);
            if (refused != null || request.Path != "/v4/threatMatches:find")
            {
                return refused ?? GoogleError(404, "Not Found");
            }
            var info = JObject.Parse(request.Body)["threatInfo"];
            var types = info["threatTypes"].Select(t => (string)t).ToList();
            var matches = new JArray();
            foreach (var entry in info["threatEntries"])
            {
                string key = PageKey((string)entry["url"]);
                // The request's platformTypes and threatEntryTypes are not checked, and each match
                // reports ANY_PLATFORM and a fixed 300s cacheDuration, whereas Safe Browsing
                // matches only the platforms asked for.
                foreach (var threat in Data["safebrowsing"]["threats"].Where(t => types.Contains((string)t["threatType"]) && UnderSite(key, (string)t["url"])))
                {
                    matches.Add(new JObject
                    {
                        ["threatType"] = threat["threatType"], ["platformType"] = "ANY_PLATFORM", ["threatEntryType"] = "URL",
                        ["threat"] = new JObject { ["url"] = entry["url"] }, ["cacheDuration"] = "300s",
                    });
                }
            }
            return Reply.Json(matches.Count == 0 ? "{}" : new JObject { ["matches"] = matches }.ToString());
        }

        /// <summary>The page as a browser would load it and how long that took; null when it cannot be loaded.</summary>
        static string LoadPage(string url, out double milliseconds)
        {
            var watch = Stopwatch.StartNew();
            try
            {
                using (var web = new WebClient { Proxy = null, Encoding = Encoding.UTF8 })
                {
                    string html = web.DownloadString(url);
                    milliseconds = watch.Elapsed.TotalMilliseconds;
                    return html;
                }
            }
            catch (Exception e) when (e is WebException || e is ArgumentException || e is NotSupportedException)
            {
                milliseconds = 0;
                return null;
            }
        }

        /// <summary>PageSpeed v5: loads the page, then simulates the device's network to score its size and time.</summary>
        static Reply PageSpeed(Request request)
        {
            var refused = ApiKeyError(request.Query["key"], Data["google"]["apiKeys"]);
            if (refused != null || request.Path != "/pagespeedonline/v5/runPagespeed")
            {
                return refused ?? GoogleError(404, "Not Found");
            }
            string url = request.Query["url"];
            string html = LoadPage(url, out double ms);
            if (html == null)
            {
                return GoogleError(500, "Lighthouse returned error: FAILED_DOCUMENT_REQUEST. Lighthouse was unable to reliably load the page you requested.");
            }
            bool mobile = request.Query["strategy"] == "mobile";
            long bytes = Encoding.UTF8.GetByteCount(html);
            // Unlike PageSpeed, which runs Lighthouse in a browser, time and score come only from
            // one download's duration and byte count: a 100 ms, 50,000-byte desktop load gives 100
            // + 120 + 40 = 260 ms and 1.2 − 0.052, clamped to a score of 1.
            double interactive = ms * (mobile ? 4 : 1) + (mobile ? 150 : 40) * 3 + bytes / (mobile ? 200.0 : 1250.0);
            double score = Math.Round(Math.Max(0, Math.Min(1, 1.2 - interactive / 5000)), 2);
            var answer = new JObject
            {
                ["id"] = url,
                ["lighthouseResult"] = new JObject
                {
                    ["requestedUrl"] = url, ["finalUrl"] = url,
                    ["configSettings"] = new JObject { ["formFactor"] = mobile ? "mobile" : "desktop" },
                    ["categories"] = new JObject { ["performance"] = new JObject { ["id"] = "performance", ["score"] = score } },
                    ["audits"] = new JObject
                    {
                        ["interactive"] = new JObject { ["numericValue"] = Math.Round(interactive, 1) },
                        ["total-byte-weight"] = new JObject { ["numericValue"] = bytes },
                    },
                },
            };
            return Reply.Json(answer.ToString());
        }

        [Host("searchconsole.googleapis.com")]
        static Reply MobileFriendlyTest(Request request)
        {
            var refused = ApiKeyError(request.Query["key"], Data["google"]["apiKeys"]);
            if (refused != null || request.Path != "/v1/urlTestingTools/mobileFriendlyTest:run")
            {
                return refused ?? GoogleError(404, "Not Found");
            }
            string html = LoadPage((string)JObject.Parse(request.Body)["url"], out double ms);
            if (html == null)
            {
                return Reply.Json(new JObject { ["testStatus"] = new JObject { ["status"] = "PAGE_UNREACHABLE", ["details"] = "Page is unreachable" } }.ToString());
            }
            var issues = new JArray();
            // Only the viewport tag is tested, so the Mobile-Friendly Test's other issues, such as
            // small text or close tap targets, are never reported.
            var viewport = Regex.Match(html, "<meta[^>]+name=[\"']viewport[\"'][^>]*>", RegexOptions.IgnoreCase);
            if (!viewport.Success)
            {
                issues.Add(new JObject { ["rule"] = "CONFIGURE_VIEWPORT" });
            }
            else if (Regex.IsMatch(viewport.Value, "width=\\d", RegexOptions.IgnoreCase))
            {
                issues.Add(new JObject { ["rule"] = "FIXED_WIDTH_VIEWPORT" });
            }
            var answer = new JObject
            {
                ["testStatus"] = new JObject { ["status"] = "COMPLETE" },
                ["mobileFriendliness"] = issues.Count == 0 ? "MOBILE_FRIENDLY" : "NOT_MOBILE_FRIENDLY",
            };
            if (issues.Count > 0)
            {
                answer["mobileFriendlyIssues"] = issues;
            }
            return Reply.Json(answer.ToString());
        }

        [Host("graph.facebook.com")]
        static Reply FacebookGraph(Request request)
        {
            string id = request.Query["id"] ?? string.Empty;
            // No access token is needed and a fields parameter is ignored, so the four engagement
            // counts and the id always come back, whereas the Graph API refuses such a request
            // without a token.
            var counts = Data["shares"][PageKey(id)]?["facebook"];
            var engagement = new JObject();
            foreach (var name in new[] { "reaction_count", "comment_count", "share_count", "comment_plugin_count" })
            {
                engagement[name] = (int?)counts?[name] ?? 0;
            }
            return Reply.Json(new JObject { ["engagement"] = engagement, ["id"] = id }.ToString());
        }

        [Host("api.pinterest.com")]
        static Reply PinterestCount(Request request)
        {
            string url = request.Query["url"] ?? string.Empty;
            string json = new JObject { ["url"] = url, ["count"] = (int?)Data["shares"][PageKey(url)]?["pinterest"] ?? 0 }.ToString(Newtonsoft.Json.Formatting.None);
            string callback = request.Query["callback"];
            return string.IsNullOrEmpty(callback) ? Reply.Json(json) : Reply.Text(callback + "(" + json + ")", "application/javascript");
        }
    }
}
