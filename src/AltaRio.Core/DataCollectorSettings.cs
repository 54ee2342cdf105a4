/*
 * Holds, as plain settable properties, every value one profiling run reads: licence limits, output
 * and anchor settings, connection and proxy options, which on-page and third-party checks to run,
 * Google Analytics and Search Console selections, duplicate-content and screen-capture options,
 * and service credentials. It has no logic or validation, so any combination of values is
 * accepted, including one where nothing is set. Unset strings stay null, numbers 0, flags false
 * and dates DateTime.MinValue. The four list properties start empty rather than null, so readers
 * can enumerate them without a null check unless a caller replaces one with null.
 */
using System;
using System.Collections.Generic;
using AltaRio.Core.Google;
using AltaRio.Core.Scrapers;

namespace AltaRio.Core
{
    /// <summary>
    /// Everything one profiling run needs: the user's choices (same names and types as UserSettings,
    /// copied by LicensingHelper.CreateSettings), the licence's limits, and what Process sets.
    /// </summary>
    public class DataCollectorSettings
    {
        // Licence limits
        public int MaximumUrls { get; set; }
        public int MaximumConnections { get; set; }

        // Set by the dashboard's Process
        public string SaveFilePath { get; set; }
        public string BacklinkCheckerDomain { get; set; }
        /// <summary>
        /// Each anchor list starts empty; assigning null replaces that default, and nothing here
        /// prevents it.
        /// </summary>
        public List<string> BrandedAnchors { get; set; } = new List<string>();
        public List<string> UnnaturalAnchors { get; set; } = new List<string>();
        public List<string> GenericAnchors { get; set; } = new List<string>();
        public string ContentXPath { get; set; }
        public int ScreenCaptureRenderTimeout { get; set; }

        // Connections and requests
        public bool OverrideThreadCount { get; set; }
        /// <summary>
        /// Threads, OverrideThreadCount and MaximumConnections are stored independently with no
        /// rule between them here, and Threads stays 0 until something sets it.
        /// </summary>
        public int Threads { get; set; }
        public int ResponseTimeout { get; set; }
        public int ResponseTimeoutRetries { get; set; }
        public int MaximumUrlsPerDomain { get; set; }
        public int MaximumDownloadSize { get; set; }
        public int SelectedUserAgent { get; set; }
        public string UserAgent { get; set; }
        public bool UseChrome { get; set; }
        public int RenderingTimeout { get; set; }

        // Proxies
        public bool ProxiesHttpScraping { get; set; }
        public bool ProxiesUrlScraping { get; set; }
        public bool ProxiesSocialShares { get; set; }
        public bool ProxiesGoogleIndexCheck { get; set; }
        public bool ProxiesWaybackMachine { get; set; }
        public bool ProxiesDropHistory { get; set; }
        /// <summary>
        /// Stored as given: zero or a negative count is not rejected here.
        /// </summary>
        public int ProxyReties { get; set; }

        // On-page checks
        public bool UrlCheckHttpStatus { get; set; }
        public bool CheckRobotsFile { get; set; }
        public bool UrlTextAnalysis { get; set; }
        public bool UrlCheckEmailAddresses { get; set; }
        public bool DomainCheckEmailAddresses { get; set; }
        public bool UrlCheckSocialNetworks { get; set; }
        public bool DomainCheckSocialNetworks { get; set; }
        public bool GoogleAccounts { get; set; }
        public bool FacebookAccounts { get; set; }
        public bool LinkedInAccounts { get; set; }
        public bool TwitterAccounts { get; set; }
        public bool YouTubeAccounts { get; set; }
        public bool InstagramAccounts { get; set; }
        public bool PinterestAccounts { get; set; }
        public bool ScrapeData { get; set; }
        public List<CustomScrapeItem> CustomScrapeItems { get; set; } = new List<CustomScrapeItem>();
        public bool IpAddress { get; set; }
        public bool SiteType { get; set; }

