// Stand-in for the third-party services of the accounts window: My-Addr (an account's Alexa and
// Whois API keys), the Moz Links API v2 (lsapi.seomoz.com), Majestic's command API
// (enterprise.majesticseo.com/api_command, XML), the Ahrefs API v2 (apiv2.ahrefs.com), Copyscape
// Premium's API (www.copyscape.com/api/, XML) and uClassify's classifiers (api.uclassify.com).
// Accounts, keys, tokens and credits are the "myaddr", "moz", "majestic", "ahrefs", "copyscape"
// and "uclassify" entries of services.json; wrong credentials get each service's own refusal and
// requests that cost credits spend them.
using System;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AltaRio.Services
{
    public static partial class Program
    {
        static readonly object CreditsLock = new object();

        [Host("my-addr.com")]
        static Reply MyAddr(Request request)
        {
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
                default:
                    return Reply.Json(new { name = "NotFound", status = 404, message = "No endpoint " + request.Path }, 404);
            }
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

            JToken account = Data["majestic"]["tokens"].FirstOrDefault(t => (string)t["token"] == parameters["accesstoken"]);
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
                default:
                    return MajesticResult("UnknownCommand", "Unknown command " + parameters["cmd"] + ".", null);
            }
        }

        static Reply MajesticResult(string code, string message, string globalVars)
        {
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Result Code=\"" + code + "\" ErrorMessage=\"" + SecurityElement.Escape(message)
                + "\" FullError=\"\"><GlobalVars " + (globalVars ?? string.Empty) + "/><DataTables Count=\"0\"/></Result>";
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

            lock (CreditsLock)
            {
                switch (request.Query["from"])
                {
                    case "subscription_info":
                        return Reply.Json(new { info = new { rows_left = (long)account["rowsLeft"], rows_limit = (long)account["rowsLimit"], subscription = (string)account["subscription"] } });
                    case "domain_rating":
                        if ((long)account["rowsLeft"] < 1)
                        {
                            return Reply.Json(new { error = "Rows limit exceeded" }, 403);
                        }
                        account["rowsLeft"] = (long)account["rowsLeft"] - 1;
                        JToken domain = Data["ahrefs"]["domains"][AhrefsDomain(request.Query["target"])];
                        return Reply.Json(new { domain = new { domain_rating = (int?)domain?["domainRating"] ?? 0, ahrefs_top = (long?)domain?["ahrefsTop"] ?? 0 } });
                    default:
                        return Reply.Json(new { error = "Unknown table " + request.Query["from"] }, 400);
                }
            }
        }

        /// <summary>The host name of a target (a domain or a URL), without "www.".</summary>
        static string AhrefsDomain(string target)
        {
            string host = (target ?? string.Empty).Trim().ToLowerInvariant();
            int scheme = host.IndexOf("://", StringComparison.Ordinal);
            host = scheme >= 0 ? host.Substring(scheme + 3) : host;
            host = host.Split('/')[0];
            return host.StartsWith("www.") ? host.Substring(4) : host;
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

        static Reply CopyscapeResponse(string inner)
        {
            return Reply.Text("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<response>" + inner + "</response>", "text/xml");
        }

        [Host("api.uclassify.com")]
        static Reply UClassify(Request request)
        {
            string[] path = request.Path.Trim('/').Split('/');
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
                text = (string)Data["uclassify"]["pages"][request.Query["url"] ?? string.Empty];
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
            string[] words = text.ToLowerInvariant().Split(" \t\r\n.,;:!?\"'()".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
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
