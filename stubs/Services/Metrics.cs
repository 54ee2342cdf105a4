// Stand-in for SEMrush's Analytics API (api.semrush.com): domain_rank (one database) and
// domain_ranks (every database) answered as ";"-separated text with the asked export_columns.
// Keys and their API units, and each domain's figures per database, are the "semrush" entry of
// services.json; a line costs 10 units; refusals and "no data" are SEMrush's own "ERROR n :: ..." texts.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AltaRio.Services
{
    public static partial class Program
    {
        static readonly Dictionary<string, string> SemrushTitles = new Dictionary<string, string>
        {
            { "Db", "Database" }, { "Dn", "Domain" }, { "Rk", "Rank" }, { "Or", "Organic Keywords" }, { "Ot", "Organic Traffic" },
            { "Oc", "Organic Cost" }, { "Ad", "Adwords Keywords" }, { "At", "Adwords Traffic" }, { "Ac", "Adwords Cost" },
        };

        [Host("api.semrush.com")]
        static Reply Semrush(Request request)
        {
            JToken key = Data["semrush"]["keys"].FirstOrDefault(k => (string)k["key"] == request.Query["key"]);
            if (key == null)
            {
                return Reply.Text("ERROR 120 :: WRONG KEY - ID PAIR", status: 403);
            }
            string type = request.Query["type"];
            if (type != "domain_rank" && type != "domain_ranks")
            {
                return Reply.Text("ERROR 40 :: WRONG TYPE", status: 400);
            }

            string domain = TargetKey(request.Query["domain"]);
            var rows = ((JObject)Data["semrush"]["domains"][domain])?.Properties()
                .Where(db => type == "domain_ranks" || db.Name == request.Query["database"])
                .OrderBy(db => (long)db.Value["Rk"]).ToList() ?? new List<JProperty>();
            if (rows.Count == 0)
            {
                return Reply.Text("ERROR 50 :: NOTHING FOUND");
            }
            lock (CreditsLock)
            {
                if ((long)key["units"] < 10 * rows.Count)
                {
                    return Reply.Text("ERROR 132 :: API UNITS BALANCE IS ZERO", status: 403);
                }
                key["units"] = (long)key["units"] - 10 * rows.Count;
            }

            string[] columns = (request.Query["export_columns"] ?? "Db,Dn,Rk,Or,Ot,Oc").Split(',').Where(SemrushTitles.ContainsKey).ToArray();
            var lines = new List<string> { string.Join(";", columns.Select(c => SemrushTitles[c])) };
            lines.AddRange(rows.Select(db => string.Join(";", columns.Select(c => c == "Db" ? db.Name : c == "Dn" ? domain : (string)db.Value[c] ?? "0"))));
            return Reply.Text(string.Join("\r\n", lines) + "\r\n");
        }
    }
}
