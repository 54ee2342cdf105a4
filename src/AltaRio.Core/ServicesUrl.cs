using System;

namespace AltaRio.Core
{
    /// <summary>
    /// Points every outside request at this machine when ALTARIO_SERVICES_URL is set:
    /// https://host/path?query becomes $ALTARIO_SERVICES_URL/host/path?query.
    /// The crawl of the user's own URLs never goes through here.
    /// </summary>
    public static class ServicesUrl
    {
        public const string Variable = "ALTARIO_SERVICES_URL";

        public static string Rewrite(string url)
        {
            string services = Environment.GetEnvironmentVariable(Variable);
            if (string.IsNullOrEmpty(services))
            {
                return url;
            }

            var uri = new Uri(url);
            return services.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery;
        }
    }
}
