/*
 * Exposes the dashboard window's controls, panels, toolbar items and one array controller as
 * outlet properties, and turns slider changes into readable label text. Xamarin.Mac assigns each
 * outlet when the window's interface file loads, so these properties stay null until then and code
 * using them must run after loading. Each slider action is bound by its selector string, reads the
 * slider's current integer value and rewrites the matching label. For the size and URL sliders,
 * zero means no limit. The handlers keep no state between calls, so they can fire in any order.
 */
using System;

using AppKit;
using Foundation;
using WebKit;

namespace AltaRio
{
    public partial class DashboardWindowController : NSWindowController
    {
        /// <summary>
        /// The Outlet attribute binds this property by name to a connection in the interface file,
        /// so renaming a property without updating that connection breaks the binding.
        /// </summary>
        [Outlet]
        NSTextField ThreadCountLabel { get; set; }

        [Outlet]
        NSButton SerialCopyButton { get; set; }

        [Outlet]
        NSToolbarItem SerialNumberToolbarItem { get; set; }

        [Outlet]
        NSTextField SerialTextField { get; set; }

        [Outlet]
        NSButton SettingsAccountsFacebookCheckBox { get; set; }

        [Outlet]
        NSButton SettingsAccountsGoogleCheckBox { get; set; }

        [Outlet]
        NSButton SettingsAccountsInstagramCheckBox { get; set; }

        [Outlet]
        NSButton SettingsAccountsLinkedInCheckBox { get; set; }

        [Outlet]
        NSButton SettingsAccountsPinterestCheckBox { get; set; }

        [Outlet]
        NSButton SettingsAccountsTwitterCheckBox { get; set; }

        [Outlet]
        NSButton SettingsAccountsYouTubeCheckBox { get; set; }

        [Outlet]
        NSButton SettingsApplyButton { get; set; }

        [Outlet]
        NSButton SettingsCloseButton { get; set; }

        [Outlet]
        NSTabView SettingsPanelTabs { get; set; }

        [Outlet]
        NSButton SettingsSharesPinterestCheckBox { get; set; }

        [Outlet]
        NSToolbarItem SettingsToolbarItem { get; set; }

        [Outlet]
        NSButton SettingsUClassifyAgeCheckbox { get; set; }

        [Outlet]
        NSButton SettingsUClassifyLanguageCheckbox { get; set; }

        [Outlet]
        NSButton SettingsUClassifyMoodCheckbox { get; set; }

        [Outlet]
        NSButton SettingsUClassifySentimentCheckbox { get; set; }

        [Outlet]
        NSButton SettingsUClassifyTonalityCheckbox { get; set; }

        [Outlet]
        NSButton SettingsUClassifyTopicsCheckbox { get; set; }

        [Outlet]
        NSTextField ShuttingDownLabel { get; set; }

        [Outlet]
        NSProgressIndicator ShuttingDownProgressBar { get; set; }

        [Outlet]
        NSButton SpeedCloseButton { get; set; }

        [Outlet]
        NSComboBox SpeedComboBox { get; set; }

        [Outlet]
        NSButton SpeedPanelApplyButton { get; set; }

        [Outlet]
        NSButton SubmitBugApplyButton { get; set; }

        [Outlet]
        NSButton SubmitBugCloseButton { get; set; }

        [Outlet]
        NSTextField SubmitBugDescriptionLabel { get; set; }

        [Outlet]
        NSButton TextWiseCheckBox { get; set; }

        [Outlet]
        NSComboBox TimeoutComboBox { get; set; }

        [Outlet]
        NSToolbar Toolbar { get; set; }

        /// <summary>
        /// The lower-case name is the outlet name as bound, so its spelling must stay in step with
        /// the interface file.
        /// </summary>
        [Outlet]
        NSButton uClassifyCheckBox { get; set; }

        [Outlet]
        NSButton UpdateButton { get; set; }

        [Outlet]
        NSView UpdateCustomView { get; set; }

        [Outlet]
        NSPanel UpdatePanel { get; set; }

        [Outlet]
        WebView UpdateWebView { get; set; }

        [Outlet]
        NSButton UrlAhrefsCheckBox { get; set; }

        [Outlet]
        NSButton UrlCheckCopyscape { get; set; }

        [Outlet]
        NSTextField URLCountLabel { get; set; }

