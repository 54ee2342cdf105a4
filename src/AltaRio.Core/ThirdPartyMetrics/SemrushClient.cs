using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace AltaRio.Core.ThirdPartyMetrics
{
    /// <summary>SEMrush's Analytics API: a domain's ranks, in one database or in all of them.</summary>
    public static class SemrushClient
    {
        public const string BaseUrl = "https://api.semrush.com/";
        public const string Columns = "Db,Dn,Rk,Or,Ot,Oc,Ad,At,Ac";

        /// <summary>
        /// The domain's rows (values by column title) in database, or in every database when it is
        /// empty; null with SEMrush's "ERROR n :: ..." text (ERROR 50 :: NOTHING FOUND when unknown).
        /// </summary>
        public static List<Dictionary<string, string>> DomainRanks(string key, string domain, string database, out string errorMessage)
        {
            string url = BaseUrl + "?type=" + (string.IsNullOrEmpty(database) ? "domain_ranks" : "domain_rank&database=" + WebUtility.UrlEncode(database))
                + "&key=" + WebUtility.UrlEncode(key ?? string.Empty) + "&export_columns=" + Columns + "&domain=" + WebUtility.UrlEncode(domain);
            ServiceAnswer answer = ServiceHttp.Get(url);
            string body = answer.Body.Trim();
            if (!answer.IsSuccess || body.StartsWith("ERROR", StringComparison.Ordinal))
            {
                errorMessage = body.Length > 0 ? body : "SEMrush answered " + answer.Status;
                return null;
            }

            errorMessage = null;
            string[] lines = body.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] headers = lines[0].Split(';');
            return lines.Skip(1).Select(line => headers.Zip(line.Split(';'), (h, v) => new { h, v }).ToDictionary(x => x.h, x => x.v)).ToList();
        }
    }
}
