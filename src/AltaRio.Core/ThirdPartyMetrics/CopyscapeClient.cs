using System.Net;
using System.Xml.Linq;

namespace AltaRio.Core.ThirdPartyMetrics
{
    /// <summary>Copyscape Premium's API, with the account's username and API key.</summary>
    public class CopyscapeClient
    {
        public const string BaseUrl = "https://www.copyscape.com/api/";

        private readonly string _username;
        private readonly string _apiKey;

        public CopyscapeClient(string username, string apiKey)
        {
            _username = username ?? string.Empty;
            _apiKey = apiKey ?? string.Empty;
        }

        /// <summary>The searches left on the account, or 0 with Copyscape's message on a refusal.</summary>
        public int SubscriptionInfo(out string errorMessage)
        {
            XElement response = Request("balance", null, out errorMessage);
            return response == null ? 0 : (int)response.Element("total");
        }

        /// <summary>One operation; the answer's root element, or null with Copyscape's error text.</summary>
        public XElement Request(string operation, string parameters, out string errorMessage)
        {
            string url = BaseUrl + "?u=" + WebUtility.UrlEncode(_username) + "&k=" + WebUtility.UrlEncode(_apiKey) + "&o=" + operation
                + (string.IsNullOrEmpty(parameters) ? string.Empty : "&" + parameters);
            ServiceAnswer answer = ServiceHttp.Get(url);
            XElement response = XElement.Parse(answer.Body);

            string error = (string)response.Element("error");
            if (!answer.IsSuccess || !string.IsNullOrEmpty(error))
            {
                errorMessage = error ?? "Copyscape answered " + answer.Status;
                return null;
            }

            errorMessage = null;
            return response;
        }
    }
}
