// Stand-in for the third-party services of the accounts window and the profiling run: My-Addr (an
// account's Alexa and Whois API keys, and its Alexa and Whois APIs), the Moz Links API v2
// (lsapi.seomoz.com), Majestic's command API (enterprise.majesticseo.com/api_command, XML), the
// Ahrefs API v2 (apiv2.ahrefs.com), Copyscape Premium's API (www.copyscape.com/api/, XML, searching
// its corpus) and uClassify's classifiers (api.uclassify.com, word lists).
// Accounts, keys, tokens, credits and what each service knows about domains ("domains", by host)
// and URLs ("urls", by host and path) are the "myaddr", "moz", "majestic", "ahrefs", "copyscape"
// and "uclassify" entries of services.json; wrong credentials get each service's own refusal,
// unknown items its own "no data" answer, and requests that cost credits spend them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace AltaRio.Services
{
    public static partial class Program
    {
        static readonly object CreditsLock = new object();

        [Host("my-addr.com")]
        static Reply MyAddr(Request request)
        {
            if (request.Path == "/api/alexa" || request.Path == "/api/whois")
            {
                return MyAddrLookup(request.Path.Substring(5), request.Query["key"], request.Query["domain"]);
            }
            if (request.Path != "/api/get_keys")
            {
                return Reply.Json(new { error = "Unknown method" }, 404);
            }

            var form = request.Form;
            JToken account = Data["myaddr"]["accounts"].FirstOrDefault(a => (string)a["login"] == form["login"] && (string)a["password"] == form["password"]);
            if (account == null)
            {
                return Reply.Json(new { error = "Wrong login or password" }, 403);
            }
            return Reply.Json(new { alexa_key = (string)account["alexaKey"], whois_key = (string)account["whoisKey"] });
        }

        /// <summary>My-Addr's Alexa or Whois API: one credit a lookup with the account's key of that kind.</summary>
        static Reply MyAddrLookup(string kind, string key, string domain)
        {
            JToken account = Data["myaddr"]["accounts"].FirstOrDefault(a => (string)a[kind + "Key"] == key);
            if (account == null)
            {
                return Reply.Json(new { error = "Invalid API key" }, 403);
            }
            lock (CreditsLock)
            {
                if ((int)account["credits"] < 1)
                {
                    return Reply.Json(new { error = "Not enough credits" }, 402);
                }
                account["credits"] = (int)account["credits"] - 1;
            }
            JToken known = Data["myaddr"][kind][TargetKey(domain)];
            return known != null ? Reply.Json(known.ToString()) : Reply.Json(new { error = kind == "whois" ? "No match for domain " + domain : "No Alexa data for " + domain }, 404);
        }

        /// <summary>What a service's data knows of a target: its "urls" entry (host and path) or its "domains" entry (host).</summary>
        static JToken Known(string service, string target)
        {
            string key = TargetKey(target);
            return Data[service][key.Contains("/") ? "urls" : "domains"]?[key];
        }

        /// <summary>A domain or URL as host[/path]: lower case, without scheme, port, "www." or trailing "/".</summary>
        static string TargetKey(string target)
        {
            string key = (target ?? string.Empty).Trim().ToLowerInvariant();
            int scheme = key.IndexOf("://", StringComparison.Ordinal);
            key = scheme >= 0 ? key.Substring(scheme + 3) : key;
            int slash = key.IndexOf('/');
            string host = (slash >= 0 ? key.Substring(0, slash) : key).Split(':')[0];
            host = host.StartsWith("www.") ? host.Substring(4) : host;
            return host + (slash >= 0 ? key.Substring(slash).Split('?', '#')[0].TrimEnd('/') : string.Empty);
        }

        /// <summary>The text of the page at url (fetched as the real services do), or null when it cannot be had.</summary>
        static string PageText(string url)
        {
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8, Proxy = null })
                {
                    string html = Regex.Replace(client.DownloadString(url), "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", " "));
                }
            }
            catch (Exception exc) when (exc is WebException || exc is ArgumentException || exc is NotSupportedException)
            {
                return null;
            }
        }

        static string[] Words(string text)
        {
            return text.ToLowerInvariant().Split(" \t\r\n.,;:!?\"'()".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        [Host("lsapi.seomoz.com")]
        static Reply Moz(Request request)
        {
            string[] credentials = BasicCredentials(request);
            JToken account = credentials == null ? null : Data["moz"]["accounts"]
                .FirstOrDefault(a => (string)a["accessId"] == credentials[0] && (string)a["secretKey"] == credentials[1]);
            if (account == null)
            {
                return Reply.Json(new { name = "Unauthorized", status = 401, message = "Permission denied: Your authentication failed. Check your access id and secret key." }, 401);
            }

            switch (request.Path)
            {
                case "/v2/usage_data":
                    return Reply.Json(new { rows_consumed = (int)account["rowsConsumed"], rows_limit = (int)account["rowsLimit"], plan = (string)account["plan"] });
                case "/v2/url_metrics":
                    var targets = JObject.Parse(request.Body)["targets"].Select(t => (string)t).ToList();
                    lock (CreditsLock)
                    {
                        if ((int)account["rowsConsumed"] + targets.Count > (int)account["rowsLimit"])
                        {
                            return Reply.Json(new { name = "TooManyRequests", status = 429, message = "You have used all the rows of your plan." }, 429);
                        }
                        account["rowsConsumed"] = (int)account["rowsConsumed"] + targets.Count;
                    }
                    return Reply.Json(new JObject { ["results"] = new JArray(targets.Select(MozMetrics)) }.ToString());
                default:
                    return Reply.Json(new { name = "NotFound", status = 404, message = "No endpoint " + request.Path }, 404);
            }
        }

        /// <summary>A target's metrics: zero for what Moz does not know, the host's, then the URL's own.</summary>
        static JObject MozMetrics(string target)
        {
            var metrics = new JObject { ["page"] = target };
            foreach (string field in new[] { "domain_authority", "page_authority", "spam_score", "root_domains_to_root_domain", "external_pages_to_root_domain", "root_domains_to_page", "external_pages_to_page" })
            {
                metrics[field] = 0;
            }
            string key = TargetKey(target);
            metrics.Merge(Data["moz"]["domains"][key.Split('/')[0]]);
            if (key.Contains("/"))
            {
                metrics.Merge(Data["moz"]["urls"][key]);
            }
            return metrics;
        }

        static string[] BasicCredentials(Request request)
        {
            string header = request.Raw?.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic "))
            {
                return null;
            }
            string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2);
            return parts.Length == 2 ? parts : null;
        }

        [Host("enterprise.majesticseo.com")]
        static Reply Majestic(Request request)
        {
            if (request.Path != "/api_command")
            {
                return Reply.Text("Not found", status: 404);
            }

            var parameters = request.Form;
            parameters.Add(request.Query);
            if (!Data["majestic"]["apps"].Any(a => (string)a == parameters["app_api_key"]))
            {
                return MajesticResult("InvalidAPIKey", "The application's API key is not valid.", null);
            }

            // Without an access token a command runs on the application's own (free) units.
            JToken account = parameters["accesstoken"] == null ? Data["majestic"]["free"]
                : Data["majestic"]["tokens"].FirstOrDefault(t => (string)t["token"] == parameters["accesstoken"]);
            if (account == null)
            {
                return MajesticResult("InvalidAccessToken", "The access token is not valid or has been revoked.", null);
            }

            switch (parameters["cmd"])
            {
                case "GetSubscriptionInfo":
                    lock (CreditsLock)
                    {
                        return MajesticResult("OK", string.Empty, "TotalIndexItemInfoResUnits=\"" + (long)account["indexItemInfoResUnits"] + "\"");
                    }
                case "GetIndexItemInfo":
                    int items = int.Parse(parameters["items"] ?? "0");
                    lock (CreditsLock)
                    {
                        if ((long)account["indexItemInfoResUnits"] < items)
                        {
                            return MajesticResult("InsufficientIndexItemInfoResUnits", "Not enough index item info units left.", null);
                        }
                        account["indexItemInfoResUnits"] = (long)account["indexItemInfoResUnits"] - items;
                    }
                    return MajesticResult("OK", string.Empty, null, MajesticItems(Enumerable.Range(0, items).Select(i => parameters["item" + i]).ToList()));
                default:
                    return MajesticResult("UnknownCommand", "Unknown command " + parameters["cmd"] + ".", null);
            }
        }

        static readonly string[] MajesticFields = { "CitationFlow", "TrustFlow", "ExtBackLinks", "RefDomains", "RefIPs", "RefSubNets", "RefDomainsEDU", "RefDomainsGOV", "IndexedURLs" };

        /// <summary>The Results table: each item's figures (zero when unknown) and its three top topics.</summary>
        static string MajesticItems(List<string> items)
        {
            var table = new StringBuilder("<DataTable Name=\"Results\" RowsCount=\"" + items.Count + "\" Headers=\"ItemNum|Item|ResultCode|Status|"
                + string.Join("|", MajesticFields) + "|TopicalTrustFlow_Topic_0|TopicalTrustFlow_Value_0|TopicalTrustFlow_Topic_1|TopicalTrustFlow_Value_1|TopicalTrustFlow_Topic_2|TopicalTrustFlow_Value_2\">");
            for (int i = 0; i < items.Count; i++)
            {
                JToken known = Known("majestic", items[i]);
                var topics = ((JObject)known?["topics"])?.Properties().OrderByDescending(t => (int)t.Value).ToList() ?? new List<JProperty>();
                var values = new List<string> { i.ToString(), items[i], "OK", known == null ? "NotFound" : "Found" };
                values.AddRange(MajesticFields.Select(field => ((long?)known?[field] ?? 0).ToString()));
                for (int t = 0; t < 3; t++)
                {
                    values.Add(t < topics.Count ? topics[t].Name : string.Empty);
                    values.Add(t < topics.Count ? topics[t].Value.ToString() : string.Empty);
                }
                table.Append("<Row>" + SecurityElement.Escape(string.Join("|", values)) + "</Row>");
            }
            return table.Append("</DataTable>").ToString();
        }

        static Reply MajesticResult(string code, string message, string globalVars, string table = null)
        {
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Result Code=\"" + code + "\" ErrorMessage=\"" + SecurityElement.Escape(message)
                + "\" FullError=\"\"><GlobalVars " + (globalVars ?? string.Empty) + "/><DataTables Count=\"" + (table == null ? 0 : 1) + "\">" + table + "</DataTables></Result>";
            return Reply.Text(xml, "text/xml");
        }

        [Host("apiv2.ahrefs.com")]
        static Reply Ahrefs(Request request)
        {
            JToken account = Data["ahrefs"]["tokens"].FirstOrDefault(t => (string)t["token"] == request.Query["token"]);
            if (account == null)
            {
                return Reply.Json(new { error = "Invalid token" }, 403);
            }

            string from = request.Query["from"];
            lock (CreditsLock)
            {
                if (from == "subscription_info")
                {
                    return Reply.Json(new { info = new { rows_left = (long)account["rowsLeft"], rows_limit = (long)account["rowsLimit"], subscription = (string)account["subscription"] } });
                }
                if (from != "domain_rating" && from != "ahrefs_rank" && from != "metrics_extended")
                {
                    return Reply.Json(new { error = "Unknown table " + from }, 400);
                }
                if ((long)account["rowsLeft"] < 1)
                {
                    return Reply.Json(new { error = "Rows limit exceeded" }, 403);
                }
                account["rowsLeft"] = (long)account["rowsLeft"] - 1;
            }

            string key = TargetKey(request.Query["target"]);
            string host = key.Split('/')[0];
            JToken domain = Data["ahrefs"]["domains"][host];
            switch (from)
            {
                case "domain_rating":
                    return Reply.Json(new { domain = new { domain_rating = (int?)domain?["domainRating"] ?? 0, ahrefs_top = (long?)domain?["ahrefsTop"] ?? 0 } });
                case "ahrefs_rank":
                    return Reply.Json(new { pages = new[] { new { url = request.Query["target"], ahrefs_rank = (int?)Data["ahrefs"]["urls"][key]?["urlRating"] ?? 0 } } });
                default:
                    // exact: the URL's own links; domain: the host's; subdomains: the host's and its subdomains';
                    // a target with a scheme counts the links to that scheme's pages where the data splits them.
                    var entries = request.Query["mode"] == "exact" ? new[] { Data["ahrefs"]["urls"][key] }
                        : request.Query["mode"] == "domain" ? new[] { domain }
                        : ((JObject)Data["ahrefs"]["domains"]).Properties().Where(p => p.Name == host || p.Name.EndsWith("." + host)).Select(p => p.Value).ToArray();
                    string scheme = (request.Query["target"] ?? string.Empty).Split(new[] { "://" }, StringSplitOptions.None).Reverse().Skip(1).FirstOrDefault();
                    entries = entries.Select(e => scheme != null && e?[scheme] != null ? e[scheme] : e).ToArray();
                    var metrics = new JObject();
                    foreach (string field in new[] { "backlinks", "refdomains", "dofollow", "nofollow", "edu", "gov" })
                    {
                        metrics[field] = entries.Sum(e => (long?)e?[field] ?? 0);
                    }
                    return Reply.Json(new JObject { ["metrics"] = metrics }.ToString());
            }
        }

        [Host("www.copyscape.com")]
        static Reply Copyscape(Request request)
        {
            if (request.Path != "/api/" && request.Path != "/api")
            {
                return Reply.Text("Not found", status: 404);
            }

            JToken account = Data["copyscape"]["accounts"].FirstOrDefault(a => (string)a["username"] == request.Query["u"] && (string)a["key"] == request.Query["k"]);
            if (account == null)
            {
                return CopyscapeResponse("<error>Username or API key is incorrect</error>");
            }

            if (request.Query["o"] == "csearch")
            {
                return CopyscapeSearch(account, request.Query["q"]);
            }

            lock (CreditsLock)
            {
                switch (request.Query["o"])
                {
                    case "balance":
                        decimal balance = (decimal)account["balance"];
                        int searches = (int)Math.Floor(balance / (decimal)Data["copyscape"]["searchCost"]);
                        return CopyscapeResponse("<value>" + balance.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "</value><total>" + searches
                            + "</total><today>" + (int)account["today"] + "</today>");
                    default:
                        return CopyscapeResponse("<error>Unknown operation " + SecurityElement.Escape(request.Query["o"] ?? string.Empty) + "</error>");
                }
            }
        }

        /// <summary>A URL search: the corpus pages sharing five-word runs with the page, closest first; one search's cost.</summary>
        static Reply CopyscapeSearch(JToken account, string url)
        {
            string text = PageText(url);
            if (text == null)
            {
                return CopyscapeResponse("<error>Unable to fetch the URL " + SecurityElement.Escape(url ?? string.Empty) + "</error>");
            }
            lock (CreditsLock)
            {
                decimal cost = (decimal)Data["copyscape"]["searchCost"];
                if ((decimal)account["balance"] < cost)
                {
                    return CopyscapeResponse("<error>You do not have enough credit to perform this search</error>");
                }
                account["balance"] = (decimal)account["balance"] - cost;
                account["today"] = (int)account["today"] + 1;
            }

            string[] words = Words(text);
            var runs = new HashSet<string>(Enumerable.Range(0, Math.Max(0, words.Length - 4)).Select(i => string.Join(" ", words, i, 5)));
            var copies = Data["copyscape"]["corpus"].Where(page => (string)page["url"] != url)
                .Select(page => new { page, other = Words((string)page["text"]) })
                .Select(p => new { p.page, matched = Enumerable.Range(0, Math.Max(0, p.other.Length - 4)).Count(i => runs.Contains(string.Join(" ", p.other, i, 5))) })
                .Where(p => p.matched > 0).OrderByDescending(p => p.matched).ToList();
            var xml = new StringBuilder("<query>" + SecurityElement.Escape(url) + "</query><querywords>" + words.Length + "</querywords><count>" + copies.Count + "</count>");
            for (int i = 0; i < copies.Count; i++)
            {
                xml.Append("<result><index>" + (i + 1) + "</index><url>" + SecurityElement.Escape((string)copies[i].page["url"]) + "</url><title>"
                    + SecurityElement.Escape((string)copies[i].page["title"]) + "</title><minwordsmatched>" + (copies[i].matched + 4) + "</minwordsmatched></result>");
            }
            return CopyscapeResponse(xml.ToString());
        }

        static Reply CopyscapeResponse(string inner)
        {
            return Reply.Text("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<response>" + inner + "</response>", "text/xml");
        }

        [Host("api.uclassify.com")]
        static Reply UClassify(Request request)
        {
            string[] path = Uri.UnescapeDataString(request.Path).Trim('/').Split('/');
            if (path.Length != 4 || path[0] != "v1" || path[3] != "classify")
            {
                return Reply.Json(new { statusCode = 404, message = "Not found" }, 404);
            }

            JToken key = Data["uclassify"]["readKeys"].FirstOrDefault(k => (string)k["key"] == request.Query["readKey"]);
            if (key == null)
            {
                return Reply.Json(new { statusCode = 401, message = "Invalid read API key" }, 401);
            }

            JProperty classifier = ((JObject)Data["uclassify"]["classifiers"]).Properties()
                .FirstOrDefault(c => string.Equals(c.Name, path[1] + "/" + path[2], StringComparison.OrdinalIgnoreCase));
            if (classifier == null)
            {
                return Reply.Json(new { statusCode = 404, message = "Classifier " + path[1] + "/" + path[2] + " not found" }, 404);
            }

            string text = request.Query["text"];
            if (text == null)
            {
                text = (string)Data["uclassify"]["pages"][request.Query["url"] ?? string.Empty] ?? PageText(request.Query["url"]);
                if (text == null)
                {
                    return Reply.Json(new { statusCode = 400, message = "Could not download " + request.Query["url"] }, 400);
                }
            }

            lock (CreditsLock)
            {
                if ((int)key["requestsLeft"] < 1)
                {
                    return Reply.Json(new { statusCode = 429, message = "Daily request limit reached" }, 429);
                }
                key["requestsLeft"] = (int)key["requestsLeft"] - 1;
            }

            return Reply.Json(Classify((JObject)classifier.Value, text));
        }

        /// <summary>Scores the text against each class's word list: (matches + 1) / (all matches + classes).</summary>
        static JObject Classify(JObject classes, string text)
        {
            string[] words = Words(text);
            // Scores come from counting the text's words found in each class's list, not from
            // trained classifiers as on uClassify; three classes with 2, 0 and 1 matches give 3/6,
            // 1/6 and 2/6, that is 0.5, 0.16667 and 0.33333.
            var counts = classes.Properties().ToDictionary(c => c.Name, c => words.Count(w => c.Value.Any(v => (string)v == w)));
            int total = counts.Values.Sum();
            var result = new JObject();
            foreach (var count in counts)
            {
                result[count.Key] = Math.Round((count.Value + 1.0) / (total + counts.Count), 5);
            }
            return result;
        }
    }
}