        // Service checks
        public bool DomainCheckMajesticSeo { get; set; }
        public bool UrlCheckMajesticSeo { get; set; }
        public bool MajesticSeoBasic { get; set; }
        public bool MajesticSeoTopicalTrustFlow { get; set; }
        public bool DomainCheckMozscape { get; set; }
        public bool UrlCheckMozscape { get; set; }
        public bool MozscapeBasic { get; set; }
        public int MozRate { get; set; }
        public bool CheckDomainAhrefs { get; set; }
        public bool CheckUrlAhrefs { get; set; }
        public bool AhrefsBasic { get; set; }
        public string AhrefsMode { get; set; }
        public string AhrefsScheme { get; set; }
        public bool CheckAlexa { get; set; }
        public bool Whois { get; set; }
        public bool WhoisEmails { get; set; }
        public bool SEMRush { get; set; }
        public string SEMRushDatabase { get; set; }
        public bool CheckCopyscape { get; set; }
        public bool CheckUClassify { get; set; }
        public bool UClassifyAge { get; set; }
        public bool UClassifyLanguage { get; set; }
        public bool UClassifyMood { get; set; }
        public bool UClassifySentiment { get; set; }
        public bool UClassifyTonality { get; set; }
        public bool UClassifyTopics { get; set; }
        public bool CheckDesktopPageSpeed { get; set; }
        public bool CheckMobilePageSpeed { get; set; }
        public bool CheckMobileFriendly { get; set; }
        public bool CheckMalware { get; set; }
        public bool CheckArchive { get; set; }
        public bool DomainCheckGoogleIndex { get; set; }
        public bool UrlCheckGoogleIndex { get; set; }
        public bool BingOutLinkStats { get; set; }
        public bool UrlCheckSocialMetrics { get; set; }
        public bool DomainCheckSocialMetrics { get; set; }
        public bool PinterestShares { get; set; }

        // Google Analytics
        public bool CheckGoogleAnalytics { get; set; }
        /// <summary>
        /// The account id is an int here, while GoogleAnalyticsClient.WebProperties and Profiles
        /// take the account id as a string, so it has to be turned into text for those calls; the
        /// property id is already a string.
        /// </summary>
        public int GoogleAnalyticsAccountId { get; set; }
        public string GoogleAnalyticsPropertyId { get; set; }
        /// <summary>
        /// GoogleAnalyticsClient.Totals takes the profile id as an int and writes it after "ga:" in
        /// the ids parameter, e.g. 12345 becomes ids=ga:12345.
        /// </summary>
        public int GoogleAnalyticsProfileId { get; set; }
        /// <summary>
        /// GoogleAnalyticsClient.Totals sends dates only as yyyy-MM-dd, so any time of day in these
        /// values has no effect there; an unset date stays DateTime.MinValue, which formats as
        /// 0001-01-01.
        /// </summary>
        public DateTime GoogleAnalyticsFromDate { get; set; }
        public DateTime GoogleAnalyticsToDate { get; set; }
        /// <summary>
        /// Left unset, this is GaSegments.None, the enum's first member, which stands for all
        /// visits.
        /// </summary>
        public GaSegments GoogleAnalyticsSegment { get; set; }

        // Search Console
        public bool GoogleSearchConsole { get; set; }
        /// <summary>
        /// GoogleWebmasterTools.SearchAnalytics escapes this whole value into its request path, so
        /// the text has to match the site URL exactly as GoogleWebmasterTools.Sites returns it,
        /// including any trailing slash.
        /// </summary>
        public string GoogleSearchConsoleSiteUrl { get; set; }
        /// <summary>
        /// As with the Analytics dates, an unset value is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime GoogleSearchFromDate { get; set; }
        public DateTime GoogleSearchToDate { get; set; }
        public string GoogleSearchDevice { get; set; }
        public string GoogleSearchCountry { get; set; }

        // Duplicate content
        public bool CheckDuplicateContent { get; set; }
        public int DuplicateContentSearchType { get; set; }
        public string DuplicateContentDomainUrl { get; set; }
        public string DuplicateContentAreaCss { get; set; }
        public bool AddDuplicateContentFilterParameter { get; set; }

        // Screen capture
        public bool ScreenCapture { get; set; }
        public bool ScreenCaptureEntirePage { get; set; }
        public bool ScreenCaptureDirectoryPerDomain { get; set; }
        public bool ScreenCaptureDirectoryPerUrl { get; set; }
        public int ScreenCaptureTimeout { get; set; }
        public List<ScreenCaptureResolution> ScreenCaptureResolutions { get; set; } = new List<ScreenCaptureResolution>();

        // Credentials
        public string MajesticSEOAccessToken { get; set; }
        public string MozscapeAccessId { get; set; }
        public string MozscapeSecretKey { get; set; }
        public string AhrefsToken { get; set; }
        public string GoogleApiKey { get; set; }
        public string SafeBrowsingApi { get; set; }
        public string CopyscapeApiKey { get; set; }
        public string CopyscapeUsername { get; set; }
        public string UClassifyReadApiKey { get; set; }
        public string SEMRushApiKey { get; set; }
        public string MyAddrUsername { get; set; }
        public string MyAddrPassword { get; set; }
        public string AlexaKey { get; set; }
        public string WhoisKey { get; set; }
        /// <summary>
        /// Held as text only; nothing here checks that the file exists.
        /// </summary>
        public string GoogleCertificatePath { get; set; }
        public string GoogleConsoleEmail { get; set; }
    }
}
