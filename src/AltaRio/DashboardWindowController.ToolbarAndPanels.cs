/*
 * Wires the dashboard window's toolbar, keyboard shortcuts, modal panels and sheets: XML sitemap
 * import, license deactivation and the serial number sheet, the SEMrush and disavow sheets, bug
 * submission, and a settings sheet that is filled from UserSettings each time it opens. Most Init
 * methods only attach Activated handlers, so calling one twice would run each action twice per
 * click. The handlers read and write the shared UserSettings object, persist it through
 * SaveUserSettings, and show or dismiss panels through OpenSheet and CloseSheet. The sitemap
 * import runs on a background task and returns to the UI thread through InvokeOnMainThread before
 * touching any control.
 */
#pragma warning disable 109

using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Foundation;
using AppKit;
using Newtonsoft.Json;

using AltaRio.Core.IO;
using AltaRio.Core.Licensing;
using AltaRio.Core.User;
using AltaRio.Core.Settings;
using AltaRio.Core.Utilities;
using CaldeLix.Mac;

namespace AltaRio
{
    public partial class DashboardWindowController : NSWindowController
    {
        #region Initialisation

        /// <summary>
        /// Runs inside a modal session that NSApp.StopModal ends: the close button, any importer
        /// Message, and a finished import each end it. An empty sitemap field makes the import
        /// button do nothing.
        /// </summary>
        void InitImportXmlSitemapPanel ()
        {
            ImportXmlSitemapCloseButton.Activated += delegate {
                InvokeOnMainThread (new System.Action (() => {
                    NSApp.StopModal ();
                }));
            };

            ImportXmlSitemapButton.Activated += delegate {

                if (string.IsNullOrEmpty (ImportXmlSitemapTextField.StringValue)) {
                    return;
                }


                ImportXmlSitemapCloseButton.Enabled = false;

                bool running = true;

                var xmlSitemapImporter = new XmlSitemapImporter ();
                // Every Message from the importer ends the modal session, whatever its text.
                // StopModal is always marshalled to the main thread because the importer may raise
                // its events from the background task.
                xmlSitemapImporter.Message += (message) => {
                    InvokeOnMainThread (new System.Action (() => {
                        NSApp.StopModal ();
                    }));
                };

                // ImportUrls runs on whichever thread raises Finished. Only ReloadData and
                // StopModal are moved to the main thread, and ReloadData comes first so the table
                // already shows the imported URLs when the panel closes.
                xmlSitemapImporter.Finished += (urls) => {
                    ImportUrls (urls);

                    InvokeOnMainThread (new System.Action (() => {
                        ReloadData ();
                        NSApp.StopModal ();
                    }));
                };

                // The URL is read here, on the UI thread, so the background task never touches the
                // text field.
                var sitemapUrl = ImportXmlSitemapTextField.StringValue;

                ImportXmlSitemapButton.Enabled = false;
                ImportXmlSitemapCloseButton.Enabled = false;

                // The task waits one second and then extracts the URLs. A thrown exception appears
                // as an alert built on the main thread. The finally block re-enables both buttons
                // whether or not extraction succeeded, so a failed import can be retried or
                // closed.
                Task.Factory.StartNew (() => {
                    Thread.Sleep (1000);
                    try {
                        xmlSitemapImporter.ExtractUrls (sitemapUrl);
                    } catch (Exception ex) {
                        InvokeOnMainThread (new System.Action (() => {
                            NSAlert alert = new NSAlert () {
                                MessageText = "Import Error",
                                InformativeText = ex.Message,
                            };
                            alert.RunModal ();
                        }));
                    } finally {
                        running = false;
                        InvokeOnMainThread (new System.Action (() => {
                            ImportXmlSitemapButton.Enabled = true;
                            ImportXmlSitemapCloseButton.Enabled = true;
                        }));
                    }


                });
			};

        }



        void InitSpeedPanel()
        {

        }