        /// <summary>
        /// This outlet holds a non-view controller object loaded with the window rather than a
        /// visible control.
        /// </summary>
        [Outlet]
        NSArrayController UrlDataArray { get; set; }

        [Outlet]
        NSButton UrlHarvestEmailsCheckBox { get; set; }

        [Outlet]
        NSButton UrlIndexedCheckbox { get; set; }

        [Outlet]
        NSButton UrlMajesticCheckBox { get; set; }

        [Outlet]
        NSButton UrlMozCheckBox { get; set; }

        [Outlet]
        NSButton UrlMozscapeCheckBox { get; set; }

        [Outlet]
        NSButton UrlSocialAccountsCheckbox { get; set; }

        [Outlet]
        NSButton UrlSocialSharesCheckBox { get; set; }

        [Outlet]
        NSTableHeaderView UrlTableHeader { get; set; }

        [Outlet]
        NSTableView UrlTableView { get; set; }

        [Outlet]
        NSTextField UrlToCheckTextField { get; set; }

        [Outlet]
        NSToolbarItem UserGuideToolbarItem { get; set; }

        [Outlet]
        NSButton WaybackMachineCheckbox { get; set; }

        [Outlet]
        NSButton WhitelistButton { get; set; }

        [Outlet]
        NSPanel SettingsPanel { get; set; }

        [Outlet]
        NSPanel ShuttingDownPanel { get; set; }

        [Outlet]
        NSPanel SubmitBugPanel { get; set; }

        /// <summary>
        /// The outlet name is bound as spelled here.
        /// </summary>
        [Outlet]
        NSPanel SerilaNumberPanel { get; set; }

        [Outlet]
        NSPanel SpeedPanel { get; set; }

        #region UI Actions
        /// <summary>
        /// The trailing colon in the selector means the action passes its sender, which these
        /// handlers ignore because they read the slider outlet directly.
        /// </summary>
        [Action("ConnectionTimeoutSliderChange:")]
        void ConnectionTimeoutSliderChange(NSObject sender)
        {
            // The label is built from the slider's integer value, so a position of 30 shows
            // "Timeout: 30 seconds".
            ConnectionTimeoutLabel.StringValue = "Timeout: " + ConnectionTimeoutSlider.IntValue.ToString() + " seconds";
        }

        [Action("MaximumConnectionSliderChange:")]
        void MaximumConnectionSliderChange(NSObject sender)
        {
            // A slider value of 10 gives "Maximum Connections: 10"; the label always mirrors the
            // slider's current whole-number position.
            MaximumConnectionsLabel.StringValue = "Maximum Connections: " + MaximumConnectionsSlider.IntValue.ToString();
        }

        [Action("MaximumRetriesSliderChange:")]
        void MaximumRetriesSliderChange(NSObject sender)
        {
            // A slider value of 3 gives "Maximum Retries: 3".
            MaximumRetriesLabel.StringValue = "Maximum Retries: " + MaximumRetriesSlider.IntValue.ToString();
        }

        [Action("MaximumSizeSliderChange:")]
        void MaximumSizeSliderChange(NSObject sender)
        {
            // Zero is the slider's no-limit setting, so it gets its own wording instead of a size.
            if (MaximumSizeSlider.IntValue == 0)
            {
                // Without this branch a zero value would show as "Size: 0KB", which would suggest
                // nothing may be fetched.
                MaximumSizeLabel.StringValue = "Unlimited";
            }
            else
            {
                // Any non-zero value is shown in kilobytes, for example 512 becomes "Size: 512KB".
                MaximumSizeLabel.StringValue = string.Format("Size: {0}KB", MaximumSizeSlider.IntValue);
            }
        }

        [Action("MaximumUrlsSliderChange:")]
        void MaximumUrlsSliderChange(NSObject sender)
        {
            // Zero here also means no cap on the number of URLs.
            if (MaximumUrlsSlider.IntValue == 0)
            {
                // This replaces "Maximum URLs: 0", which would read as a limit of none.
                MaximumUrlsLabel.StringValue = "All URLs";
            }
            else
            {
                // A non-zero value is shown as a count, for example 250 becomes "Maximum URLs:
                // 250".
                MaximumUrlsLabel.StringValue = "Maximum URLs: " + MaximumUrlsSlider.IntValue.ToString();
            }
        }
        #endregion
    }
}
