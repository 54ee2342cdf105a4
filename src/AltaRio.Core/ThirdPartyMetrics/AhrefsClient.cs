using System.Net;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.ThirdPartyMetrics
{
    /// <summary>The Ahrefs API (v2) with an OpenApp access token; every data request spends rows.</summary>
    public class AhrefsClient
    {
        public const string BaseUrl = "https://apiv2.ahrefs.com/";

        private readonly string _token;

        public AhrefsClient(string token)
        {
            _token = token ?? string.Empty;
        }

        /// <summary>Asks for the target's domain rating: true when the token is accepted.</summary>
        public bool Test(string target, out string errorMessage)
        {
            return Request("domain_rating", "target=" + WebUtility.UrlEncode(target) + "&mode=domain", out errorMessage) != null;
        }

        /// <summary>The rows left on the subscription, or 0 with Ahrefs' message on a refusal.</summary>
        public long SubscriptionInfo(out string errorMessage)
        {
            JObject json = Request("subscription_info", null, out errorMessage);
            return json == null ? 0 : (long)json["info"]["rows_left"];
        }

        /// <summary>One request "from" a table; null with Ahrefs' message on a refusal.</summary>
        public JObject Request(string from, string parameters, out string errorMessage)
        {
            string url = BaseUrl + "?token=" + WebUtility.UrlEncode(_token) + "&from=" + from + "&output=json"
                + (string.IsNullOrEmpty(parameters) ? string.Empty : "&" + parameters);
            ServiceAnswer answer = ServiceHttp.Get(url);
            JObject json = JObject.Parse(answer.Body);

            string error = (string)json["error"];
            if (!answer.IsSuccess || !string.IsNullOrEmpty(error))
            {
                errorMessage = error ?? "Ahrefs answered " + answer.Status;
                return null;
            }

            errorMessage = null;
            return json;
        }
    }
}
