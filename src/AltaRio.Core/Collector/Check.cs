using System;
using System.Collections.Generic;
using System.Threading;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// One check of a profiling run. A check is on when Enabled says so for the run's settings, and
    /// adds its own named columns to URL rows and/or domain rows.
    /// </summary>
    internal abstract class Check
    {
        /// <summary>The checks of a run, in the order they run and their columns appear.</summary>
        public static readonly IList<Check> All = new List<Check>
        {
            new HttpStatusCheck(),
            new RobotsCheck(),
            new ReadabilityCheck(),
            new UrlEmailCheck(),
            new UrlSocialCheck(),
            new ScrapeCheck(),
            new LinkAnalysisCheck(),
            new IpAddressCheck(),
            new SiteTypeCheck(),
            new DomainEmailCheck(),
            new DomainSocialCheck(),
            new PageSpeedCheck(false),
            new PageSpeedCheck(true),
            new MobileFriendlyCheck(),
            new SafeBrowsingCheck(),
            new ArchiveCheck(),
            new GoogleIndexCheck(false),
            new GoogleIndexCheck(true),
            new BingOutLinksCheck(),
            new SocialSharesCheck(false),
            new SocialSharesCheck(true),
            new GoogleAnalyticsCheck(),
            new SearchConsoleCheck(),
            new DuplicateContentCheck(),
            new MajesticCheck(true, false), new MajesticCheck(true, true), new MajesticTopicsCheck(true),
            new MajesticCheck(false, false), new MajesticCheck(false, true), new MajesticTopicsCheck(false),
            new MozCheck(true, false), new MozCheck(true, true), new MozCheck(false, false), new MozCheck(false, true),
            new AhrefsCheck(true, false), new AhrefsCheck(true, true), new AhrefsCheck(false, false), new AhrefsCheck(false, true),
            new AlexaCheck(), new WhoisCheck(false), new WhoisCheck(true), new SemrushCheck(),
            new CopyscapeCheck(),
            new UClassifyCheck("Age", "Ageanalyzer", s => s.UClassifyAge),
            new UClassifyCheck("Language", "Text Language", s => s.UClassifyLanguage),
            new UClassifyCheck("Mood", "prfekt/Mood", s => s.UClassifyMood),
            new UClassifyCheck("Sentiment", "Sentiment", s => s.UClassifySentiment),
            new UClassifyCheck("Tonality", "prfekt/Tonality", s => s.UClassifyTonality),
            new UClassifyCheck("Topics", "Topics", s => s.UClassifyTopics),
            new ScreenCaptureCheck(),
        };

        public abstract string Name { get; }

        public abstract bool Enabled(DataCollectorSettings settings);

        public virtual string[] UrlColumns => new string[0];

        public virtual string[] DomainColumns => new string[0];

        /// <summary>The URL columns for a run's settings (for checks whose columns follow the user's choices).</summary>
        public virtual string[] UrlColumnsFor(DataCollectorSettings settings) => UrlColumns;

        public virtual string[] DomainColumnsFor(DataCollectorSettings settings) => DomainColumns;

        /// <summary>Whether CheckUrl runs for each profiled URL (by default: when it has URL columns).</summary>
        public virtual bool UrlLevel => UrlColumns.Length > 0;

        /// <summary>Whether CheckDomain runs for each domain once its URLs are done.</summary>
        public virtual bool DomainLevel => DomainColumns.Length > 0;

        public virtual void CheckUrl(UrlContext context)
        {
        }

        public virtual void CheckDomain(DomainContext context)
        {
        }
    }

    /// <summary>What a check gets for one URL: the row to fill and the page, fetched once.</summary>
    internal class UrlContext
    {
        private readonly PageFetcher _fetcher;
        private readonly Func<bool, FetchedPage> _page;

        public UrlContext(DataCollectorSettings settings, PageFetcher fetcher, UrlResult row, CancellationToken token)
        {
            Settings = settings;
            Row = row;
            Token = token;
            _fetcher = fetcher;
            _page = fetcher.FetchRenderedOnce(row.Url, token);
        }

        public DataCollectorSettings Settings { get; }

        public UrlResult Row { get; }

        public CancellationToken Token { get; }

        public PageFetcher Fetcher => _fetcher;

        /// <summary>
        /// The URL's page, following redirects and rendered as PageFetcher.FetchRendered says; fetched by
        /// the first check that asks, as PageFetcher.FetchRenderedOnce keeps it.
        /// </summary>
        public FetchedPage Page(bool useProxies) => _page(useProxies);
    }

    /// <summary>What a check gets for one domain: the domain with its profiled URLs.</summary>
    internal class DomainContext
    {
        private readonly Func<bool, FetchedPage> _homePage;

        public DomainContext(DataCollectorSettings settings, PageFetcher fetcher, Domain domain, CancellationToken token)
        {
            Settings = settings;
            Fetcher = fetcher;
            Domain = domain;
            Token = token;
            _homePage = fetcher.FetchRenderedOnce(new Uri(new Uri(domain.Urls[0].Url), "/").AbsoluteUri, token);
        }

        public DataCollectorSettings Settings { get; }

        public PageFetcher Fetcher { get; }

        public Domain Domain { get; }

        public CancellationToken Token { get; }

        /// <summary>The domain's home page (scheme and port of its first URL), fetched and kept as Page is.</summary>
        public FetchedPage HomePage(bool useProxies) => _homePage(useProxies);
    }
}
