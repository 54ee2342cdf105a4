/*
 * Connects the dashboard's settings controls to the user settings. It fills the segment,
 * HTML-rendering and render-timeout combo boxes, then gives each check box an Activated handler
 * that writes its state into the settings and saves them. Boxes that need credentials pass a
 * validity test: if the test fails, the box is unticked and the user is offered the accounts
 * window on a named tab. Proxy-dependent boxes store their state first, then look up saved proxies
 * through ProxyManager and may open the settings panel so proxies can be added. All handlers share
 * _userSettings and the UserSettings members, so each one saves right after changing them.
 */
using System;
using AppKit;
using Foundation;
using CaldeLix.Mac;
using AltaRio;
using AltaRio.Core.Proxies;
using AltaRio.Core.User;

#pragma warning disable 618

namespace AltaRio
{
    public partial class DashboardWindowController : NSWindowController
    {
        /// <summary>
        /// The outlets must already be connected when this runs. Each call appends another set of
        /// items and another handler to every control, so calling it twice would duplicate the list
        /// entries and make every click save twice.
        /// </summary>
        private void InitSettingsControls()
        {
            // Items are appended in order, so index 0 is "All Visits". SelectItem(0) below relies
            // on that to show it as the default.
            SegmentsComboBox.Add(NSObject.FromObject("All Visits"));
            SegmentsComboBox.Add(NSObject.FromObject("New Visitors"));
            SegmentsComboBox.Add(NSObject.FromObject("Returning Visitors"));
            SegmentsComboBox.Add(NSObject.FromObject("Paid Search Traffic"));
            SegmentsComboBox.Add(NSObject.FromObject("Non-paid Search Traffic"));
            SegmentsComboBox.Add(NSObject.FromObject("Search Traffic"));
            SegmentsComboBox.Add(NSObject.FromObject("Direct Traffic"));
            SegmentsComboBox.Add(NSObject.FromObject("Referral Traffic"));
            SegmentsComboBox.Add(NSObject.FromObject("Visits with Conversions"));
            SegmentsComboBox.Add(NSObject.FromObject("Visits with Transactions"));
            SegmentsComboBox.Add(NSObject.FromObject("Mobile and Tablet Traffic"));
            SegmentsComboBox.Add(NSObject.FromObject("Non-bounce Visits"));
            SegmentsComboBox.Add(NSObject.FromObject("Tablet Traffic"));
            SegmentsComboBox.Add(NSObject.FromObject("Mobile Traffic"));
            SegmentsComboBox.SelectItem(0);
            // Turning off editing limits the user to the listed segments instead of free text.
            SegmentsComboBox.Editable = false;

            HtmlRenderingTypeCombo.Add(NSObject.FromObject("Text"));
            HtmlRenderingTypeCombo.Add(NSObject.FromObject("Chrome"));
            HtmlRenderingTypeCombo.SelectItem(0);
            HtmlRenderingTypeCombo.Editable = false;
            // SelectedValue is the NSObject built from the string, so ToString gives back the
            // displayed text. Only an exact "Chrome" sets UseChrome, and the same flag enables or
            // greys out the timeout combo.
            HtmlRenderingTypeCombo.Activated += (sender, e) =>
            {
                UserSettings.UseChrome = HtmlRenderingTypeCombo.SelectedValue.ToString() == "Chrome";
                RenderTimeoutCombo.Enabled = UserSettings.UseChrome;
            };

            // The numbers 0 through 10 go in as NSNumber items, so each item's index equals its
            // value. SelectItem(2) below therefore shows 2.
            for (var i = 0; i < 11; i++)
            {
                RenderTimeoutCombo.Add(NSObject.FromObject(i));
            }
            // The timeout starts disabled because the rendering combo starts on "Text". It is
            // enabled only when the Chrome item is chosen.
            RenderTimeoutCombo.Enabled = false;
            RenderTimeoutCombo.SelectItem(2);
            RenderTimeoutCombo.Editable = false;
            RenderTimeoutCombo.Activated += (sender, e) =>
            {
                // The selected item is cast back to NSNumber. For example, picking the fourth
                // entry gives Int32Value 3.
                UserSettings.RenderingTimeout = ((NSNumber)RenderTimeoutCombo.SelectedValue).Int32Value;
            };

            ScrapeDataCheckbox.Activated += (sender, e) =>
            {
                // The new state is saved before the sheet opens. After OpenSheet, _userSettings is
                // reloaded, so the in-memory copy is replaced by whatever is stored at that point.
                _userSettings.ScrapeData = ScrapeDataCheckbox.State == NSCellStateValue.On;
                UserSettings.Save(_userSettings);

                // Unticking only saves; the scraper sheet is shown only when the box is turned on.
                if (_userSettings.ScrapeData)
                {
                    var window = new CustomScraperWindowController {};
                    OpenSheet(window.Window);
                    _userSettings = UserSettings.Load();
                }
            };

            // Follows the same save, open sheet, then reload order as the scrape box, using the
            // screen-capture sheet.
            ScreenCaptureCheckbox.Activated += (sender, e) =>
            {
                _userSettings.ScreenCapture = ScreenCaptureCheckbox.State == NSCellStateValue.On;
                UserSettings.Save(_userSettings);

                if (_userSettings.ScreenCapture)
                {
                    var window = new ScreenCaptureWindowController {};
                    OpenSheet(window.Window);
                    _userSettings = UserSettings.Load();
                }
            };

            // These boxes have no prerequisite. Each passes only a setter lambda that copies the
            // checked state into the matching _userSettings flag.
            CreateCheckBoxAction(WaybackMachineCheckbox, isChecked => _userSettings.CheckArchive = isChecked);
            CreateCheckBoxAction(DomainHarvestEmailsCheckBox, isChecked => _userSettings.DomainCheckEmailAddresses = isChecked);
            CreateCheckBoxAction(DomainIpAddressCheckBox, isChecked => _userSettings.IpAddress = isChecked);
            CreateCheckBoxAction(DomainSiteTypeCheckBox, isChecked => _userSettings.SiteType = isChecked);
            CreateCheckBoxAction(DomainSocialAccountsCheckBox, isChecked => _userSettings.DomainCheckSocialNetworks = isChecked);
            CreateCheckBoxAction(UrlSocialAccountsCheckbox, isChecked => _userSettings.UrlCheckSocialNetworks = isChecked);
            CreateCheckBoxAction(UrlSocialSharesCheckBox, isChecked => _userSettings.UrlCheckSocialMetrics = isChecked);
            CreateCheckBoxAction(DomainSocialSharesCheckBox, isChecked => _userSettings.DomainCheckSocialMetrics = isChecked);
            CreateCheckBoxAction(CheckGoogleAnalyticsCheckBox, isChecked => _userSettings.CheckGoogleAnalytics = isChecked);
            CreateCheckBoxAction(SearchAnalyticsCheckbox, isChecked => _userSettings.GoogleSearchConsole = isChecked);
            // Each box here passes an alert title, a message, a validity test, a setter and the
            // accounts tab to open. For example, with an empty AhrefsToken, ticking
            // DomainAhrefsCheckBox fails the test, so the box snaps back off and the alert
            // appears.
            CreateCheckBoxAction(DomainAhrefsCheckBox, "Ahrefs", "You have not connected your Ahrefs account.",
                () => !string.IsNullOrEmpty(_userSettings.AhrefsToken), isChecked => _userSettings.CheckDomainAhrefs = isChecked, "ahrefs");
            // These three boxes share the AreMyAddrKeysValid test and the "myaddr" tab, so one set
            // of credentials governs all of them.
            CreateCheckBoxAction(DomainAlexaCheckBox, "Alexa", "You have not entered your MY-Addr.com credentials.",
                () => _userSettings.AreMyAddrKeysValid(), isChecked => _userSettings.CheckAlexa = isChecked, "myaddr");
            CreateCheckBoxAction(DomainWhoisCheckBox, "Whois", "You have not entered your MY-Addr.com credentials.",
                () => _userSettings.AreMyAddrKeysValid(), isChecked => _userSettings.Whois = isChecked, "myaddr");
            CreateCheckBoxAction(DomainWhoisEmailsCheckBox, "Whois", "You have not entered your MY-Addr.com credentials.",
                () => _userSettings.AreMyAddrKeysValid(), isChecked => _userSettings.WhoisEmails = isChecked, "myaddr");
            // The two page-speed boxes and MobileFriendlyCheckbox all require a non-empty
            // GoogleApiKey and send the user to the "google" tab.
            CreateCheckBoxAction(PageSpeedDesktopPerformance, "Google PageSpeed API", "You have not entered your Google PageSpeed API key.",
                () => !string.IsNullOrEmpty(_userSettings.GoogleApiKey), isChecked => _userSettings.CheckDesktopPageSpeed = isChecked, "google");
            CreateCheckBoxAction(PageSpeedMobilePerformance, "Google PageSpeed API", "You have not entered your Google PageSpeed API key.",
                () => !string.IsNullOrEmpty(_userSettings.GoogleApiKey), isChecked => _userSettings.CheckMobilePageSpeed = isChecked, "google");
            CreateCheckBoxAction(MobileFriendlyCheckbox, "Google PageSpeed API", "You have not entered your Google PageSpeed API key.",
                () => !string.IsNullOrEmpty(_userSettings.GoogleApiKey), isChecked => _userSettings.CheckMobileFriendly = isChecked, "google");

            // A second group of boxes with no prerequisite, holding URL-level flags.
            CreateCheckBoxAction(UrlHarvestEmailsCheckBox, isChecked => _userSettings.UrlCheckEmailAddresses = isChecked);
            CreateCheckBoxAction(HttpStatusCheckBox, isChecked => _userSettings.UrlCheckHttpStatus = isChecked);
            CreateCheckBoxAction(UrlSocialSharesCheckBox, isChecked => _userSettings.UrlCheckSocialMetrics = isChecked);
            CreateCheckBoxAction(ReadabilityCheckBox, isChecked => _userSettings.UrlTextAnalysis = isChecked);
            CreateCheckBoxAction(CheckRobotsCheckBox, isChecked => _userSettings.CheckRobotsFile = isChecked);
            // Both the API key and the username must be non-empty. The single & evaluates both
            // sides, which gives the same result as && here.
            CreateCheckBoxAction(UrlCheckCopyscape, "Copyscape", "You have not entered your Copyscape API credentials.",
                () => !string.IsNullOrEmpty(_userSettings.CopyscapeApiKey) & !string.IsNullOrEmpty(_userSettings.CopyscapeUsername), isChecked => _userSettings.CheckCopyscape = isChecked, "copyscape");
            CreateCheckBoxAction(UrlAhrefsCheckBox, "Ahrefs", "You have not connected your Ahrefs account.",
                () => !string.IsNullOrEmpty(_userSettings.AhrefsToken), isChecked => _userSettings.CheckUrlAhrefs = isChecked, "ahrefs");
            CreateCheckBoxAction(uClassifyCheckBox, "uClassify", "You have not entered your uClassify read API key.",
                () => !string.IsNullOrEmpty(_userSettings.UClassifyReadApiKey), isChecked => _userSettings.CheckUClassify = isChecked, "uclassify");
            // This box checks SafeBrowsingApi rather than GoogleApiKey, yet it sends the user to
            // the same "google" tab.
            CreateCheckBoxAction(MalwareCheckbox, "Malware and Phishing Check", "Your Google Safe Browsing API key is missing.",
                () => !string.IsNullOrEmpty(_userSettings.SafeBrowsingApi), isChecked => _userSettings.CheckMalware = isChecked, "google");

            // All three proxy-backed boxes use ProxiesGoogleIndexCheck as their use-proxies
            // switch. Answering Yes in one box's prompt therefore turns proxies on for all three.
            CreateCheckBoxActionForProxies(BingLinksCheckbox, "Bing Outbound Link Statistics", "It is recommended you use proxies to check Bing's outbound link statistics.",
                () =>
                {
                    // Returns true only when proxy use is switched on and Fetch yields a non-empty
                    // array. A null result counts as no proxies.
                    if (!UserSettings.ProxiesGoogleIndexCheck) return false;
                    var proxyManager = new ProxyManager(true);
                    var proxies = proxyManager.Fetch();
                    return proxies != null && proxies.Length != 0;
                }, isChecked => _userSettings.BingOutLinkStats = isChecked);
            CreateCheckBoxActionForProxies(DomainIndexedCheckbox, "Google Index", "It is recommended you use proxies to check if a Domain is indexed in Google.",
                () =>
                {
                    if (!UserSettings.ProxiesGoogleIndexCheck) return false;
                    var proxyManager = new ProxyManager(true);
                    var proxies = proxyManager.Fetch();
                    return proxies != null && proxies.Length != 0;
                }, isChecked => _userSettings.DomainCheckGoogleIndex = isChecked);
            CreateCheckBoxActionForProxies(UrlIndexedCheckbox, "Google Index", "It is recommended you use proxies to check if a URL is indexed in Google.",
                () =>
                {
                    if (!UserSettings.ProxiesGoogleIndexCheck) return false;
                    var proxyManager = new ProxyManager(true);
                    var proxies = proxyManager.Fetch();
                    return proxies != null && proxies.Length != 0;
                }, isChecked => _userSettings.UrlCheckGoogleIndex = isChecked);

            // Missing credentials never block the box. When either the access id or the secret key
            // is empty, an informational note about the free allowance is shown and the checked
            // state is still stored.
            UrlMozscapeCheckBox.Activated += (sender, e) =>
            {
                var isChecked = UrlMozscapeCheckBox.State == NSCellStateValue.On;
                if (isChecked)
                {
                    if (string.IsNullOrEmpty(UserSettings.MozscapeAccessId) ||
                        string.IsNullOrEmpty(UserSettings.MozscapeSecretKey))
                    {
                        InitFreeMozMessageBox();
                    }
                }

                // This runs whether or not the note was shown, so a ticked box is always saved as
                // on.
                UserSettings.UrlCheckMozscape = isChecked;
                SaveUserSettings();
            };
            DomainMozCheckBox.Activated += (sender, e) =>
            {
                var isChecked = DomainMozCheckBox.State == NSCellStateValue.On;
                if (isChecked)
                {
                    if (string.IsNullOrEmpty(UserSettings.MozscapeAccessId) ||
                        string.IsNullOrEmpty(UserSettings.MozscapeSecretKey))
                    {
                        InitFreeMozMessageBox();
                    }
                }

                UserSettings.DomainCheckMozscape = isChecked;
                SaveUserSettings();
            };
            // Same pattern as the two boxes above, but it depends on a single access token rather
            // than a pair of keys.
            DomainMajesticCheckBox.Activated += (sender, e) =>
            {
                var isChecked = DomainMajesticCheckBox.State == NSCellStateValue.On;
                if (isChecked && string.IsNullOrEmpty(UserSettings.MajesticSEOAccessToken))
                {
                    InitFreeMajesticMessageBox();
                }

                UserSettings.DomainCheckMajesticSeo = isChecked;
                SaveUserSettings();
            };
            UrlMajesticCheckBox.Activated += (sender, e) =>
            {
                var isChecked = UrlMajesticCheckBox.State == NSCellStateValue.On;
                if (isChecked && string.IsNullOrEmpty(UserSettings.MajesticSEOAccessToken))
                {
                    InitFreeMajesticMessageBox();
                }

                UserSettings.UrlCheckMajesticSeo = isChecked;
                SaveUserSettings();
            };
        }

