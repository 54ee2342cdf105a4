using System;
using System.Collections.Generic;
using System.Linq;
using AltaRio.Core.ThirdPartyMetrics.MajesticSeo;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// Majestic's fresh index data for the domain or URL: with an access token from the user's own
    /// subscription (basic or full), without one from the application's free throttled tier (basic).
    /// </summary>
    internal class MajesticCheck : ServiceCheck
    {
        public const string ApplicationKey = "YOUR_MAJESTIC_API_KEY";
        public const string Endpoint = "http://enterprise.majesticseo.com/api_command";
        public static readonly TimeSpan FreeInterval = TimeSpan.FromMilliseconds(500);

        private static readonly string[] Fields = { "CitationFlow", "TrustFlow", "ExtBackLinks", "RefDomains", "RefIPs", "RefSubNets", "RefDomainsEDU", "RefDomainsGOV", "IndexedURLs" };
        private static readonly string[] Titles = { "Citation Flow", "Trust Flow", "External Backlinks", "Referring Domains", "Referring IPs", "Referring Subnets", "Referring EDU Domains", "Referring GOV Domains", "Indexed URLs" };
        private static readonly Throttle FreeTier = new Throttle();
        private readonly bool _full;

        public MajesticCheck(bool domain, bool full)
            : base(domain, Titles.Take(full ? Titles.Length : 4).Select(title => "Majestic " + title).ToArray())
        {
            _full = full;
        }

        public override string Name => "Majestic";

        public override bool Enabled(DataCollectorSettings settings)
        {
            bool paid = !string.IsNullOrEmpty(settings.MajesticSEOAccessToken);
            return (IsDomain ? settings.DomainCheckMajesticSeo : settings.UrlCheckMajesticSeo) && _full == (paid && !settings.MajesticSeoBasic);
        }

        protected override void Fill(DataCollectorSettings settings, string target, Dictionary<string, object> values)
        {
            var row = Item(settings, target);
            string[] columns = IsDomain ? DomainColumns : UrlColumns;
            for (int i = 0; i < columns.Length; i++)
            {
                values[columns[i]] = long.Parse(row[Fields[i]]);
            }
        }

        /// <summary>GetIndexItemInfo's row for the target, on the token's subscription or the free tier.</summary>
        public static Dictionary<string, string> Item(DataCollectorSettings settings, string target)
        {
            var api = new APIService(ApplicationKey, Endpoint);
            var parameters = new Dictionary<string, string> { ["items"] = "1", ["item0"] = target, ["datasource"] = "fresh" };
            Response response;
            if (string.IsNullOrEmpty(settings.MajesticSEOAccessToken))
            {
                FreeTier.Wait(FreeInterval);
                response = api.ExecuteCommand("GetIndexItemInfo", parameters);
            }
            else
            {
                response = api.ExecuteOpenAppRequest("GetIndexItemInfo", parameters, settings.MajesticSEOAccessToken);
            }
            return Answer(response.GetTable("Results").FirstOrDefault(), response.IsOK() ? null : response.GetErrorMessage());
        }
    }
}
