/*
 * Exercises the dashboard's secondary sheets and windows by replaying UI steps through App.Do.
 * These include Accounts, the URL lists, the scraper, the proxy checker, bug reports, the close
 * prompt and the licence controls. Results are read back from UserSettings, the list clients, the
 * log file or the pasteboard. Several tests serve pages from a local TestSite, and tests that
 * change process-wide state put it back in a finally block.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using AltaRio.Core.LinkAnaylzer;
using AltaRio.Core.Proxies;
using AltaRio.Core.Scrapers;
using AltaRio.Core.User;
using AppKit;
using Xunit;

namespace AltaRio.Tests
{
    public class DashboardWindowsTests
    {
        [Fact]
        public void CheckboxesSaveTheirSettingOrPromptForCredentialsAndProxies()
        {
            var app = App.Open();

            // Copyscape has no credentials, so its click raises an alert, and "Yes" opens the
            // Accounts sheet on the copyscape tab. The Google Index click warns about proxies and
            // is answered "No".
            string output = app.Do(
                "click WaybackMachineCheckbox",
                "click UrlCheckCopyscape", "Yes",
                "wait [sheet] Accounts",
                "show AccountsTabView",
                "click DoneButton",
                "wait [sheet ended] Accounts",
                "click UrlIndexedCheckbox", "No");

            var saved = UserSettings.Load();
            Assert.True(saved.CheckArchive);
            Assert.Contains("[alert] Copyscape | You have not entered your Copyscape API credentials. Would you like to do it now? | Yes, No", output);
            Assert.Contains("[value] AccountsTabView = copyscape", output);
            // Closing the Accounts sheet without credentials leaves Copyscape off. The Google
            // Index box is saved on even though the proxies advice was declined.
            Assert.False(saved.CheckCopyscape);
            Assert.Contains("[alert] Google Index | It is recommended you USE proxies", output);
            Assert.True(saved.UrlCheckGoogleIndex);
        }

        [Fact]
        public void AccountsWindowTestsAhrefsShowsCreditsAndSavesFieldsOnDone()
        {
            var app = App.Open();

            string output = app.Do(
                "click UrlAhrefsCheckBox", "Yes",
                "wait [sheet] Accounts",
                "type AhrefsAccessTokenTextField ahrefs-token-01",
                "click AhrefsTestButton",
                "1",
                "show AhrefsCredits",
                "type CopyscapeUsernameTextField copyuser",
                "type GoogleApiKeyTextField page-key",
                "click DoneButton",
                "wait [sheet ended] Accounts");

            Assert.Contains("[alert] Success | Ahrefs connected successfully! | OK", output);
            // The credit count is whatever number the service reports, so only its digits are
            // matched.
            Assert.Matches(@"\[value\] AhrefsCredits = Credits Remaining: \d+", output);
            var saved = UserSettings.Load();
            Assert.Equal("ahrefs-token-01", saved.AhrefsToken);
            Assert.Equal("copyuser", saved.CopyscapeUsername);
            // Fields typed on the sheet, including ones unrelated to the Ahrefs test, are stored
            // once Done is clicked.
            Assert.Equal("page-key", saved.GoogleApiKey);
        }

        [Fact]
        public void AccountsWindowMyAddrConnectShowsTheProgressSheetWhileTheKeysAreFetched()
        {
            var app = App.Open();
            string services = TestEnvironment.ServicesUrl;
            // The one-second Delay keeps the key request pending, so the progress sheet is still
            // up when its label is read.
            using (var myAddr = new TestSite { Delay = 1000 })
            {
                myAddr.Add("/my-addr.com/api/get_keys", "{\"alexa_key\":\"alexa-01\",\"whois_key\":\"whois-01\"}");
                // Pointing the services URL at the test site sends the MY-Addr key request there,
                // under a path carrying the my-addr.com host name. The previous value is restored
                // in finally so later tests reach the usual services.
                System.Environment.SetEnvironmentVariable(AltaRio.Core.ServicesUrl.Variable, myAddr.Root);
                try
                {
                    string output = app.Do(
                        "click AccountsToolbarItem",
                        "wait [sheet] Accounts",
                        "type MyAddrUsernameTexField seo@example.com",
                        "type MyAddrPasswordTexField secret",
                        "click MyAddrConnectButton",
                        "show ProgressLabel",
                        "wait [sheet ended] Connecting",
                        "click DoneButton",
                        "wait [sheet ended] Accounts");

                    Assert.Contains("[value] ProgressLabel = Please waiting...connecting to MY-Addr.com", output);
                }
                finally
                {
                    System.Environment.SetEnvironmentVariable(AltaRio.Core.ServicesUrl.Variable, services);
                }
            }

            // The two keys served by the test site end up in the settings as AlexaKey and
            // WhoisKey.
            var saved = UserSettings.Load();
            Assert.Equal("alexa-01", saved.AlexaKey);
            Assert.Equal("whois-01", saved.WhoisKey);
        }

        [Fact]
        public void AccountsWindowOpenedAgainKeepsTheDashboardChangesMadeInBetween()
        {
            var app = App.Open();

            // The archive checkbox changes between two Accounts sessions. Done on the second
            // session must store the new username while keeping that change.
            app.Do(
                "click AccountsToolbarItem",
                "wait [sheet] Accounts",
                "click DoneButton",
                "wait [sheet ended] Accounts",
                "click WaybackMachineCheckbox",
                "click AccountsToolbarItem",
                "wait [sheet] Accounts",
                "type CopyscapeUsernameTextField copyuser",
                "click DoneButton",
                "wait [sheet ended] Accounts");

            var saved = UserSettings.Load();
            Assert.True(saved.CheckArchive);
            Assert.Equal("copyuser", saved.CopyscapeUsername);
        }

        [Fact]
        public void WhitelistAndBlacklistWindowsSaveTheirLists()
        {
            var app = App.Open();

            // Both sheets use a text view named UrlsTextView and a SaveButton, and the sheet-ended
            // waits keep each set of steps on its own sheet.
            app.Do(
                "click WhitelistButton",
                @"type UrlsTextView http://friend.example/\nhttp://partner.example/",
                "click SaveButton",
                "wait [sheet ended] URL Whitelist",
                "click BlacklistButton",
                "type UrlsTextView http://spam.example/",
                "click SaveButton",
                "wait [sheet ended] URL Blacklist");

            Assert.Equal(new[] { "http://friend.example/", "http://partner.example/" }, UrlWhitelistClient.Fetch());
            Assert.Equal(new[] { "http://spam.example/" }, UrlBlacklistClient.Fetch());
        }

        [Fact]
        public void CustomScraperAndScreenCaptureApplySaveTheirSettings()
        {
            var app = App.Open();

            app.Do(
                "click ScrapeDataCheckbox",
                "wait [sheet] Custom Scraper",
                "choose Data1TypeCombo 1",
                "type Data1SelectorTextbox h1.title",
                "click ApplyButton",
                "wait [sheet ended] Custom Scraper",
                "click ScreenCaptureCheckbox",
                "wait [sheet] Screen Capture",
                "click CaptureEntirePageCheckbox",
                "choose ScreenCaptureRenderTimeoutCombo 9",
                "click ApplyButton",
                "wait [sheet ended] Screen Capture");

            // Type item 1 is saved as CustomScrapeType.Css. Render timeout item 9 is saved as 10,
            // one more than its index.
            var saved = UserSettings.Load();
            Assert.True(saved.ScrapeData);
            Assert.Equal(CustomScrapeType.Css, saved.CustomScrapeItems[0].ScrapeType);
            Assert.Equal("h1.title", saved.CustomScrapeItems[0].Lookup);
            Assert.True(saved.ScreenCapture);
            Assert.True(saved.ScreenCaptureEntirePage);
            Assert.Equal(10, saved.ScreenCaptureTimeout);
        }

        [Fact]
        public void ProxyCheckerShowsWhichSavedProxiesWork()
        {
            var app = App.Open();
            using (var proxy = new TestSite())
            {
                // The checker fetches the Google home page through each proxy, so the working
                // proxy must serve it.
                proxy.Add("/www.google.com/", "<html><body>Google</body></html>");
                string working = proxy.Root.Substring(7).TrimEnd('/');
                string refusing = "127.0.0.1:" + TestEnvironment.FreePort();
                new ProxyManager(false).Save(new[] { working, refusing });

                // The key chord opens the Proxy Checker sheet, which checks the two proxies saved
                // above.
                string output = app.Do(
                    "key shift 35",
                    "wait [sheet] Proxy Checker",
                    "click CheckButton",
                    "show ResultsTextView");

                Assert.Contains(working + " - working", output);
                Assert.Contains(refusing + " - failed", output);
                Assert.Contains("1 of 2 proxies working", output);
            }
        }

        [Fact]
        public void BugReportReachesTheVendor()
        {
            var app = App.Open();

            string output = app.Do(
                "key shift control 11",
                "wait [sheet] Submit a Bug",
                "type ProxiesNameTextField Ann Lee",
                "type ProxiesEmailTextFeild ann@example.com",
                "type ProxiesBugTextField The export stalls at 50%",
                "click SubmitBugApplyButton",
                "1");

            Assert.Contains("[alert] Bug Sent!", output);
            // Delivery is checked in the test log, where the report is one tab-separated line
            // marked "bug" that holds the text and the sender's email.
            Assert.Contains(File.ReadAllLines(TestEnvironment.LogPath), line => line.Contains("\tbug\t") && line.Contains("The export stalls at 50%") && line.Contains("ann@example.com"));
        }

        [Fact]
        public void ClosingTheDashboardAsksAndEndsTheProgramOnYes()
        {
            var app = App.Open();
            // Every other window is ordered out, so the close steps act on the dashboard alone.
            foreach (var window in NSApplication.SharedApplication.Windows.Where(w => w != app.Dashboard.Window))
            {
                window.OrderOut(null);
            }

            try
            {
                // Answering "No" keeps the session: the prompt lists No first and nothing is
                // closed. "Yes" then quits.
                string kept = app.Do("close", "No");
                Assert.Contains("[alert] Closing AltaRio Session | Are you sure you want to close this profiling session? | No, Yes", kept);
                Assert.DoesNotContain("[closed] ", kept);

                string closed = app.Do("close", "Yes");
                Assert.Contains("[quit]", closed);
            }
            finally
            {
                // The private static _close field is set back to false whether or not the steps
                // above failed, so later tests in the same process start with it cleared.
                typeof(AppDelegate).GetField("_close", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            }
        }

        [Fact]
        public void LicenceControlsShowTheLicenceAndTheSerialSheetCopiesTheSerial()
        {
            var app = App.Open();
            // The serial is set on the licence first, then the private ResyncLicenseControls is
            // invoked so the title, toolbar items and serial sheet reflect it.
            app.Licensing.License.SerialNumber = "SERIAL-OF-THE-TEST-LICENCE";
            typeof(DashboardWindowController).GetMethod("ResyncLicenseControls", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(app.Dashboard, null);

            string output = app.Do(
                "show DeactivateLicenseToolbarItem",
                "click SerialNumberToolbarItem",
                "wait [sheet] Serial Number",
                "click SerialCopyButton",
                "click SerialCloseButton",
                "wait [sheet ended] Serial Number");

            Assert.Equal("AltaRio v1.0 | Standard License for Tester", app.Dashboard.Window.Title);
            Assert.Contains("[value] DeactivateLicenseToolbarItem = Deactivate License", output);
            // The copy button puts the serial on the general pasteboard as a string under the
            // "NSStringPboardType" type.
            Assert.Equal("SERIAL-OF-THE-TEST-LICENCE", NSPasteboard.GeneralPasteboard.GetStringForType("NSStringPboardType"));
        }
    }
}