        /// <summary>
        /// Shows a one-button sheet on this window. The result of RunSheetModal is ignored because
        /// OK is the only choice, and the using block disposes the alert once the call returns.
        /// </summary>
        private void InitFreeMozMessageBox()
        {
            using (var alert = new NSAlert())
            {
                alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                alert.AlertStyle = NSAlertStyle.Informational;
                alert.MessageText = "Moz Usage";
                alert.InformativeText = "As part of your subscription, you get 500 free Moz requests per day. " +
                                        "You can get more by connecting to your Moz account in the Accounts section.";
                alert.AddButton("OK");
                alert.RunSheetModal(Window, NSApplication.SharedApplication);
            }
        }

        /// <summary>
        /// Same sheet as InitFreeMozMessageBox, with the Majestic wording.
        /// </summary>
        private void InitFreeMajesticMessageBox()
        {
            using (var alert = new NSAlert())
            {
                alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                alert.AlertStyle = NSAlertStyle.Informational;
                alert.MessageText = "Majestic Usage";
                alert.InformativeText = "As part of your subscription, you get 500 free Majestic requests per day." +
                                        " You can get more by connecting to your Majestic account in the Accounts section.";
                alert.AddButton("OK");
                alert.RunSheetModal(Window, NSApplication.SharedApplication);
            }
        }

