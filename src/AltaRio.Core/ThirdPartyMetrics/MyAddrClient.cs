using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.ThirdPartyMetrics
{
    /// <summary>What My-Addr answers for a login: the account's Alexa and Whois API keys.</summary>
    public class MyAddrClientResponse
    {
        public bool Failed { get; set; }
        public string ErrorMessage { get; set; }
        public string AlexaKey { get; set; }
        public string WhoisKey { get; set; }
    }

    /// <summary>
    /// Retrieves a My-Addr account's API keys with its username and password, and asks its Alexa
    /// and Whois APIs about a domain with those keys.
    /// </summary>
    public static class MyAddrClient
    {
        public const string KeysUrl = "https://my-addr.com/api/get_keys";
        public const string AlexaUrl = "https://my-addr.com/api/alexa";
        public const string WhoisUrl = "https://my-addr.com/api/whois";

        /// <summary>What the API at url (AlexaUrl or WhoisUrl) knows of the domain; null with My-Addr's message.</summary>
        public static JObject Lookup(string url, string key, string domain, out string errorMessage)
        {
            ServiceAnswer answer = ServiceHttp.Get(url + "?key=" + WebUtility.UrlEncode(key ?? string.Empty) + "&domain=" + WebUtility.UrlEncode(domain));
            JObject json = JObject.Parse(answer.Body);
            errorMessage = (string)json["error"] ?? (answer.IsSuccess ? null : "My-Addr answered " + answer.Status);
            return errorMessage == null ? json : null;
        }

        public static MyAddrClientResponse GetKeys(string username, string password)
        {
            string form = ServiceHttp.Form(new Dictionary<string, string>
            {
                { "login", username },
                { "password", password },
            });
            ServiceAnswer answer = ServiceHttp.Post(KeysUrl, form, "application/x-www-form-urlencoded");
            JObject json = JObject.Parse(answer.Body);

            string error = (string)json["error"];
            if (!answer.IsSuccess || !string.IsNullOrEmpty(error))
            {
                return new MyAddrClientResponse { Failed = true, ErrorMessage = error ?? "My-Addr answered " + answer.Status };
            }

            return new MyAddrClientResponse
            {
                AlexaKey = (string)json["alexa_key"],
                WhoisKey = (string)json["whois_key"],
            };
        }
    }
}
