using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.ThirdPartyMetrics
{
    /// <summary>The Moz Links API (v2): Basic authentication with the access id and secret key.</summary>
    public static class MozApi
    {
        public const string BaseUrl = "https://lsapi.seomoz.com/v2/";

        public class Client
        {
            private readonly string _accessId;
            private readonly string _secretKey;

            public Client(string accessId, string secretKey)
            {
                _accessId = accessId ?? string.Empty;
                _secretKey = secretKey ?? string.Empty;
            }

            /// <summary>
            /// Asks for the account's usage: true for a paid plan. A refusal gives false with Moz's
            /// message (an authentication failure says "Your authentication failed").
            /// </summary>
            public bool IsPaidAccount(out string errorMessage)
            {
                JObject json = Post("usage_data", new JObject(), out errorMessage);
                if (json == null)
                {
                    return false;
                }

                return !string.Equals((string)json["plan"], "free", StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>The url_metrics of one target (a domain or a URL); null with Moz's message on a refusal.</summary>
            public JObject UrlMetrics(string target, out string errorMessage)
            {
                JObject json = Post("url_metrics", new JObject { ["targets"] = new JArray(target) }, out errorMessage);
                return (JObject)json?["results"]?[0];
            }

            /// <summary>Posts a JSON body to an endpoint; null with Moz's message on a refusal.</summary>
            public JObject Post(string endpoint, JObject body, out string errorMessage)
            {
                string basic = Convert.ToBase64String(Encoding.UTF8.GetBytes(_accessId + ":" + _secretKey));
                ServiceAnswer answer = ServiceHttp.Post(BaseUrl + endpoint, body.ToString(), "application/json",
                    new Dictionary<string, string> { { "Authorization", "Basic " + basic } });

                JObject json = JObject.Parse(answer.Body);
                if (!answer.IsSuccess)
                {
                    errorMessage = (string)json["message"] ?? "Moz answered " + answer.Status;
                    return null;
                }

                errorMessage = null;
                return json;
            }
        }
    }
}