        /// <summary>
        /// Binds each toolbar item to its action. The two help items start a process whose file
        /// name is a web address.
        /// </summary>
        void InitToolbar ()
        {
            ConnectionsToolbarItem.Activated += delegate {
                OpenSettingsPanel ();
            };

            KnowledgeBaseToolbarItem.Activated += delegate {
                using (var p = new Process ()) {
                    p.StartInfo.FileName = "http://support.vendor.example/help_center/?utm_campaign=settings&utm_medium=app&utm_source=help";
                    p.Start ();
                };
            };

            // Opens the accounts window first, then reloads user settings before resyncing
            // Majestic and Moz. Both resyncs therefore run on the settings as they stand after the
            // accounts window call.
            AccountsToolbarItem.Activated += delegate {
                AppDelegate.Instance.OpenAccountsWindow ("majestic");
                ReloadUserSettings ();
                ResyncMajestic ();
                ResyncMoz ();
            };

            // This item does two jobs, set by the label from EnableOrDisableMenuItems.
            // DeactivateLicense itself checks for a trial and sends trial users to registration
            // instead.
            DeactivateLicenseToolbarItem.Activated += DeactivateLicense;

            UserGuideToolbarItem.Activated += delegate {
                using (var p = new Process ()) {
                    p.StartInfo.FileName = "https://www.vendor.example/blog/category/guides/?utm_campaign=settings&utm_medium=app&utm_source=help";
                    p.Start ();
                };
            };
        }

        /// <summary>
        /// `enable` only controls toolbar visibility. `isTrial` only relabels the license item:
        /// true gives "Enter Serial Number", false gives "Deactivate License".
        /// </summary>
        void EnableOrDisableMenuItems (bool enable, bool isTrial = false)
        {
            Toolbar.Visible = enable;
            if (isTrial) {
                RemoveDeactivateToolbar ();
            } else {
                InitDeactivateToolbar ();
            }
        }

        void InitDeactivateToolbar ()
        {
            DeactivateLicenseToolbarItem.Label = "Deactivate License";
        }

        void RemoveDeactivateToolbar ()
        {
            DeactivateLicenseToolbarItem.Label = "Enter Serial Number";
        }

        /// <summary>
        /// With a trial license the user goes to registration and nothing is deactivated. Otherwise
        /// the user must confirm. The license is then deactivated, the user is told, and the app
        /// delegate and this window are closed.
        /// </summary>
        void DeactivateLicense (object sender, EventArgs e)
        {
            if (licensingHelper.License.IsTrial) {
                OpenRegistrationPanel ();
                return;
            }

            using (var alert = new NSAlert ()) {
                alert.Icon = NSImage.ImageNamed (NSImageName.Caution);
                alert.AlertStyle = NSAlertStyle.Critical;
                alert.MessageText = "Deactivate License";
                alert.InformativeText = "Are you sure you want to deactivate the license on this computer?";
                alert.AddButton ("Yes");
                alert.AddButton ("No");
                // RunModal returns 1000 for the first button added, which is "Yes". Any other
                // result clears `_deactivating` and cancels.
                var r = alert.RunModal ();
                if (r != 1000) {
                    _deactivating = false;
                    return;
                }

            }

            // The flag is set and the serial number sheet is opened before the helper deactivates
            // the license.
            _deactivating = true;
            OpenSheet (SerilaNumberPanel);
            licensingHelper.Deactiviate ();


            using (var alert = new NSAlert ()) {
                alert.AddButton ("OK");
                alert.AlertStyle = NSAlertStyle.Critical;
                alert.MessageText = "License Deactivated";
                alert.InformativeText = "Your license has been deactivated and you are free to use it on another machine.";
                alert.RunModal ();
            }
            AppDelegate.Close ();
            Close();
        }

        void InitProxyChecker()
        {

        }
        /// <summary>
        /// The proxy checker controller is created on first use and kept in a field, so later opens
        /// reuse the same window.
        /// </summary>
        void OpenProxyChecker ()
        {
            if (_proxyCheckerController == null) {
                _proxyCheckerController = new AltaRio.ProxyCheckerController ();
            }

            OpenSheet (_proxyCheckerController.Window);
        }

        public void OpenLicenseWindow()
        {
            OpenSheet (LicensePanel);
        }

        #endregion


        #region Events

        /// <summary>
        /// Key code 35 is the P key and 11 is the B key. Shift+P opens the proxy checker and
        /// Control+Shift+B opens the bug panel. Other keys fall through with no action.
        /// </summary>
        public override void KeyDown (NSEvent theEvent)
        {
            if (theEvent.ModifierFlags.HasFlag (NSEventModifierMask.ShiftKeyMask) && theEvent.KeyCode == 35) {
                // Proxy Checker
                OpenProxyChecker ();
            }

            if (theEvent.ModifierFlags.HasFlag (NSEventModifierMask.ShiftKeyMask) && theEvent.ModifierFlags.HasFlag (NSEventModifierMask.ControlKeyMask) && theEvent.KeyCode == 11) {
                // Submit Bug
                OpenSubmitPanel ();
            }
        }
        #endregion

