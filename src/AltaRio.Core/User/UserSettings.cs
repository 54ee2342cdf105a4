/*
 * Holds the user's check choices, connection values and service credentials as one object, which
 * Load reads from settings.json and Save writes back with the same Json.NET settings. Json.NET
 * builds a new instance before filling it, so the property initializers supply both a new user's
 * defaults and any value missing from a stored file. Load then repairs the collections, so the
 * custom scraper list always has at least ten rows. ResetDefaults and AreMyAddrKeysValid work on
 * an already loaded instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AltaRio.Core.Google;
using AltaRio.Core.Scrapers;
using AltaRio.Core.Settings;
using Newtonsoft.Json;

namespace AltaRio.Core.User
{
    /// <summary>
    /// Every choice and credential of the user, stored as settings.json in the AltaRio config folder.
    /// </summary>
    public class UserSettings
    {
        /// <summary>
        /// Load and Save both resolve this name through AppDataFolder.File, so they always address
        /// the same file.
        /// </summary>
        private const string FileName = "settings.json";

        /// <summary>The custom scraper shows and saves rows 0 to 9.</summary>
        private const int CustomScrapeItemCount = 10;

        /// <summary>
        /// Replace matters because the initializers have already filled the lists. Without it,
        /// reading a stored list of 10 CustomScrapeItems would add them to the 10 the constructor
        /// made, giving 20 rows. With Replace, the stored list takes the place of the default list.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Formatting = Formatting.Indented
        };

        // Start and licence
        public bool PreviouslyInstalled { get; set; }

        // URL checks
        public bool UrlCheckHttpStatus { get; set; } = true;
        public bool UrlTextAnalysis { get; set; }
        public bool UrlCheckEmailAddresses { get; set; }
        public bool UrlCheckSocialNetworks { get; set; }
        public bool UrlCheckSocialMetrics { get; set; }
        public bool UrlCheckGoogleIndex { get; set; }
        public bool UrlCheckMajesticSeo { get; set; }
        public bool UrlCheckMozscape { get; set; }
        public bool CheckUrlAhrefs { get; set; }
        public bool CheckRobotsFile { get; set; }
        public bool CheckCopyscape { get; set; }
        public bool CheckUClassify { get; set; }
        public bool CheckMalware { get; set; }
        public bool CheckDesktopPageSpeed { get; set; }
        public bool CheckMobilePageSpeed { get; set; }
        public bool CheckMobileFriendly { get; set; }
        public bool CheckArchive { get; set; }
        public bool BingOutLinkStats { get; set; }
        public bool ScrapeData { get; set; }
        public bool ScreenCapture { get; set; }

        // Domain checks
        public bool DomainCheckEmailAddresses { get; set; }
        public bool DomainCheckSocialNetworks { get; set; }
        public bool DomainCheckSocialMetrics { get; set; }
        public bool DomainCheckGoogleIndex { get; set; }
        public bool DomainCheckMajesticSeo { get; set; }
        public bool DomainCheckMozscape { get; set; }
        public bool CheckDomainAhrefs { get; set; }
        public bool CheckAlexa { get; set; }
        public bool Whois { get; set; }
        public bool WhoisEmails { get; set; }
        public bool IpAddress { get; set; }
        public bool SiteType { get; set; }

        // Connections (settings panel sliders)
        public bool OverrideThreadCount { get; set; }
        public int Threads { get; set; } = 5;
        public int ResponseTimeout { get; set; } = 30;
        public int ResponseTimeoutRetries { get; set; } = 3;
        public int MaximumUrlsPerDomain { get; set; }
        public int MaximumDownloadSize { get; set; }

        // User agent
        public int SelectedUserAgent { get; set; }
        /// <summary>
        /// This runs on every construction, including each Load, so Data.Instance must already hold
        /// at least one user agent. Entry 0 pairs with SelectedUserAgent's default of 0.
        /// </summary>
        public string UserAgent { get; set; } = Data.Instance.UserAgents[0].HttpUserAgent;

        // HTML rendering
        public bool UseChrome { get; set; }
        /// <summary>
        /// DefaultRenderingTimeout is declared further down, but a const does not depend on
        /// declaration order, so the value here is 2.
        /// </summary>
        public int RenderingTimeout { get; set; } = DefaultRenderingTimeout;

        // Proxies
        public bool ProxiesHttpScraping { get; set; }
        public bool ProxiesUrlScraping { get; set; }
        public bool ProxiesSocialShares { get; set; }
        public bool ProxiesGoogleIndexCheck { get; set; }
        public bool ProxiesWaybackMachine { get; set; }
        public bool ProxiesDropHistory { get; set; }
        public int ProxyReties { get; set; } = 3;

        // Social networks and shares
        public bool PinterestShares { get; set; }
        public bool GoogleAccounts { get; set; } = true;
        public bool FacebookAccounts { get; set; } = true;
        public bool LinkedInAccounts { get; set; } = true;
        public bool TwitterAccounts { get; set; } = true;
        public bool YouTubeAccounts { get; set; } = true;
        public bool InstagramAccounts { get; set; } = true;
        public bool PinterestAccounts { get; set; } = true;

        // Majestic
        public string MajesticSEOAccessToken { get; set; } = string.Empty;
        public bool MajesticSeoBasic { get; set; } = true;
        public bool MajesticSeoTopicalTrustFlow { get; set; }

        // Moz
        public string MozscapeAccessId { get; set; } = string.Empty;
        /// <summary>
        /// Credential strings default to empty rather than null. A null stored in the file is still
        /// applied on load and overrides that default.
        /// </summary>
        public string MozscapeSecretKey { get; set; } = string.Empty;
        public bool MozscapeBasic { get; set; } = true;
        public int MozRate { get; set; } = 1;

        // Ahrefs
        public string AhrefsToken { get; set; } = string.Empty;
        public bool AhrefsBasic { get; set; } = true;
        public int AhrefsModeIndex { get; set; }
        /// <summary>
        /// Each mode and scheme text is stored next to its Index property, and Load and Save keep
        /// both as they stand. A caller that changes one of a pair must change the other itself.
        /// </summary>
        public string AhrefsMode { get; set; } = "subdomains";
        public int AhrefsSchemeIndex { get; set; }
        public string AhrefsScheme { get; set; } = "http+https";

        // Google
        public string GoogleApiKey { get; set; } = string.Empty;
        public string SafeBrowsingApi { get; set; } = string.Empty;
        public string GoogleCertificatePath { get; set; } = string.Empty;
        public string GoogleConsoleEmail { get; set; } = string.Empty;

        // Google Analytics
        public bool CheckGoogleAnalytics { get; set; }
        public int GoogleAnalyticsAccountId { get; set; }
        public string GoogleAnalyticsPropertyId { get; set; } = string.Empty;
        public int GoogleAnalyticsProfileId { get; set; }
        /// <summary>
        /// These dates have no initializer, so a new user starts with DateTime.MinValue in each.
        /// </summary>
        public DateTime GoogleAnalyticsFromDate { get; set; }
        public DateTime GoogleAnalyticsToDate { get; set; }
        public GaSegments GoogleAnalyticsSegment { get; set; }

        // Google Search Console
        public bool GoogleSearchConsole { get; set; }
        public string GoogleSearchConsoleSiteUrl { get; set; } = string.Empty;
        public DateTime GoogleSearchFromDate { get; set; }
        public DateTime GoogleSearchToDate { get; set; }
        public string GoogleSearchDevice { get; set; } = string.Empty;
        public string GoogleSearchCountry { get; set; } = "all";

        // SEMrush
        public bool SEMRush { get; set; }
        public string SEMRushApiKey { get; set; } = string.Empty;
        public int SEMRushDatabaseIndex { get; set; }
        /// <summary>
        /// When this empty default is given to SemrushClient.DomainRanks as its database, it asks
        /// for the domain's ranks in every database.
        /// </summary>
        public string SEMRushDatabase { get; set; } = string.Empty;

        // Copyscape
        public string CopyscapeApiKey { get; set; } = string.Empty;
        public string CopyscapeUsername { get; set; } = string.Empty;

        // uClassify
        public string UClassifyReadApiKey { get; set; } = string.Empty;
        public bool UClassifyAge { get; set; }
        public bool UClassifyLanguage { get; set; }
        public bool UClassifyMood { get; set; }
        public bool UClassifySentiment { get; set; }
        public bool UClassifyTonality { get; set; }
        public bool UClassifyTopics { get; set; }

        // My-Addr (Alexa and Whois)
        public string MyAddrUsername { get; set; } = string.Empty;
        public string MyAddrPassword { get; set; } = string.Empty;
        public string AlexaKey { get; set; } = string.Empty;
        public string WhoisKey { get; set; } = string.Empty;

        // Duplicate content
        public bool CheckDuplicateContent { get; set; }
        public int DuplicateContentSearchType { get; set; }
        public string DuplicateContentDomainUrl { get; set; } = string.Empty;
        public string DuplicateContentAreaCss { get; set; } = string.Empty;
        public bool AddDuplicateContentFilterParameter { get; set; }

        // Custom scraper
        public List<CustomScrapeItem> CustomScrapeItems { get; set; } = CreateCustomScrapeItems();

        // Screen capture
        public List<ScreenCaptureResolution> ScreenCaptureResolutions { get; set; } = ScreenCaptureResolution.CreateDefaultResolutions();
        public int ScreenCaptureTimeout { get; set; } = 5;
        public bool ScreenCaptureEntirePage { get; set; }
        public bool ScreenCaptureDirectoryPerDomain { get; set; }
        public bool ScreenCaptureDirectoryPerUrl { get; set; }

        /// <summary>The render timeout the dashboard's combo shows at start (its item 2).</summary>
        private const int DefaultRenderingTimeout = 2;

        /// <summary>The stored settings, or a new user's defaults when nothing is stored yet.</summary>
        public static UserSettings Load()
        {
            string path = AppDataFolder.File(FileName);
            UserSettings settings = null;
            // A missing file gives the defaults. A file whose whole content is the JSON null
            // deserializes to null and falls through to the same new instance below.
            if (File.Exists(path))
            {
                settings = JsonConvert.DeserializeObject<UserSettings>(File.ReadAllText(path), JsonSettings);
            }

            settings = settings ?? new UserSettings();
            // A null list stored in the file is replaced first, then padded to ten rows. A stored
            // list of 3 items gets 7 new ones, and a list longer than 10 is kept whole.
            settings.CustomScrapeItems = settings.CustomScrapeItems ?? new List<CustomScrapeItem>();
            while (settings.CustomScrapeItems.Count < CustomScrapeItemCount)
            {
                settings.CustomScrapeItems.Add(new CustomScrapeItem());
            }
            // Resolutions get no padding: a stored empty list stays empty and does not take back
            // the default resolutions.
            settings.ScreenCaptureResolutions = settings.ScreenCaptureResolutions ?? new List<ScreenCaptureResolution>();
            return settings;
        }

        public static void Save(UserSettings settings)
        {
            string path = AppDataFolder.File(FileName);
            // The whole JSON is written to "settings.json.tmp" first, so a failure while
            // serializing or writing leaves the current file in place.
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(settings, JsonSettings));
            // File.Move throws when the target already exists, so the old file is removed before
            // the temporary one is renamed.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(temp, path);
        }

        /// <summary>
        /// Puts back, at each start, the choices whose controls the dashboard does not restore from
        /// the settings: Google Analytics, Search Console and SEMrush are off until their panels are
        /// applied again, and rendering is Text with the combo's default timeout.
        /// </summary>
        public void ResetDefaults()
        {
            CheckGoogleAnalytics = false;
            GoogleSearchConsole = false;
            SEMRush = false;
            UseChrome = false;
            // This uses the same const as the initializer, so after this call a loaded object and
            // a new one agree on the render timeout.
            RenderingTimeout = DefaultRenderingTimeout;
        }

        /// <summary>Alexa and Whois work only once a My-Addr sync has stored both keys.</summary>
        public bool AreMyAddrKeysValid()
        {
            // Both keys must be non-blank. A key stored as spaces counts as missing, and one
            // missing key is enough to return false.
            return !string.IsNullOrWhiteSpace(AlexaKey) && !string.IsNullOrWhiteSpace(WhoisKey);
        }

        private static List<CustomScrapeItem> CreateCustomScrapeItems()
        {
            // This makes ten separate CustomScrapeItem instances, one per row. Range(0, 10) yields
            // 0 to 9, and the index itself is unused.
            return Enumerable.Range(0, CustomScrapeItemCount).Select(i => new CustomScrapeItem()).ToList();
        }
    }
}
