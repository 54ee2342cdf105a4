using System.Linq;
using System.Reflection;
using AltaRio.Core.Proxies;
using AltaRio.Core.User;
using Xunit;

namespace AltaRio.Tests
{
    public class DashboardPanelsTests
    {
        /// <summary>A licensed dashboard with its licence controls resynced, as the licence check does after LoadAndEnable (the toolbar shows).</summary>
        static App Open(System.Action<UserSettings> change = null)
        {
            var app = App.Open(change);
            typeof(DashboardWindowController).GetMethod("ResyncLicenseControls", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(app.Dashboard, null);
            return app;
        }

        [Fact]
        public void SettingsPanelApplySavesTheChangedControls()
        {
            var app = Open();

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

            Assert.Contains("[alert] Automatic Connection Optimisation Off", output);
            var saved = UserSettings.Load();
            Assert.True(saved.OverrideThreadCount);
            Assert.Equal(new[] { 12, 45, 2, 100, 512, 4 }, new[] { saved.Threads, saved.ResponseTimeout, saved.ResponseTimeoutRetries, saved.MaximumUrlsPerDomain, saved.MaximumDownloadSize, saved.ProxyReties });
            Assert.Equal(7, saved.SelectedUserAgent);
            Assert.Equal("TestAgent/1.0", saved.UserAgent);
            Assert.True(saved.ProxiesGoogleIndexCheck);
            Assert.True(saved.PinterestShares);
            Assert.Equal(new[] { "10.0.0.1:8080", "10.0.0.2:8080" }, new ProxyManager(true).Fetch());
        }
    }
}