        #region SemRush 
        /// <summary>
        /// Unchecking the SEMrush box turns the feature off and saves at once. Checking it does not
        /// save anything: it fills the sheet with the stored API key and database index and opens
        /// the sheet, and only Apply stores the choice.
        /// </summary>
        void InitSemRush()
        {
            SemRushRankCheckbox.Activated += delegate {
                var isChecked = SemRushRankCheckbox.IsChecked ();
                if (!isChecked) {
                    UserSettings.SEMRush = false;
                    SaveUserSettings ();
                } else {
                    SemRushApiKeyTextField.StringValue = UserSettings.SEMRushApiKey ?? string.Empty;
                    SemRushDatabaseCombox.SelectItem (UserSettings.SEMRushDatabaseIndex);
                    OpenSheet (SemRushPanel);
                }
            };

            // Cancel undoes the checkbox click, so the box and the stored flag both end up off.
            SemRushCancelButton.Activated += delegate {
                SemRushRankCheckbox.Checked (false);
                UserSettings.SEMRush = false;
                SaveUserSettings ();
                CloseSheet ();
            };


            // Applying with an empty API key is treated like cancel, so SEMrush is never left
            // enabled without a key.
            SemRushApplyButton.Activated += delegate {
                if (string.IsNullOrEmpty (SemRushApiKeyTextField.StringValue)) {
                    SemRushRankCheckbox.Checked (false);
                    UserSettings.SEMRush = false;
                    SaveUserSettings ();
                    CloseSheet ();
                } else {
                    UserSettings.SEMRush = true;
                    UserSettings.SEMRushApiKey = SemRushApiKeyTextField.StringValue;

                    // The raw index is stored for reselecting the combo box later. SEMRushDatabase
                    // holds the code derived below.
                    UserSettings.SEMRushDatabaseIndex = (int)SemRushDatabaseCombox.SelectedIndex;

                    // Index 0 stores an empty code and index 1 stores "us". Higher indexes take
                    // the text after the last dot of the item, with "com" turned into "us" and a
                    // "mobile-" prefix when the text contains "mobile" in lower case. For example,
                    // "mobile google.fr" gives "mobile-fr". A negative index, meaning nothing is
                    // selected, stores an empty string.
                    if (SemRushDatabaseCombox.SelectedIndex == 0) {
                        UserSettings.SEMRushDatabase = "";
                    } else if (SemRushDatabaseCombox.SelectedIndex == 1) {
                        UserSettings.SEMRushDatabase = "us";    
                    } else if (SemRushDatabaseCombox.SelectedIndex > 1) {
                        var itemText = SemRushDatabaseCombox.SelectedValue.ToString ();
                        var databaseCode = itemText.Split ('.').Last ();
                        if (databaseCode == "com")
                            databaseCode = "us";
                        if (itemText.IndexOf ("mobile") > -1) {
                            UserSettings.SEMRushDatabase = "mobile-" + databaseCode;
                        } else {
                            UserSettings.SEMRushDatabase = databaseCode;
                        }
                    } else {
                        UserSettings.SEMRushDatabase = string.Empty;
                    }

                    SaveUserSettings ();
                    CloseSheet ();
                }
            };
        }
        #endregion

        #region Disavowed 
        /// <summary>
        /// The disavow text is fetched fresh each time the sheet opens. Apply saves the field's
        /// text. Clear empties only the field, so nothing is removed from storage unless Apply
        /// follows. Close discards edits.
        /// </summary>
        void InitDisavowed ()
        {
            DisavowedButton.Activated += delegate {
                DisavowedTextField.Value = AltaRio.Core.LinkAnaylzer.DisavowClient.FetchText ();
                OpenSheet (DisavowedPanel);
            };

            DisavowedApplyButton.Activated += delegate {
                AltaRio.Core.LinkAnaylzer.DisavowClient.Save (DisavowedTextField.Value);
                CloseSheet ();

            };

            DisavowedCloseButton.Activated += delegate {
                CloseSheet ();
            };

            DisavowClearButton.Activated += delegate {
                DisavowedTextField.Value = string.Empty;

            };
        }
        #endregion