        /// <summary>
        /// Attaches a handler that stores the box's state only when it is unticked or when
        /// isValidAction passes. A ticked box that fails the test is reset to Off and never reaches
        /// updateAction, so its stored flag keeps its previous value. tab names the accounts
        /// section to open if the user answers Yes.
        /// </summary>
        private void CreateCheckBoxAction(
            NSButton checkBox, string title, string message, Func<bool> isValidAction, Action<bool> updateAction,
            string tab)
        {
            checkBox.Activated += (sender, e) =>
            {
                var isChecked = checkBox.State == NSCellStateValue.On;
                // isValidAction runs only for a ticked box, so unticking never requires
                // credentials.
                if (isChecked && !isValidAction())
                {
                    // The box is reverted before the alert, so it matches the unchanged stored
                    // setting whichever answer is given.
                    checkBox.State = NSCellStateValue.Off;
                    using (var alert = new NSAlert())
                    {
                        alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                        alert.AlertStyle = NSAlertStyle.Critical;
                        alert.MessageText = title;
                        alert.InformativeText = message + " Would you like to do it now?";
                        alert.AddButton("Yes");
                        alert.AddButton("No");
                        // AppKit returns 1000 for the first added button, which here is "Yes".
                        if (alert.RunSheetModal(Window, NSApplication.SharedApplication) == 1000)
                        {
                            // After the accounts window call, settings are reloaded and the two
                            // resync calls run, so newly entered credentials are picked up. This
                            // handler does not tick the box again; the user has to tick it once
                            // more.
                            AppDelegate.Instance.OpenAccountsWindow(tab);
                            ReloadUserSettings();
                            ResyncMajestic();
                            ResyncMoz();
                        }
                    }
                }
                else
                {
                    updateAction(isChecked);
                    SaveUserSettings();
                }
            };
        }

