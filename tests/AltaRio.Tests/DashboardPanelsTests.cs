/*
 * Drives the dashboard's option panels through the App script driver and checks what each Apply
 * button stores. Each test opens the app and replays a list of UI steps with app.Do, which returns
 * a text log of alerts, values and refusals. It then reloads UserSettings, or reads list stores
 * such as ProxyManager, DuplicateContentChecker and the anchor clients, to prove the panel wrote
 * its controls through. A bare entry after a click is the reply to the alert or dialog that click
 * raises. A wait on "[sheet ended]" holds the script until the panel's sheet has closed, so the
 * saved values can be read.
 */
using AltaRio.Core.CountryCodes;
using AltaRio.Core.Google;
using AltaRio.Core.LinkAnaylzer;
using AltaRio.Core.Proxies;
using AltaRio.Core.Scrapers;
using AltaRio.Core.User;
using Xunit;

namespace AltaRio.Tests
{
    public class DashboardPanelsTests
    {
        /// <summary>A licensed dashboard with its licence controls resynced, as the licence check does after LoadAndEnable (the toolbar shows).</summary>
        [Fact]
        public void SettingsPanelApplySavesTheChangedControls()
        {
            var app = App.Open();

            // The "1" after the optimisation checkbox answers the alert raised by turning
            // automatic optimisation off. Each slider and combo gets a distinct value, so a value
            // saved to the wrong field cannot pass unnoticed.
            string output = app.Do(
                "click ConnectionsToolbarItem",
                "click ConnectionOptimisationCheckbox", "1",
                "slide MaximumConnectionsSlider 12",
                "slide ConnectionTimeoutSlider 45",
                "slide MaximumRetriesSlider 2",
                "slide MaximumUrlsSlider 100",
                "slide MaximumSizeSlider 512",
                "choose SelectedUserAgentComboBox 7",
                "type HttpUserAgentTextField TestAgent/1.0",
                @"type ProxiesTextField 10.0.0.1:8080\n10.0.0.2:8080",
                "choose ProxiesRetriesComboBox 4",
                "click ProxiesIndexationCheckBox",
                "click SettingsSharesPinterestCheckBox",
                "click SettingsApplyButton",
                "wait [sheet ended] Settings");

            // The alert confirms that the click turned automatic optimisation off, which is what
            // the saved OverrideThreadCount = true records.
            Assert.Contains("[alert] Automatic Connection Optimisation Off", output);
            var saved = UserSettings.Load();
            Assert.True(saved.OverrideThreadCount);
            // The six numbers follow the step order: 12 connections saved as Threads, then timeout
            // 45, retries 2, 100 URLs and 512 size. Last is the ProxiesRetriesComboBox choice 4,
            // saved as ProxyReties 4, so for this combo the item index is the stored value.
            Assert.Equal(new[] { 12, 45, 2, 100, 512, 4 }, new[] { saved.Threads, saved.ResponseTimeout, saved.ResponseTimeoutRetries, saved.MaximumUrlsPerDomain, saved.MaximumDownloadSize, saved.ProxyReties });
            Assert.Equal(7, saved.SelectedUserAgent);
            Assert.Equal("TestAgent/1.0", saved.UserAgent);
            Assert.True(saved.ProxiesGoogleIndexCheck);
            Assert.True(saved.PinterestShares);
            // ProxyManager(true) returns the list saved from ProxiesTextField, one entry per typed
            // line.
            Assert.Equal(new[] { "10.0.0.1:8080", "10.0.0.2:8080" }, new ProxyManager(true).Fetch());
        }

