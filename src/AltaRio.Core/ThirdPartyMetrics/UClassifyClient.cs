using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.ThirdPartyMetrics
{
    /// <summary>uClassify's public classifiers, read with a Read API key.</summary>
    public static class UClassifyClient
    {
        public const string BaseUrl = "https://api.uclassify.com/v1/uClassify/";

        /// <summary>Classifies the page at url with the Sentiment classifier: true when the key works.</summary>
        public static bool Test(string readKey, string url, out string errorMessage)
        {
            return ClassifyUrl(readKey, "Sentiment", url, out errorMessage) != null;
        }

        /// <summary>
        /// The class probabilities the classifier (uClassify's own by name, another user's as
        /// "user/name") gives the page at url, or null with uClassify's
        /// message on a refusal. Each call counts against the key's daily requests.
        /// </summary>
        public static Dictionary<string, double> ClassifyUrl(string readKey, string classifier, string url, out string errorMessage)
        {
            string path = string.Join("/", classifier.Split('/').Select(Uri.EscapeDataString));
            string address = (classifier.Contains("/") ? BaseUrl.Replace("uClassify/", string.Empty) : BaseUrl) + path + "/classify?readKey=" + WebUtility.UrlEncode(readKey ?? string.Empty)
                + "&url=" + WebUtility.UrlEncode(url);
            ServiceAnswer answer = ServiceHttp.Get(address);
            JToken json = JToken.Parse(answer.Body);
            if (!answer.IsSuccess)
            {
                errorMessage = (string)json["message"] ?? "uClassify answered " + answer.Status;
                return null;
            }

            errorMessage = null;
            var classes = new Dictionary<string, double>();
            foreach (JProperty item in ((JObject)json).Properties())
            {
                classes[item.Name] = (double)item.Value;
            }
            return classes;
        }
    }
}