        #region Submit Bug Panel
        public void OpenSubmitPanel ()
        {
            OpenSheet (SubmitBugPanel);
        }
        /// <summary>
        /// The description label is set as HTML so the embedded link can be clicked.
        /// </summary>
        void InitSubmitPanel ()
        {
            ProxiesDescritionLabel.SetHtml ("We're sorry you've experience a bug. We want to keep AltaRio bug free, so we'd love to know about it. Have you read we offer a <a href='https://www.vendor.example/bug-bounty/'>bug bounty</a>? Please supply us with as much information as possible.");

            // The fields are checked in order (name, email, description), and only the first empty
            // one is reported before the handler returns. On success the report is sent, the
            // fields are cleared so the next open starts blank, and the sheet is closed before the
            // confirmation alert runs modally.
            SubmitBugApplyButton.Activated += delegate {
                var name = ProxiesNameTextField.StringValue;
                var email = ProxiesEmailTextFeild.StringValue;
                var description = ProxiesBugTextField.Value;

                if (string.IsNullOrEmpty (name)) {
                    WarningAlert ("Submission Error", "Please enter your name!");
                    return;
                }

                if (string.IsNullOrEmpty (email)) {
                    WarningAlert ("Submission Error", "Please enter your email address!");
                    return;
                }

                if (string.IsNullOrEmpty (description)) {
                    WarningAlert ("Submission Error", "Please enter the bug you'd like to report!");
                    return;
                }



                BugReporter.Report (name, email, description, UserSettings);
                ProxiesNameTextField.StringValue = string.Empty;
                ProxiesEmailTextFeild.StringValue = string.Empty;
                ProxiesBugTextField.Value = string.Empty;
                CloseSheet ();


                using (var alert = new NSAlert ()) {
                    alert.Icon = NSImage.ImageNamed (NSImageName.Caution);
                    alert.AlertStyle = NSAlertStyle.Critical;
                    alert.MessageText = "Bug Sent!";
                    alert.InformativeText = "Thank you for reporting this bug, we'll be in contact shortly.";
                    alert.AddButton ("Ok");
                    alert.RunModal ();
                }

            };

            SubmitBugCloseButton.Activated += delegate {
                CloseSheet ();
            };
        }
        #endregion

