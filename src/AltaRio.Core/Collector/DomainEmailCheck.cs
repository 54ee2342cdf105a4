/*
 * Runs the URL-level e-mail finder on the domain's home page, fetched through the scraping proxies
 * when that setting is on. The result is stored under the same column name that the URL check
 * uses.
 */
namespace AltaRio.Core.Collector
{
    /// <summary>The e-mail addresses found in the domain's home page.</summary>
    internal class DomainEmailCheck : Check
    {
        public override string Name => "E-mail addresses";

        public override bool Enabled(DataCollectorSettings settings) => settings.DomainCheckEmailAddresses;

        public override string[] DomainColumns => new[] { UrlEmailCheck.Emails };

        public override void CheckDomain(DomainContext context)
        {
            context.Domain.Values[UrlEmailCheck.Emails] = UrlEmailCheck.Find(context.HomePage(context.Settings.ProxiesUrlScraping).Body);
        }
    }
}
