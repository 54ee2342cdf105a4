/*
 * Detects the CMS of the domain's home page, fetched through the proxies when ProxiesUrlScraping
 * is on, and writes CmsDetector's result into the domain's Site Type cell.
 */
using AltaRio.Core.Cms;

namespace AltaRio.Core.Collector
{
    /// <summary>The CMS the domain's home page was made with.</summary>
    internal class SiteTypeCheck : Check
    {
        public const string Type = "Site Type";

        public override string Name => "Site type";

        public override bool Enabled(DataCollectorSettings settings) => settings.SiteType;

        public override string[] DomainColumns => new[] { Type };

        public override void CheckDomain(DomainContext context)
        {
            var page = context.HomePage(context.Settings.ProxiesUrlScraping);
            context.Domain.Values[Type] = CmsDetector.Detect(page.Body, page.Headers);
        }
    }
}
