namespace AltaRio.Core.Collector
{
    /// <summary>Links to profile pages of the chosen social networks, found in the domain's home page.</summary>
    internal class DomainSocialCheck : Check
    {
        public override string Name => "Social accounts";

        public override bool Enabled(DataCollectorSettings settings) => settings.DomainCheckSocialNetworks && UrlSocialCheck.Columns(settings).Length > 0;

        public override bool DomainLevel => true;

        public override string[] DomainColumnsFor(DataCollectorSettings settings) => UrlSocialCheck.Columns(settings);

        public override void CheckDomain(DomainContext context)
        {
            UrlSocialCheck.Find(context.HomePage(context.Settings.ProxiesUrlScraping), context.Settings, context.Domain.Values);
        }
    }
}