        #region Settings Panel
        /// <summary>
        /// Copies every stored setting into the sheet's controls before showing it, so unsaved
        /// edits from an earlier opening are overwritten. `tabIndex` picks the tab shown first.
        /// </summary>
        void OpenSettingsPanel (int tabIndex = 0)
        {
            SettingsPanelTabs.SelectAt (tabIndex);
            // The Majestic combo box is rebuilt on every open. Without an access token it offers
            // only the free option, and topical trust flow is shown unchecked. With a token it
            // offers Basic at index 0 and Full at index 1, chosen from MajesticSeoBasic.
            if (string.IsNullOrEmpty (UserSettings.MajesticSEOAccessToken)) {
                MajesticTopicalTrustCheckbox.Checked (false);
                MajesticBasicComboBox.RemoveAll ();
                MajesticBasicComboBox.Add (NSObject.FromObject ("Free Throttled - Citation Flow, Trust Flow, External Links, Referring Domains"));
                MajesticBasicComboBox.VisibleItems = 1;
                MajesticBasicComboBox.SelectItem (0);
            } else {
                MajesticTopicalTrustCheckbox.Checked (UserSettings.MajesticSeoTopicalTrustFlow);
                MajesticBasicComboBox.RemoveAll ();
                MajesticBasicComboBox.Add (NSObject.FromObject ("Basic - Citation Flow, Trust Flow, External Links, Referring Domains"));
                MajesticBasicComboBox.Add (NSObject.FromObject ("Full - All available link metrics"));
                MajesticBasicComboBox.VisibleItems = 2;


                if (UserSettings.MajesticSeoBasic) {
                    MajesticBasicComboBox.SelectItem (0);
                } else {
                    MajesticBasicComboBox.SelectItem (1);
                }
            }

            MajesticBasicComboBox.Editable = false;
            MozscapeBasicComboBox.Editable = false;
            AhrefsBasicComboBox.Editable = false;
            AhrefsProtocol.Editable = false;
            AhrefsDomainAnalysis.Editable = false;

            // As with Majestic, index 0 means basic and index 1 means the full option for Mozscape
            // and Ahrefs.
            if (UserSettings.MozscapeBasic) {
                MozscapeBasicComboBox.SelectItem (0);
            } else {
                MozscapeBasicComboBox.SelectItem (1);
            }

            if (UserSettings.AhrefsBasic) {
                AhrefsBasicComboBox.SelectItem (0);
            } else {
                AhrefsBasicComboBox.SelectItem (1);
            }

            AhrefsProtocol.SelectItem (UserSettings.AhrefsSchemeIndex);
            AhrefsDomainAnalysis.SelectItem (UserSettings.AhrefsModeIndex);

            ConnectionOptimisationCheckbox.Checked (UserSettings.OverrideThreadCount);

            // The slider values are set first, and then each change handler is called directly.
            // Setting IntValue from code does not run those handlers, so without these calls the
            // labels would keep stale numbers.
            MaximumConnectionsSlider.IntValue = UserSettings.Threads;
            MaximumSizeSlider.IntValue = UserSettings.MaximumDownloadSize;
            ConnectionTimeoutSlider.IntValue = UserSettings.ResponseTimeout;
            MaximumRetriesSlider.IntValue = UserSettings.ResponseTimeoutRetries;
            MaximumUrlsSlider.IntValue = UserSettings.MaximumUrlsPerDomain;

            MaximumSizeSliderChange (this);
            MaximumConnectionSliderChange (this);
            MaximumUrlsSliderChange (this);
            ConnectionTimeoutSliderChange (this);
            MaximumRetriesSliderChange (this);

            ProxiesHttpStatusCheckBox.Checked (UserSettings.ProxiesHttpScraping);
            ProxiesUrlScrapingCheckBox.Checked (UserSettings.ProxiesUrlScraping);
            ProxiesSocialSharesCheckBox.Checked (UserSettings.ProxiesSocialShares);
            ProxiesIndexationCheckBox.Checked (UserSettings.ProxiesGoogleIndexCheck);
            ProxiesWaybackMachineCheckbox.Checked (UserSettings.ProxiesWaybackMachine);


            DuplicateContentProxiesCheckbox.Checked (UserSettings.ProxiesGoogleIndexCheck);

            var proxyManager = new AltaRio.Core.Proxies.ProxyManager(true);
            var proxies = proxyManager.Fetch();

            // Both proxy text views are emptied before the loop appends one proxy per line.
            // Without this, each reopening would add the list again.
            ProxiesTextField.Value = string.Empty;
            DuplicateContentProxiesTextbox.Value = string.Empty;
            foreach (var proxy in proxies) {
                ProxiesTextField.Value += proxy + Environment.NewLine;
                DuplicateContentProxiesTextbox.Value += proxy + Environment.NewLine;
            }

            SettingsUClassifyAgeCheckbox.Checked (UserSettings.UClassifyAge);
            SettingsUClassifyTopicsCheckbox.Checked (UserSettings.UClassifyTopics);
            SettingsUClassifyTonalityCheckbox.Checked (UserSettings.UClassifyTonality);
            SettingsUClassifyMoodCheckbox.Checked (UserSettings.UClassifyMood);
            SettingsUClassifySentimentCheckbox.Checked (UserSettings.UClassifySentiment);
            SettingsUClassifyLanguageCheckbox.Checked (UserSettings.UClassifyLanguage);

            SettingsSharesPinterestCheckBox.Checked (UserSettings.PinterestShares);

            SettingsAccountsGoogleCheckBox.Checked (UserSettings.GoogleAccounts);
            SettingsAccountsFacebookCheckBox.Checked (UserSettings.FacebookAccounts);
            SettingsAccountsLinkedInCheckBox.Checked (UserSettings.LinkedInAccounts);
            SettingsAccountsTwitterCheckBox.Checked (UserSettings.TwitterAccounts);
            SettingsAccountsYouTubeCheckBox.Checked (UserSettings.YouTubeAccounts);
            SettingsAccountsInstagramCheckBox.Checked (UserSettings.InstagramAccounts);
            SettingsAccountsPinterestCheckBox.Checked (UserSettings.PinterestAccounts);

            // The retries combo boxes are selected by value, not by index, so the stored retry
            // count must match one of their items.
            ProxiesRetriesComboBox.Select (NSObject.FromObject (UserSettings.ProxyReties));
            DuplicateContentProxiesRetriesCombo.Select (NSObject.FromObject (UserSettings.ProxyReties));

             
            // Called after the checkbox is set so the slider's enabled state and label match
            // OverrideThreadCount.
            EnableConnectionsSlider ();

            OpenSheet (SettingsPanel);
        }