        /// <summary>
        /// Unlike CreateCheckBoxAction, the new state is stored and saved first, so a ticked box
        /// stays on even without proxies unless the user chooses to add them. Three cases follow:
        /// proxies enabled and present returns quietly, proxies saved but disabled asks whether to
        /// enable them, and none saved asks whether to add some.
        /// </summary>
        private void CreateCheckBoxActionForProxies(
            NSButton checkBox, string title, string message, Func<bool> isValidAction, Action<bool> updateAction)
        {
            checkBox.Activated += (sender, e) =>
            {
                var isChecked = checkBox.State == NSCellStateValue.On;

                updateAction(isChecked);
                SaveUserSettings();

                // Unticking needs no proxy check, since the off state is already saved.
                if (!isChecked) return;

                // Proxies are fetched fresh on every click. A null result and an empty array both
                // count as having none.
                var proxyManager = new ProxyManager(true);
                var proxies = proxyManager.Fetch();
                var hasProxies = proxies != null && proxies.Length != 0;
                var useProxies = UserSettings.ProxiesGoogleIndexCheck;

                // Happy
                if (useProxies && hasProxies)
                {
                    return;
                }
                else if (!useProxies && hasProxies)
                {
                    // Proxies exist but are turned off. "Yes" switches ProxiesGoogleIndexCheck on;
                    // "No" leaves the box ticked with proxy use off.
                    var informativeText =
                        "It looks like you have some proxies saved, but you have not chosen to use them. " +
                        "It is recommended you USE proxies for this task, so you don't get your IP Address blocked or banned." +
                        "  \n\nClick YES if you would like to use them, or NO to continue with using random delay between queries.";

                    using (var alert = new NSAlert())
                    {
                        alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                        alert.AlertStyle = NSAlertStyle.Critical;
                        alert.MessageText = title;
                        alert.InformativeText = informativeText;
                        alert.AddButton("Yes");
                        alert.AddButton("No");
                        if (alert.RunSheetModal(Window, NSApplication.SharedApplication) == 1000)
                        {
                            UserSettings.ProxiesGoogleIndexCheck = true;
                            SaveUserSettings();
                        }
                    }

                    return;
                }
                else if (!hasProxies)
                {
                    // Reached whenever no proxies are saved, whatever useProxies is. "No" returns
                    // with the ticked state already stored.
                    var informativeText =
                        "It is recommended you USE proxies for this task, so you don't get your IP Address blocked or banned. " +
                        "\n\nClick YES if you would like to add some now, or NO to continue with using random delay between queries.";

                    using (var alert = new NSAlert())
                    {
                        alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                        alert.AlertStyle = NSAlertStyle.Critical;
                        alert.MessageText = title;
                        alert.InformativeText = informativeText;
                        alert.AddButton("Yes");
                        alert.AddButton("No");
                        if (alert.RunSheetModal(Window, NSApplication.SharedApplication) != 1000)
                        {
                            SaveUserSettings();
                            return;
                        }
                    }

                    // Before the settings panel opens, the box and its flag are turned off and
                    // proxy use is switched on. If the panel is closed without adding proxies, the
                    // feature therefore stays off.
                    checkBox.Checked(false);
                    updateAction(false);
                    UserSettings.ProxiesGoogleIndexCheck = true;
                    SaveUserSettings();
                    // After the panel call, settings are reloaded and the same ProxyManager is
                    // asked again. The box is ticked again only if proxies now exist and use is
                    // still on.
                    OpenSettingsPanel(6);
                    ReloadUserSettings();
                    proxies = proxyManager.Fetch();
                    hasProxies = proxies != null && proxies.Length != 0;
                    useProxies = UserSettings.ProxiesGoogleIndexCheck;

                    if (useProxies && hasProxies)
                    {
                        checkBox.Checked(true);
                        updateAction(true);
                        SaveUserSettings();
                    }
                }
            };
        }