        [Fact]
        public void GoogleAnalyticsConnectsThroughAccountsPropertiesAndProfilesAndApplySavesTheProfile()
        {
            var app = App.Open();

            string output = app.Do(
                "click CheckGoogleAnalyticsCheckBox",
                "click GaConnectButton",
                "wait GaConnectButton = Disconnect from Google Analytics",
                "choose GaAccounts 1",
                "wait GaProfiles = Main",
                "choose GaAccounts 0",
                "choose GaPropertyCombobox 0",
                "choose GaProfiles 1",
                "date GaFromDate 2026-03-01",
                "date GaToDate 2026-03-31",
                "choose SegmentsComboBox 2",
                "click GaApplyButton",
                "wait [sheet ended] Google Analytics",
                "show CheckGoogleAnalyticsCheckBox");

            // Any "[refused]" entry fails the test, so every click, choice and date step above
            // must have been accepted by the driver.
            Assert.DoesNotContain("[refused]", output);
            Assert.Contains("[value] CheckGoogleAnalyticsCheckBox = on", output);
            var saved = UserSettings.Load();
            Assert.True(saved.CheckGoogleAnalytics);
            // The ids are those of the picked entries, account 0 with its property 0 and profile
            // 1, and the property id carries the account number 41001.
            Assert.Equal(new object[] { 41001, "UA-41001-1", 90012 }, new object[] { saved.GoogleAnalyticsAccountId, saved.GoogleAnalyticsPropertyId, saved.GoogleAnalyticsProfileId });
            Assert.Equal(new System.DateTime(2026, 3, 1), saved.GoogleAnalyticsFromDate.Date);
            Assert.Equal(new System.DateTime(2026, 3, 31), saved.GoogleAnalyticsToDate.Date);
            // Segment item 2 is saved as GaSegments.Organic.
            Assert.Equal(GaSegments.Organic, saved.GoogleAnalyticsSegment);
        }

        [Fact]
        public void SearchConsoleConnectsAndApplySavesTheSiteDatesDeviceAndCountry()
        {
            var app = App.Open();
            // The combo holds one entry ahead of the country list, so the list index of "fra" is
            // shifted by one: list index 0 would be combo item 1.
            int france = CountryCodes.Fetch().FindIndex(c => c.Code == "fra") + 1;

            string output = app.Do(
                "click SearchAnalyticsCheckbox",
                "click SearchAnalyticsConnectionButton",
                "wait SearchAnalyticsConnectionButton = Disconnect from Google Search Console",
                "choose SearchAnalyticsSites 1",
                "date SearchAnalyticsFromDate 2026-03-01",
                "date SearchAnalyticsToDate 2026-03-28",
                "choose SearchAnalyticsDevices 2",
                "choose SearchAnalyticsCountries " + france,
                "click SearchAnalyticsApplyButton",
                "wait [sheet ended] Google Search Console");

            Assert.DoesNotContain("[refused]", output);
            var saved = UserSettings.Load();
            Assert.True(saved.GoogleSearchConsole);
            // Site item 1 resolves to the domain property "sc-domain:example.org". Device item 2
            // is saved by name as "Mobile", and the country by its code rather than its index.
            Assert.Equal("sc-domain:example.org", saved.GoogleSearchConsoleSiteUrl);
            Assert.Equal(new System.DateTime(2026, 3, 1), saved.GoogleSearchFromDate.Date);
            Assert.Equal(new System.DateTime(2026, 3, 28), saved.GoogleSearchToDate.Date);
            Assert.Equal("Mobile", saved.GoogleSearchDevice);
            Assert.Equal("fra", saved.GoogleSearchCountry);
        }

        [Fact]
        public void SemRushApplySavesTheKeyAndTheDatabase()
        {
            var app = App.Open();

            // Database item 30 is stored twice, as SEMRushDatabaseIndex 30 and as its database
            // name "mobile-uk", so both are checked.
            app.Do(
                "click SemRushRankCheckbox",
                "type SemRushApiKeyTextField semrush-key-1",
                "choose SemRushDatabaseCombox 30",
                "click SemRushApplyButton",
                "wait [sheet ended] SEMrush");

            var saved = UserSettings.Load();
            Assert.True(saved.SEMRush);
            Assert.Equal("semrush-key-1", saved.SEMRushApiKey);
            Assert.Equal(30, saved.SEMRushDatabaseIndex);
            Assert.Equal("mobile-uk", saved.SEMRushDatabase);
        }