        /// <summary>
        /// Fills the user-agent combo with the agent names in Data order, so a combo index equals a
        /// list index. It selects the saved index and shows that agent before subscribing, so later
        /// selections refresh the fields. Each call adds another Activated handler.
        /// </summary>
        void LoadUserAgents ()
        {
            var userAgents = Data.Instance.UserAgents.Select(u=>u.Name).ToList();
            SelectedUserAgentComboBox.AddList (userAgents);
            SelectedUserAgentComboBox.SelectItem (UserSettings.SelectedUserAgent);
            LoadUserAgent ();
            SelectedUserAgentComboBox.Activated += delegate {
                LoadUserAgent ();
            };
        }


        /// <summary>
        /// Finds the agent at the selected index. With no selection (index -1) no entry matches and
        /// the fields are left as they were. Only agents whose name contains "Custom", in any case,
        /// get editable fields.
        /// </summary>
        void LoadUserAgent ()
        {
            var userAgents = Data.Instance.UserAgents;
            for (int i = 0; i < userAgents.Count; i++) {
                if (SelectedUserAgentComboBox.SelectedIndex == i) {
                    var u = userAgents [i];
                    HttpUserAgentTextField.StringValue = u.HttpUserAgent;
                    BotUserAgentTextField.StringValue = u.BotUserAgent;
                    if (u.Name.IndexOf ("Custom", StringComparison.OrdinalIgnoreCase) > -1) {
                        BotUserAgentTextField.Editable = true;
                        HttpUserAgentTextField.Editable = true;
                    } else {
                        BotUserAgentTextField.Editable = false;
                        HttpUserAgentTextField.Editable = false;
                    }

                    // If the agent has neither string, the HTTP field falls back to the user's
                    // stored agent, or to empty if none is stored. Otherwise the loop stops,
                    // because the match has been handled.
                    if (string.IsNullOrEmpty (u.HttpUserAgent) && string.IsNullOrEmpty (u.BotUserAgent)) {
                        HttpUserAgentTextField.StringValue = UserSettings.UserAgent ?? string.Empty;
                        


                    } else {
                        break;
                    }

                }
            }
        }


        /// <summary>
        /// When connection optimisation is unchecked the slider is disabled and the label reads
        /// "Automatically Optimised". When it is checked the label shows the slider value; a value
        /// of 8 gives "Maximum Connections: 8".
        /// </summary>
        void EnableConnectionsSlider ()
        {
            if (!ConnectionOptimisationCheckbox.IsChecked ()) {
                MaximumConnectionsLabel.StringValue = "Automatically Optimised";
                MaximumConnectionsSlider.Enabled = false;
            } else {
                MaximumConnectionsLabel.StringValue = "Maximum Connections: " + MaximumConnectionsSlider.IntValue;
                MaximumConnectionsSlider.Enabled = true;
            }
        }

        #endregion






        #region License


        /// <summary>
        /// The serial number is shown in the field once, here, from the current license, and the
        /// copy button reads it again from the license at click time.
        /// </summary>
        void InitSerialNumberPanel ()
        {

            SerialTextField.StringValue = licensingHelper.License.SerialNumber;

            SerialNumberToolbarItem.Activated += delegate {
                OpenSheet (SerilaNumberPanel);
            };

            SerialCloseButton.Activated += delegate {
                CloseSheet ();
            };

            SerialCopyButton.Activated += delegate {
                // The pasteboard types must be declared before a string can be written under the
                // first of them.
                NSPasteboard.GeneralPasteboard.DeclareTypes (pboardTypes, null);
                NSPasteboard.GeneralPasteboard.SetStringForType (licensingHelper.License.SerialNumber, pboardTypes [0]);
            };
        }
        #endregion
    }
}
