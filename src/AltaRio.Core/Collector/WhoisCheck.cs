/*
 * Looks up the domain's Whois record through MyAddrClient with the account's Whois key and fills
 * domain-sheet cells, using ServiceCheck's routing and error handling. One instance writes the
 * e-mail list, the other the registrar, created and expiry cells. The constructor flag picks the
 * columns, the setting and the branch taken in Fill.
 */
using System.Collections.Generic;
using System.Linq;
using AltaRio.Core.ThirdPartyMetrics;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// The domain's Whois record from My-Addr's Whois API with the account's Whois key: registrar
    /// and dates (Whois), or the e-mail addresses it lists (WhoisEmails).
    /// </summary>
    internal class WhoisCheck : ServiceCheck
    {
        private readonly bool _emails;

        public WhoisCheck(bool emails)
            : base(true, emails ? new[] { "Whois Emails" } : new[] { "Whois Registrar", "Whois Created", "Whois Expires" })
        {
            _emails = emails;
        }

        public override string Name => _emails ? "Whois Emails" : "Whois";

        public override bool Enabled(DataCollectorSettings settings) => _emails ? settings.WhoisEmails : settings.Whois;

        protected override void Fill(DataCollectorSettings settings, string target, Dictionary<string, object> values)
        {
            var whois = Answer(MyAddrClient.Lookup(MyAddrClient.WhoisUrl, settings.WhoisKey, target, out string error), error);
            if (_emails)
            {
                // A record with no emails field gives an empty cell; otherwise each email token is
                // cast to string and joined with a comma and a space.
                values["Whois Emails"] = string.Join(", ", whois["emails"]?.Select(email => (string)email) ?? Enumerable.Empty<string>());
                return;
            }
            values["Whois Registrar"] = Cell(whois["registrar"]);
            values["Whois Created"] = Cell(whois["created"]);
            values["Whois Expires"] = Cell(whois["expires"]);
        }
    }
}
