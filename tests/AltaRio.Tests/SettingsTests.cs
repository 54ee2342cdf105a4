/*
 * Checks that user settings and the saved text lists survive a save and load through files in the
 * config folder, and that a new folder starts from defaults. Every test but the last calls
 * TestEnvironment.Start first, so each one reads and writes in an empty folder of its own. The
 * last test reads only the country and user-agent data shipped with the program. The list tests
 * drive six stores through one table of save and load delegates, so the same assertions run
 * against each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AltaRio.Core.CountryCodes;
using AltaRio.Core.Google;
using AltaRio.Core.LinkAnaylzer;
using AltaRio.Core.Proxies;
using AltaRio.Core.Scrapers;
using AltaRio.Core.Settings;
using AltaRio.Core.User;
using Xunit;

namespace AltaRio.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsComeBackAfterSaveAndLoadAndANewFolderStartsFromDefaults()
        {
            TestEnvironment.Start();
            var settings = UserSettings.Load();
            // A new folder loads ten custom scrape items and one screen-capture entry per
            // ScreenResolution value.
            Assert.Equal(10, settings.CustomScrapeItems.Count);
            Assert.Equal(Enum.GetValues(typeof(ScreenResolution)).Length, settings.ScreenCaptureResolutions.Count);

            settings.MozscapeAccessId = "moz-id";
            settings.UrlCheckMozscape = true;
            settings.ProxyReties = 7;
            settings.GoogleAnalyticsFromDate = new DateTime(2024, 3, 1);
            settings.GoogleAnalyticsSegment = GaSegments.MobileOrganic;
            // Item 9 is the last of the ten, so the round trip covers the end of the list.
            settings.CustomScrapeItems[9].ScrapeType = CustomScrapeType.Regex;
            settings.CustomScrapeItems[9].ScrapeValueType = CustomScrapeValueType.Attribute;
            settings.CustomScrapeItems[9].Lookup = "<h1>(.*)</h1>";
            settings.ScreenCaptureResolutions.First(r => r.ScreenResolution == ScreenResolution.PhonePortrait).Active = true;
            settings.ScreenCaptureResolutions.First(r => r.ScreenResolution == ScreenResolution.Desktop).Active = false;
            UserSettings.Save(settings);

            var loaded = UserSettings.Load();
            Assert.Equal("moz-id", loaded.MozscapeAccessId);
            Assert.True(loaded.UrlCheckMozscape);
            Assert.Equal(7, loaded.ProxyReties);
            Assert.Equal(new DateTime(2024, 3, 1), loaded.GoogleAnalyticsFromDate);
            Assert.Equal(GaSegments.MobileOrganic, loaded.GoogleAnalyticsSegment);
            Assert.Equal(10, loaded.CustomScrapeItems.Count);
            Assert.Equal(CustomScrapeType.Regex, loaded.CustomScrapeItems[9].ScrapeType);
            Assert.Equal(CustomScrapeValueType.Attribute, loaded.CustomScrapeItems[9].ScrapeValueType);
            Assert.Equal("<h1>(.*)</h1>", loaded.CustomScrapeItems[9].Lookup);
            // Desktop is switched off and PhonePortrait on, so exactly one active resolution is
            // expected back; this shows both changes were stored.
            Assert.Equal(new[] { ScreenResolution.PhonePortrait },
                loaded.ScreenCaptureResolutions.Where(r => r.Active).Select(r => r.ScreenResolution).ToArray());
            Assert.Equal(settings.ScreenCaptureResolutions.Count, loaded.ScreenCaptureResolutions.Count);

            // A second Start points at another empty folder, so the load must not see what was
            // just saved. The access id comes back empty and the Moz URL check off.
            TestEnvironment.Start();
            var fresh = UserSettings.Load();
            Assert.Equal(string.Empty, fresh.MozscapeAccessId);
            Assert.False(fresh.UrlCheckMozscape);
        }

        /// <summary>
        /// Maps each list name to its save and load methods as method groups; the disavow,
        /// whitelist and blacklist stores load through Fetch.
        /// </summary>
        static readonly Dictionary<string, Tuple<Action<string>, Func<string[]>>> TextLists =
            new Dictionary<string, Tuple<Action<string>, Func<string[]>>>
            {
                { "branded", Tuple.Create<Action<string>, Func<string[]>>(BrandedTermClient.Save, BrandedTermClient.Load) },
                { "money", Tuple.Create<Action<string>, Func<string[]>>(MoneyTermsClient.Save, MoneyTermsClient.Load) },
                { "generic", Tuple.Create<Action<string>, Func<string[]>>(GenericTermClient.Save, GenericTermClient.Load) },
                { "disavow", Tuple.Create<Action<string>, Func<string[]>>(DisavowClient.Save, DisavowClient.Fetch) },
                { "whitelist", Tuple.Create<Action<string>, Func<string[]>>(UrlWhitelistClient.Save, UrlWhitelistClient.Fetch) },
                { "blacklist", Tuple.Create<Action<string>, Func<string[]>>(UrlBlacklistClient.Save, UrlBlacklistClient.Fetch) },
            };

        [Theory]
        [InlineData("branded")]
        [InlineData("money")]
        [InlineData("generic")]
        [InlineData("disavow")]
        [InlineData("whitelist")]
        [InlineData("blacklist")]
        public void ListSavedFromTextLoadsBackOneItemALineWithoutBlankLines(string list)
        {
            TestEnvironment.Start();
            var store = TextLists[list];
            Assert.Empty(store.Item2());

            // The input has blank lines, surrounding spaces, a "\r\n" ending and a trailing
            // newline. Three trimmed items are expected back in order: "acme", "acme shoes",
            // "cheap shoes".
            store.Item1("acme\n\n  acme shoes \r\n\ncheap shoes\n");
            Assert.Equal(new[] { "acme", "acme shoes", "cheap shoes" }, store.Item2());

            // The lists are kept apart: saving one leaves the others empty.
            Assert.All(TextLists.Where(other => other.Key != list), other => Assert.Empty(other.Value.Item2()));
        }

        [Fact]
        public void DisavowPanelShowsTheStoredLinesAsText()
        {
            TestEnvironment.Start();
            DisavowClient.Save("domain:spam.example\n\nhttp://bad.example/page\n");
            // Blank lines are dropped on save, so the text joins the two stored lines with one
            // "\n" and has no trailing newline.
            Assert.Equal("domain:spam.example\nhttp://bad.example/page", DisavowClient.FetchText());
        }

        [Fact]
        public void ProxyManagerMadeToLoadFetchesWhatOneMadeToSaveStored()
        {
            TestEnvironment.Start();
            Assert.Empty(new ProxyManager(true).Fetch());

            // The blank " " entry is dropped and the trailing "\r" is trimmed. The lines come back
            // from a manager built with true, while one built with false fetches none of them.
            new ProxyManager(false).Save(new[] { "10.0.0.1:8080", " ", "proxy.example:3128:user:pass\r" });
            Assert.Equal(new[] { "10.0.0.1:8080", "proxy.example:3128:user:pass" }, new ProxyManager(true).Fetch());
            Assert.Empty(new ProxyManager(false).Fetch());

            DuplicateContentChecker.Save(new[] { "All rights reserved", "Cookie policy" });
            // The duplicate-content list is saved as items and fetched as one text joined by "\n".
            Assert.Equal("All rights reserved\nCookie policy", DuplicateContentChecker.Fetch());
        }

        [Fact]
        public void ResetDefaultsTurnsOffThePanelChecksTheDashboardDoesNotRestore()
        {
            TestEnvironment.Start();
            var settings = UserSettings.Load();
            settings.CheckGoogleAnalytics = true;
            settings.GoogleSearchConsole = true;
            settings.SEMRush = true;
            settings.UseChrome = true;
            settings.RenderingTimeout = 9;
            settings.CheckDuplicateContent = true;
            settings.SEMRushApiKey = "key";

            // ResetDefaults is expected to switch off Analytics, Search Console, SEMrush and
            // Chrome and set the rendering timeout to 2. The duplicate-content check stays on and
            // the SEMrush key is kept.
            settings.ResetDefaults();

            Assert.False(settings.CheckGoogleAnalytics);
            Assert.False(settings.GoogleSearchConsole);
            Assert.False(settings.SEMRush);
            Assert.False(settings.UseChrome);
            Assert.Equal(2, settings.RenderingTimeout);
            Assert.True(settings.CheckDuplicateContent);
            Assert.Equal("key", settings.SEMRushApiKey);
        }

        /// <summary>
        /// A key counts only when it is not null, empty or white space, so the " " case fails.
        /// Username and password are set in every case, so only the keys decide the result.
        /// </summary>
        [Theory]
        [InlineData("alexa-key", "whois-key", true)]
        [InlineData("", "whois-key", false)]
        [InlineData("alexa-key", null, false)]
        [InlineData(" ", " ", false)]
        public void MyAddrKeysAreValidOnlyWhenBothKeysAreStored(string alexaKey, string whoisKey, bool valid)
        {
            TestEnvironment.Start();
            var settings = UserSettings.Load();
            settings.MyAddrUsername = "user";
            settings.MyAddrPassword = "password";
            settings.AlexaKey = alexaKey;
            settings.WhoisKey = whoisKey;
            Assert.Equal(valid, settings.AreMyAddrKeysValid());
        }

        [Fact]
        public void ShippedDataHoldsTheCountriesAndAnEditableCustomUserAgent()
        {
            // No Start call: only shipped data is read. The United Kingdom is listed under the
            // lowercase code "gbr".
            var countries = CountryCodes.Fetch();
            Assert.Contains(countries, c => c.Code == "gbr" && c.Name == "United Kingdom");
            Assert.True(countries.Count > 240);

            var agents = Data.Instance.UserAgents;
            Assert.All(agents.Where(a => a.Name != "Custom"), a => Assert.False(string.IsNullOrEmpty(a.HttpUserAgent)));
            var custom = Assert.Single(agents, a => a.Name == "Custom");
            // The concatenation is empty only when both values are null or empty, so one check
            // covers both agents of the single Custom entry.
            Assert.Equal(string.Empty, custom.HttpUserAgent + custom.BotUserAgent);
        }
    }
}