        /// <summary>
        /// Follows the same flow as CreateCheckBoxActionForProxies but is keyed on
        /// ProxiesDropHistory and is stricter. A ticked box stays on only if proxies end up both
        /// enabled and present, and every "No" answer turns the feature off.
        /// </summary>
        private void CreateCheckBoxActionForDropHistoryProxies(
            NSButton checkBox, string title, Action<bool> updateAction)
        {
            checkBox.Activated += (sender, e) =>
            {
                var isChecked = checkBox.State == NSCellStateValue.On;

                updateAction(isChecked);
                SaveUserSettings();

                if (!isChecked) return;

                var proxyManager = new ProxyManager(true);
                var proxies = proxyManager.Fetch();
                var hasProxies = proxies != null && proxies.Length != 0;
                var useProxies = UserSettings.ProxiesDropHistory;

                // Happy
                if (useProxies && hasProxies)
                {
                    return;
                }
                else if (!useProxies && hasProxies)
                {
                    // The message asks for one working proxy per five domains, but the code only
                    // checks that at least one proxy exists.
                    var informativeText =
                        "It looks like you have some proxies saved, but you have not chosen to use them. " +
                        "You need USE proxies to check domain history, as you can only check 5 domains per hour from a single IP Address.  " +
                        "Please ensure you have 1 working proxy for every 5 domains you want to check." +
                        " \n\nClick YES if you would like to use them, or NO to turn this feature off.";

                    using (var alert = new NSAlert())
                    {
                        alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                        alert.AlertStyle = NSAlertStyle.Critical;
                        alert.MessageText = title;
                        alert.InformativeText = informativeText;
                        alert.AddButton("Yes");
                        alert.AddButton("No");
                        if (alert.RunSheetModal(Window, NSApplication.SharedApplication) == 1000)
                        {
                            // Enabling proxy use is enough here, because proxies are already known
                            // to exist; the box stays ticked.
                            UserSettings.ProxiesDropHistory = true;
                            SaveUserSettings();
                            return;
                        }

                        // Reached only when "No" is chosen. The box and the stored setting are
                        // both turned off.
                        checkBox.Checked(false);
                        updateAction(false);
                        SaveUserSettings();
                    }
                }
                else if (!hasProxies)
                {
                    // Unlike the Google-index variant, the box is turned off before the prompt, so
                    // both answers start from off.
                    checkBox.Checked(false);
                    updateAction(false);
                    SaveUserSettings();

                    var informativeText =
                        "You have to USE proxies to check domain history, as you can only check 5 domains per hour from a single IP Address. " +
                        "Please ensure you have 1 working proxy for every 5 domains you want to check. " +
                        "\n\nClick YES if you would like to add some now, or NO to turn this feature off.";

                    using (var alert = new NSAlert())
                    {
                        alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                        alert.AlertStyle = NSAlertStyle.Critical;
                        alert.MessageText = title;
                        alert.InformativeText = informativeText;
                        alert.AddButton("Yes");
                        alert.AddButton("No");
                        if (alert.RunSheetModal(Window, NSApplication.SharedApplication) != 1000)
                        {
                            // The flag is already off; this save just persists that before
                            // leaving.
                            SaveUserSettings();
                            return;
                        }
                    }

                    // Proxy use is switched on before the settings panel opens, so any proxies
                    // added there take effect on the recheck below.
                    UserSettings.ProxiesDropHistory = true;
                    SaveUserSettings();
                    OpenSettingsPanel(6);
                    ReloadUserSettings();
                    proxies = proxyManager.Fetch();
                    hasProxies = proxies != null && proxies.Length != 0;
                    useProxies = UserSettings.ProxiesDropHistory;

                    // The box is ticked again only when the reload shows proxy use still on and at
                    // least one proxy saved; otherwise it stays off.
                    if (useProxies && hasProxies)
                    {
                        checkBox.Checked(true);
                        updateAction(true);
                        SaveUserSettings();
                    }
                }
            };
        }
    }
}