        [Fact]
        public void DuplicateContentApplyAsksForTheDomainThenSavesTheSearchAndTheExcludedPhrases()
        {
            var app = App.Open();

            // The first Apply runs with search type 1 and no domain URL. Its alert is answered
            // with "1" and the panel stays open, so the domain, selector and other fields are
            // filled in before the second Apply saves.
            string output = app.Do(
                "click DuplicateContentCheckbox",
                "choose DuplicateContentTypeCombo 1",
                "click DuplicateContentApplyButton", "1",
                "type DuplicateContentDomainUrlTextbox http://shop.example.com",
                "type DuplicateCssSelectorTextbox #content",
                @"type DuplicateContentExcludedPhrasesTextbox Free delivery\nCall us today",
                "click AddDuplicateFilterParameterCheckbox",
                "click DuplicateContentProxiesCheckbox",
                "type DuplicateContentProxiesTextbox 10.0.0.3:3128",
                "choose DuplicateContentProxiesRetriesCombo 2",
                "click DuplicateContentApplyButton",
                "wait [sheet ended] Duplicate Content",
                "show DuplicateContentCheckbox");

            // The alert text shows search type 1 is the internal duplicate search, which needs a
            // domain URL.
            Assert.Contains("[alert] Domain URL Mising | You selected to search for Internal duplicate content.", output);
            Assert.Contains("[value] DuplicateContentCheckbox = on", output);
            var saved = UserSettings.Load();
            Assert.True(saved.CheckDuplicateContent);
            Assert.Equal(1, saved.DuplicateContentSearchType);
            Assert.Equal("http://shop.example.com", saved.DuplicateContentDomainUrl);
            Assert.Equal("#content", saved.DuplicateContentAreaCss);
            Assert.True(saved.AddDuplicateContentFilterParameter);
            // The panel's proxies checkbox and retries combo write the same
            // ProxiesGoogleIndexCheck and ProxyReties settings as the Settings panel. Its proxy
            // text replaces the list in the shared proxy store.
            Assert.True(saved.ProxiesGoogleIndexCheck);
            Assert.Equal(2, saved.ProxyReties);
            // The excluded phrases come back as one string, with the typed lines joined by a real
            // newline, unlike the anchor and proxy stores that return arrays.
            Assert.Equal("Free delivery\nCall us today", DuplicateContentChecker.Fetch());
            Assert.Equal(new[] { "10.0.0.3:3128" }, new ProxyManager(true).Fetch());
        }

        [Fact]
        public void AnchorsApplyAndDisavowApplySaveTheirLists()
        {
            var app = App.Open();

            app.Do(
                "click AnchorsButton",
                @"type BrandedAnchorsTextField Example Shop\nexampleshop",
                "type CommercialAnchorsTextField cheap shoes",
                @"type GenericAnchorsTextField click here\nread more",
                "click AnchorsApplyButton",
                "wait [sheet ended] Anchors",
                "click DisavowedButton",
                @"type DisavowedTextField domain:spam.example\nhttp://bad.example/page",
                "click DisavowedApplyButton",
                "wait [sheet ended] Disavow");

            // Each list is split on the line breaks of its text field and kept in typed order. The
            // commercial field was typed as one line, so it yields one entry even though it
            // contains a space.
            Assert.Equal(new[] { "Example Shop", "exampleshop" }, BrandedTermClient.Load());
            Assert.Equal(new[] { "cheap shoes" }, MoneyTermsClient.Load());
            Assert.Equal(new[] { "click here", "read more" }, GenericTermClient.Load());
            Assert.Equal(new[] { "domain:spam.example", "http://bad.example/page" }, DisavowClient.Fetch());
        }
    }
}
