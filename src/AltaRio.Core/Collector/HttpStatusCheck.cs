namespace AltaRio.Core.Collector
{
    /// <summary>HTTP status of the URL itself, where it redirects to, and the URL finally reached.</summary>
    internal class HttpStatusCheck : Check
    {
        public const string Status = "HTTP Status";
        public const string RedirectUrl = "Redirect URL";
        public const string FinalUrl = "Final URL";

        public override string Name => "HTTP Status";

        public override bool Enabled(DataCollectorSettings settings) => settings.UrlCheckHttpStatus;

        public override string[] UrlColumns => new[] { Status, RedirectUrl, FinalUrl };

        public override void CheckUrl(UrlContext context)
        {
            var page = context.Page(context.Settings.ProxiesHttpScraping);
            context.Row.Values[Status] = page.StatusCode;
            context.Row.Values[RedirectUrl] = page.RedirectUrl ?? string.Empty;
            context.Row.Values[FinalUrl] = page.FinalUrl;
        }
    }
}
