/*
 * Wires up the settings sheets for the duplicate-content check, the anchor-term lists, Google
 * Analytics and Google Search Console on the dashboard window. The Init methods only attach event
 * handlers and fill the initial control values, so each must run once before its controls are
 * used. Most features follow one pattern: ticking the feature's checkbox opens a sheet, Apply
 * copies the sheet's controls into the shared _userSettings and persists it with SaveUserSettings,
 * and Close or Cancel turns the feature off. Analytics choices load in a fixed cascade of
 * accounts, then properties, then profiles. Each step reads the selection made by the step before
 * it through the cached data sources.
 */
using AppKit;
using Foundation;
using System;
using AltaRio.Core;
using AltaRio.Core.CountryCodes;
using AltaRio.Core.Google;
using AltaRio.Core.Scrapers;
using AltaRio.Core.Settings;
using AltaRio.Core.User;
using CaldeLix.Mac;
using AltaRio;
using AltaRio.Core.Proxies;

namespace AltaRio
{
    public partial class DashboardWindowController : NSWindowController
    {
        /// <summary>
        /// Populates the duplicate-content sheet from stored settings and attaches its handlers.
        /// The checkbox does not turn the feature on by itself; only Apply sets
        /// CheckDuplicateContent to true.
        /// </summary>
        private void InitDuplicateContentCheck()
        {

            DuplicateContentProxiesRetriesCombo.Add(NSObject.FromObject(0));
            DuplicateContentProxiesRetriesCombo.Add(NSObject.FromObject(1));
            DuplicateContentProxiesRetriesCombo.Add(NSObject.FromObject(2));
            DuplicateContentProxiesRetriesCombo.Add(NSObject.FromObject(3));
            DuplicateContentProxiesRetriesCombo.Add(NSObject.FromObject(4));
            DuplicateContentProxiesRetriesCombo.Add(NSObject.FromObject(5));
            DuplicateContentProxiesRetriesCombo.Add(NSObject.FromObject(6));
            DuplicateContentProxiesRetriesCombo.Add(NSObject.FromObject(7));
            DuplicateContentProxiesRetriesCombo.Add(NSObject.FromObject(8));
            DuplicateContentProxiesRetriesCombo.Add(NSObject.FromObject(9));
            DuplicateContentProxiesRetriesCombo.Add(NSObject.FromObject(10));

            // Retries are read and written through the UserSettings type itself, not through the
            // _userSettings instance.
            DuplicateContentProxiesRetriesCombo.Select(NSObject.FromObject(UserSettings.ProxyReties));
            // The combo is made read-only, so the selection can only be one of the eleven numeric
            // items added above.
            DuplicateContentProxiesRetriesCombo.Editable = false;

            DuplicateContentDomainUrlTextbox.StringValue = _userSettings.DuplicateContentDomainUrl ?? string.Empty;
            DuplicateCssSelectorTextbox.StringValue = _userSettings.DuplicateContentAreaCss ?? string.Empty;
            DuplicateContentTypeCombo.SelectItem(_userSettings.DuplicateContentSearchType);
            // Search type index 0 needs no domain, so the domain field is enabled only for higher
            // indexes. Apply enforces the same rule.
            DuplicateContentDomainUrlTextbox.Enabled = DuplicateContentTypeCombo.SelectedIndex > 0;
            DuplicateContentExcludedPhrasesTextbox.Value = DuplicateContentChecker.Fetch() ?? string.Empty;

            DuplicateTutorialLink.SetHtml("<a href='https://vendor.example/blog/content-checker-tutorial/?utm_campaign=settings&utm_medium=app&utm_source=duplicate'>How to guide on setting up Duplicate Content Checker</a>");
            DuplicateContentProxiesAffLink.SetHtml("<p>Please read our <a href='https://vendor.example/blog/using-proxies/'>proxy usage guide</a> for advice on where to buy proxies from and how to use them with AltaRio.</p>");

            DuplicateContentTypeCombo.Activated += (sender, e) =>
            {
                // The domain field's enabled state is kept in step with the search type on every
                // change.
                DuplicateContentDomainUrlTextbox.Enabled = DuplicateContentTypeCombo.SelectedIndex > 0;
            };

            DuplicateContentCloseButton.Activated += (sender, e) =>
            {
                // Closing the sheet cancels the feature. The flag and the checkbox are both
                // cleared before the settings are saved.
                _userSettings.CheckDuplicateContent = false;
                CheckBoxExtentions.Checked(DuplicateContentCheckbox, false);
                CloseSheet();
                SaveUserSettings();
            };

            DuplicateContentCheckbox.Activated += (sender, e) =>
            {
                var checkboxState = CheckBoxExtentions.IsChecked(DuplicateContentCheckbox);

                // Unticking turns the feature off and saves at once, without opening the sheet.
                if (checkboxState == false)
                {
                    _userSettings.CheckDuplicateContent = false;
                    SaveUserSettings();
                    return;
                }

                var proxyManager = new ProxyManager(true);
                var dupeProxies = proxyManager.Fetch();

                // The text box is cleared and then rebuilt with one proxy per line, each followed
                // by a newline. For example, two proxies become "a\nb\n". Apply reads the text
                // back line by line.
                DuplicateContentProxiesTextbox.Value = string.Empty;

                foreach (var item in dupeProxies)
                {
                    DuplicateContentProxiesTextbox.Value += item + Environment.NewLine;
                }

                // These controls are refreshed from stored settings on every open, so edits from a
                // sheet that was closed without Apply do not carry over. The domain and CSS fields
                // are not refreshed here.
                CheckBoxExtentions.Checked(AddDuplicateFilterParameterCheckbox, _userSettings.AddDuplicateContentFilterParameter);
                CheckBoxExtentions.Checked(DuplicateContentProxiesCheckbox, _userSettings.ProxiesGoogleIndexCheck);
                DuplicateContentProxiesRetriesCombo.Select(NSObject.FromObject(UserSettings.ProxyReties));

                OpenSheet(DuplicateContentPanel);
            };

            DuplicateContentApplyButton.Activated += (sender, e) =>
            {
                // Validation runs before anything is saved, so an early return leaves every
                // setting untouched. Index 1 means internal search and any higher index means
                // external; both need a domain URL.
                if (DuplicateContentTypeCombo.SelectedIndex > 0 && string.IsNullOrEmpty(DuplicateContentDomainUrlTextbox.StringValue))
                {
                    if (DuplicateContentTypeCombo.SelectedIndex == 1)
                    {
                        WarningAlert("Domain URL Mising", "You selected to search for Internal duplicate content. Please enter a domain URL.");
                    }
                    else
                    {
                        WarningAlert("Domain URL Mising", "You selected to search for External duplicate content. Please enter a domain URL.");
                    }
                    return;
                }


                // If proxies are off, the user must confirm before continuing. Declining returns
                // before any save.
                if (CheckBoxExtentions.IsChecked(DuplicateContentProxiesCheckbox) == false)
                {
                    using (var alert = new AppKit.NSAlert())
                    {
                        alert.Icon = AppKit.NSImage.ImageNamed(AppKit.NSImageName.Caution);
                        alert.AlertStyle = NSAlertStyle.Critical;
                        alert.MessageText = "Warning - No Proxies";
                        alert.InformativeText = "Are you sure you want to check for Duplicate Content without using proxies? If you do, Google may block or ban your IP Address.\n\nYou can run it without proxies, but the process will be reduced to 1 connection every 30 seconds.";
                        alert.AddButton("Yes");
                        alert.AddButton("No");
                        var result = alert.RunModal();
                        // 1000 is AppKit's return code for the first button added, which is "Yes".
                        // Any other result, such as "No", aborts Apply.
                        if (result != 1000)
                        {
                            return;
                        }
                    }
                }

                // From here the values are persisted in order. The excluded phrases come first,
                // then the retries and the proxy list, then the fields of _userSettings.
                // SaveUserSettings writes those fields at the end.
                DuplicateContentChecker.Save(DuplicateContentExcludedPhrasesTextbox.Lines());

                // SAVE FOR GOOGLE INDEX
                UserSettings.ProxyReties = ((NSNumber)DuplicateContentProxiesRetriesCombo.SelectedValue).Int32Value;

                // The proxy list is saved through a ProxyManager built with false, while the
                // checkbox handler reads it through one built with true.
                var proxies = DuplicateContentProxiesTextbox.Lines();
                var proxyManager = new ProxyManager(false);
                proxyManager.Save(proxies);

                // The duplicate-content sheet and the general proxies panel share one proxy list,
                // retry count and indexation flag. These lines copy the sheet's values into the
                // panel's controls so the two stay in step.
                ProxiesTextField.Value = DuplicateContentProxiesTextbox.Value;
                ProxiesRetriesComboBox.Select(NSObject.FromObject(UserSettings.ProxyReties));
                CheckBoxExtentions.Checked(ProxiesIndexationCheckBox, CheckBoxExtentions.IsChecked(DuplicateContentProxiesCheckbox));
                _userSettings.ProxiesGoogleIndexCheck = CheckBoxExtentions.IsChecked(DuplicateContentProxiesCheckbox);


                // SAVE FOR DUPLICATE CONTENT

                _userSettings.DuplicateContentDomainUrl = DuplicateContentDomainUrlTextbox.StringValue ?? string.Empty;
                _userSettings.DuplicateContentAreaCss = DuplicateCssSelectorTextbox.StringValue ?? string.Empty;
                _userSettings.DuplicateContentSearchType = (int)DuplicateContentTypeCombo.SelectedIndex;
                _userSettings.AddDuplicateContentFilterParameter = CheckBoxExtentions.IsChecked(AddDuplicateFilterParameterCheckbox);

                // The feature is enabled only after every earlier step has succeeded. The checkbox
                // is ticked to match.
                _userSettings.CheckDuplicateContent = true;
                CheckBoxExtentions.Checked(DuplicateContentCheckbox, true);
                CloseSheet();
                SaveUserSettings();

            };
        }



        /// <summary>
        /// Replaces the in-memory settings with a fresh load. Any change to _userSettings that was
        /// not saved is discarded.
        /// </summary>
        private void ReloadUserSettings()
        {
            _userSettings = UserSettings.Load();
        }

        //-----------------------------------------------
        // Helper Methods for Init
        //-----------------------------------------------

        private void CreateCheckBoxActionForGa(NSButton checkBox, string title, string message, Func<bool> isValidAction, Action<bool> updateAction)
        {
            // Ticking the checkbox opens the Analytics sheet instead of calling updateAction,
            // which leaves enabling to the sheet's Apply. Only unticking reaches
            // updateAction(false) and the save.
            checkBox.Activated += (sender, e) =>
            {
                var state = checkBox.State == NSCellStateValue.On;

                if (state)
                {
                    OpenAnalyticsProfilePanel();
                    return;
                }

                updateAction(state);
                SaveUserSettings();
            };
        }

        private void CreateCheckBoxAction(NSButton checkBox, Action<bool> updateAction)
        {
            // Each click pushes the new checked state through updateAction and saves right away.
            checkBox.Activated += (sender, e) =>
            {
                var state = checkBox.State == NSCellStateValue.On;
                updateAction(state);
                SaveUserSettings();
            };
        }

        //-----------------------------------------------
        // Link Settings 
        //-----------------------------------------------

        private void InitBacklinkChecker()
        {
            // These handlers open sheets for the anchor lists and the URL white and black lists.
            AnchorsButton.Activated += (sender, e) =>
            {
                OpenSheet(AnchorsPanel);
            };

            WhitelistButton.Activated += (sender, e) =>
            {
                // Each list controller is created on first use and then reused. Later clicks
                // reopen the same window.
                if (_urlWhitelistController == null)
                {
                    _urlWhitelistController = new UrlWhiteListWindowController();
                }

                OpenSheet(_urlWhitelistController.Window);
            };

            BlacklistButton.Activated += (sender, e) =>
            {
                if (_urlBlacklistController == null)
                {
                    _urlBlacklistController = new UrlBlackListWindowController();
                }

                OpenSheet(_urlBlacklistController.Window);
            };

            // Apply saves all three text fields and closes the sheet. There is no validation step.
            AnchorsApplyButton.Activated += (sender, e) =>
            {
                // save to dome settings
                AltaRio.Core.LinkAnaylzer.BrandedTermClient.Save(BrandedAnchorsTextField.Value);
                AltaRio.Core.LinkAnaylzer.MoneyTermsClient.Save(CommercialAnchorsTextField.Value);
                AltaRio.Core.LinkAnaylzer.GenericTermClient.Save(GenericAnchorsTextField.Value);
                CloseSheet();
            };

            AnchorsCloseButton.Activated += (sender, e) =>
            {
                // Close reloads the lists from storage after the sheet closes. That throws away
                // any unsaved edits, so the next open shows the stored terms.
                CloseSheet();
                LoadAnchors();
            };

            LoadAnchors();
        }

        /// <summary>
        /// Fills each anchor field with its stored terms, one per line. Each term is appended with
        /// a trailing newline and then all trailing newlines are trimmed. For example, ["a","b"]
        /// becomes "a\nb\n" and then "a\nb". An empty list leaves the field empty.
        /// </summary>
        private void LoadAnchors()
        {
            BrandedAnchorsTextField.Value = string.Empty;

            var brandItems = AltaRio.Core.LinkAnaylzer.BrandedTermClient.Load();

            foreach (var anchor in brandItems)
            {
                BrandedAnchorsTextField.Value += string.Format("{0}\n", anchor);
            }

            BrandedAnchorsTextField.Value = BrandedAnchorsTextField.Value.TrimEnd('\n');

            CommercialAnchorsTextField.Value = string.Empty;

            var moneyItems = AltaRio.Core.LinkAnaylzer.MoneyTermsClient.Load();

            foreach (var anchor in moneyItems)
            {
                CommercialAnchorsTextField.Value += string.Format("{0}\n", anchor);
            }

            CommercialAnchorsTextField.Value = CommercialAnchorsTextField.Value.TrimEnd('\n');


            GenericAnchorsTextField.Value = string.Empty;

            var genericItems = AltaRio.Core.LinkAnaylzer.GenericTermClient.Load();

            foreach (var anchor in genericItems)
            {
                GenericAnchorsTextField.Value += string.Format("{0}\n", anchor);
            }

            GenericAnchorsTextField.Value = GenericAnchorsTextField.Value.TrimEnd('\n');

        }
        //-----------------------------------------------
        // Google Analytics Settings 
        //-----------------------------------------------

        void InitGoogleAnalytics()
        {

            // Both pickers are bounded between a fixed earliest date and today. The defaults give
            // a 31-day span that ends yesterday, running from 31 days ago to 1 day ago.
            GaFromDate.MaxDate = DateTime.Now.DateTimeToNSDate();
            GaToDate.MaxDate = DateTime.Now.DateTimeToNSDate();
            GaFromDate.MinDate = new DateTime(2005, 11, 1).DateTimeToNSDate();
            GaToDate.MinDate = new DateTime(2005, 11, 1).DateTimeToNSDate();


            GaFromDate.DateValue = DateTime.Now.AddDays(-31).DateTimeToNSDate();
            GaToDate.DateValue = DateTime.Now.AddDays(-1).DateTimeToNSDate();
            // The sheet starts in the disconnected state: placeholder combos, disabled inputs and
            // the "Connect" title.
            GaDisableOptions();
            GaHtmlDescriptionLabel.SetHtml("Click below to automatically connect to your Google Analytics account; then select the account, profile and segment you wish to analyse. For more information <a href='http://support.vendor.example/knowledge_base/topics/google-analytics-1/?utm_campaign=settings&utm_medium=app&utm_source=gasettings'>here</a>.");

            CheckGoogleAnalyticsCheckBox.Activated += (sender, e) =>
            {
                var checkboxState = CheckGoogleAnalyticsCheckBox.State == NSCellStateValue.On;

                // Unticking does nothing here. Turning Analytics off is handled by Cancel or
                // through ResetGaSettings.
                if (checkboxState == false)
                    return;

                OpenAnalyticsProfilePanel();
            };

            GaConnectButton.Activated += (sender, e) =>
            {

                // A new client is created on every click. The button's title serves as the
                // connected flag: "Disconnect" is set only after a successful load, and
                // GaDisableOptions sets the "Connect" text back.
                _gaClient = new GoogleAnalyticsClient();

                if (GaConnectButton.Title.StartsWith("Disconnect"))
                {
                    GaDisconnect();
                    return;
                }

                LoadInAccountsAndProfiles();
            };

            GaCancelButton.Activated += (sender, e) =>
            {
                CloseSheet();
                // Cancel turns Analytics off and clears _gaLoaded, so the next open resets the
                // sheet instead of reloading accounts.
                _userSettings.CheckGoogleAnalytics = false;
                CheckBoxExtentions.Checked(CheckGoogleAnalyticsCheckBox, false);
                SaveUserSettings();
                _gaLoaded = false;
            };

            GaApplyButton.Activated += (sender, e) =>
            {
                SaveGoogleAnalyticsProfileSettings();
                CloseSheet();
            };

            // Changing the account reloads its properties, and that in turn reloads the profiles.
            GaAccounts.Activated += (accSender, accEvent) =>
            {
                LoadGaProperties();
            };

            GaPropertyCombobox.Activated += (accSender, accEvent) =>
            {
                LoadGaProfiles();
            };
        }

        /// <summary>
        /// Returns the sheet to its disconnected state, then asks the client to revoke access if
        /// one exists. Any exception from either step is swallowed, so the button title is always
        /// set back to "Connect".
        /// </summary>
        public void GaDisconnect()
        {
            try
            {
                GaDisableOptions();

                if (_gaClient != null)
                    _gaClient.Revoke();

            }
            catch
            {

            }


            GaConnectButton.Title = "Connect to Google Analytics";
        }

        private void OpenAnalyticsProfilePanel()
        {
            // After a successful load, reopening the sheet refetches accounts with the existing
            // client. Otherwise the feature is switched off, and the placeholders stay until the
            // user connects.
            if (_gaLoaded)
            {
                LoadInAccountsAndProfiles();
            }
            else
            {
                ResetGaSettings();
            }

            OpenSheet(GoogleAnalyticsWindow);
        }

        private void ResetGaSettings()
        {
            GaDisableOptions();
            _userSettings.CheckGoogleAnalytics = false;
            CheckBoxExtentions.Checked(CheckGoogleAnalyticsCheckBox, false);
            SaveUserSettings();
        }

        /// <summary>
        /// Each combo is given a single "Not Connected" entry at index 0, selected and disabled.
        /// The date range, segments and Apply are disabled too, so nothing can be saved until
        /// profiles load.
        /// </summary>
        private void GaDisableOptions()
        {
            GaAccounts.UsesDataSource = true;
            GaAccounts.DataSource = new StringDataSource("Not Connected");
            GaAccounts.SelectItem(0);
            GaAccounts.Enabled = false;

            GaPropertyCombobox.UsesDataSource = true;
            GaPropertyCombobox.DataSource = new StringDataSource("Not Connected");
            GaPropertyCombobox.SelectItem(0);
            GaPropertyCombobox.Enabled = false;

            GaProfiles.UsesDataSource = true;
            GaProfiles.DataSource = new StringDataSource("Not Connected");
            GaProfiles.SelectItem(0);
            GaProfiles.Enabled = false;

            GaConnectButton.Title = "Connect to Google Analytics";

            SegmentsComboBox.Enabled = false;
            GaFromDate.Enabled = false;
            GaToDate.Enabled = false;

            GaApplyButton.Enabled = false;
        }

        void LoadInAccountsAndProfiles()
        {
            // The settings are saved and the Connect button is disabled to block repeat clicks
            // while loading.
            GaDisableOptions();
            SaveUserSettings();
            GaConnectButton.Enabled = false;

            // The task hands its whole body to the main thread. The accounts request, the combo
            // updates and the cascade through properties and profiles all run there.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                InvokeOnMainThread(() =>
                {
                    try
                    {
                        var accounts = _gaClient.Accounts();
                        _accountsDataSource = new GaAccountsDataSource(accounts);
                        GaAccounts.UsesDataSource = true;
                        GaAccounts.Editable = false;
                        GaAccounts.DataSource = _accountsDataSource;
                        GaAccounts.SelectItem(0);
                        GaAccounts.Enabled = true;

                        // AUTO LOAD PROPERTY IF NECESSARY
                        if (_userSettings.GoogleAnalyticsAccountId > 0)
                        {
                            for (int i = 0; i < _accountsDataSource.Items.Count; i++)
                            {
                                if (_accountsDataSource.Items[i].Id == _userSettings.GoogleAnalyticsAccountId.ToString())
                                {
                                    GaAccounts.SelectItem(i);
                                    break;
                                }
                            }
                        }

                        LoadGaProperties();
                    }
                    catch (Exception e)
                    {
                        // On failure the sheet is reset to disconnected and the error message is
                        // shown. The return skips the title change below.
                        GaDisconnect();
                        WarningAlert("Google Analytics Error", "There was a problem connecting using the credentials you've entered.\n\n" + e.Message);
                        return;
                    }
                    finally
                    {
                        // The finally block runs on both paths, so these buttons are enabled again
                        // after a failure as well.
                        GaConnectButton.Enabled = true;
                        GaCancelButton.Enabled = true;
                        GaApplyButton.Enabled = true;
                    }


                    // This line is reached only on success, and it marks the client as connected
                    // for the Connect button's handler.
                    GaConnectButton.Title = "Disconnect from Google Analytics";
                });
            });
        }

        void LoadGaProperties()
        {
            // The selected index maps to an id through the cached accounts data source, so
            // _accountsDataSource must already be set.
            var accountId = _accountsDataSource.Id((int)GaAccounts.SelectedIndex);

            var properties = _gaClient.WebProperties(accountId);
            _propertyDataSource = new GaProfilesDataSource(properties);
            GaPropertyCombobox.UsesDataSource = true;
            GaPropertyCombobox.Editable = false;
            GaPropertyCombobox.DataSource = _propertyDataSource;
            GaPropertyCombobox.SelectItem(0);
            GaPropertyCombobox.Enabled = true;

            // A saved property id restores its selection when it matches exactly. Otherwise the
            // first property stays selected.
            if (!string.IsNullOrEmpty(_userSettings.GoogleAnalyticsPropertyId))
            {
                for (int i = 0; i < _propertyDataSource.Items.Count; i++)
                {
                    if (_propertyDataSource.Items[i].Id == _userSettings.GoogleAnalyticsPropertyId)
                    {
                        GaPropertyCombobox.SelectItem(i);
                        break;
                    }
                }
            }

            LoadGaProfiles();
        }

        /// <summary>
        /// Fetches the profiles for the currently selected account and property. A saved profile id
        /// above 0 is matched as a string, and the first profile is the fallback.
        /// </summary>
        void LoadGaProfiles()
        {
            var accountId = _accountsDataSource.Id((int)GaAccounts.SelectedIndex);
            var propertyId = _propertyDataSource.Id((int)GaPropertyCombobox.SelectedIndex);

            var profiles = _gaClient.Profiles(accountId, propertyId);
            _profileDataSource = new GaProfilesDataSource(profiles);
            GaProfiles.UsesDataSource = true;
            GaProfiles.Editable = false;

            GaProfiles.DataSource = _profileDataSource;
            GaProfiles.SelectItem(0);
            GaProfiles.Enabled = true;

            if (_userSettings.GoogleAnalyticsProfileId > 0)
            {
                for (int i = 0; i < _profileDataSource.Items.Count; i++)
                {
                    if (_profileDataSource.Items[i].Id == _userSettings.GoogleAnalyticsProfileId.ToString())
                    {
                        GaProfiles.SelectItem(i);
                        break;
                    }
                }
            }

            // The loaded flag is set once profiles are fetched, even when the list is empty.
            _gaLoaded = true;

            // With no profiles, this method does not enable the segment, date and Apply controls.
            if (_profileDataSource.Items.Count == 0)
                return;

            SegmentsComboBox.Enabled = true;
            GaFromDate.Enabled = true;
            GaToDate.Enabled = true;

            GaApplyButton.Enabled = true;
        }

        void ConnectAndGetAccounts()
        {
        }

        void GoogleCertificateWrongWarning()
        {
            WarningAlert("Google Certificate Error", "Wrong file type, sorry! Please add the .p12 certificate, not the json file.");
        }

        void GoogleCertificateWarning()
        {
            WarningAlert("Google Authentication Credentials Missing", "You haven't set up your credentials in the Account settings panel. \n\nPlease add your Google console certificate and developer email address..");

        }

        bool HasEnteredGoogleCertificate()
        {
            // Both the certificate path and the console email must be non-empty. If either is null
            // or empty, the result is false.
            if (string.IsNullOrEmpty(_userSettings.GoogleCertificatePath) || string.IsNullOrEmpty(_userSettings.GoogleConsoleEmail))
            {
                return false;
            }

            return true;
        }

        void SaveGoogleAnalyticsProfileSettings()
        {
            // Each id is read through its cached data source at the combo's current index. The
            // account and profile ids must parse as integers, or int.Parse throws before anything
            // is saved. The property id is stored as text.
            var accountId = _accountsDataSource.Id((int)GaAccounts.SelectedIndex);
            var profileId = _profileDataSource.Id((int)GaProfiles.SelectedIndex);
            var propertyId = _propertyDataSource.Id((int)GaPropertyCombobox.SelectedIndex);

            _userSettings.GoogleAnalyticsAccountId = int.Parse(accountId);
            _userSettings.GoogleAnalyticsProfileId = int.Parse(profileId);
            _userSettings.GoogleAnalyticsPropertyId = propertyId;
            _userSettings.GoogleAnalyticsFromDate = (DateTime)GaFromDate.DateValue;
            _userSettings.GoogleAnalyticsToDate = (DateTime)GaToDate.DateValue;
            _userSettings.GoogleAnalyticsSegment = GetGaSegment();
            // The feature flag is set and saved before the checkbox is ticked to match.
            _userSettings.CheckGoogleAnalytics = true;
            SaveUserSettings();

            CheckBoxExtentions.Checked(CheckGoogleAnalyticsCheckBox, true);
        }


        //-----------------------------------------------
        // Google Search Analytics Settings 
        //-----------------------------------------------

        void InitGoogleSearchAnalytics()
        {
            // The pickers use the same bounds as the Analytics ones. The defaults end two days ago
            // and start 27 days before that, which gives a 28-day inclusive span.
            SearchAnalyticsFromDate.MaxDate = DateTime.Now.DateTimeToNSDate();
            SearchAnalyticsToDate.MaxDate = DateTime.Now.DateTimeToNSDate();
            SearchAnalyticsFromDate.MinDate = new DateTime(2005, 11, 1).DateTimeToNSDate();
            SearchAnalyticsToDate.MinDate = new DateTime(2005, 11, 1).DateTimeToNSDate();

            var dataDate = DateTime.Now.AddDays(-2);
            SearchAnalyticsToDate.DateValue = dataDate.DateTimeToNSDate();
            SearchAnalyticsFromDate.DateValue = dataDate.AddDays(-27).DateTimeToNSDate();

            // Country codes are fetched on a pool thread. The combo's data source is then set on
            // the main thread, so the combo may fill after this method returns.
            System.Threading.Tasks.Task.Run(() =>
            {
                var codes = CountryCodes.Fetch();

                InvokeOnMainThread(() =>
                {
                    _countriesDataSource = new CountriesDataSource(codes);

                    SearchAnalyticsCountries.UsesDataSource = true;
                    SearchAnalyticsCountries.Editable = false;
                    SearchAnalyticsCountries.DataSource = _countriesDataSource;
                    SearchAnalyticsCountries.SelectItem(0);

                });
            });

            // The device choices are fixed text items. The selected text is what gets stored as
            // GoogleSearchDevice.
            SearchAnalyticsDevices.Add(NSObject.FromObject("All"));
            SearchAnalyticsDevices.Add(NSObject.FromObject("Desktop"));
            SearchAnalyticsDevices.Add(NSObject.FromObject("Mobile"));
            SearchAnalyticsDevices.Add(NSObject.FromObject("Tablet"));

            SearchAnalyticsDisableOptions();

            SearchAnalyticsCheckbox.Activated += (sender, e) =>
            {
                var checkboxState = SearchAnalyticsCheckbox.State == NSCellStateValue.On;

                if (checkboxState == false)
                    return;

                OpenSearchAnalyticsProfilePanel();
            };

            SearchAnalyticsConnectionButton.Activated += (sender, e) =>
            {

                // This follows the same pattern as Analytics: a new client is created on each
                // click, and the button title decides between disconnecting and loading sites.
                _gwtClient = new GoogleWebmasterTools();

                if (SearchAnalyticsConnectionButton.Title.StartsWith("Disconnect"))
                {
                    SearchAnalyticsDisconnect();
                    return;
                }

                LoadSearchConsoleSites();
            };

            SearchAnalyticsCloseButton.Activated += (sender, e) =>
            {
                CloseSheet();
                // Close turns Search Console off and clears _saLoaded, so the next open resets the
                // sheet instead of reloading sites.
                _userSettings.GoogleSearchConsole = false;
                CheckBoxExtentions.Checked(SearchAnalyticsCheckbox, false);
                SaveUserSettings();
                _saLoaded = false;
            };

            SearchAnalyticsApplyButton.Activated += (sender, e) =>
            {
                SaveSearchAnalyticsSettings();
                CloseSheet();
            };
        }
        private void SearchAnalyticsDisableOptions()
        {
            // The sites combo gets a single "Not Connected" placeholder. Every other input and
            // Apply is disabled until sites load.
            SearchAnalyticsSites.UsesDataSource = true;
            SearchAnalyticsSites.DataSource = new StringDataSource("Not Connected");
            SearchAnalyticsSites.SelectItem(0);
            SearchAnalyticsSites.Enabled = false;

            SearchAnalyticsDevices.Enabled = false;
            SearchAnalyticsCountries.Enabled = false;

            SearchAnalyticsConnectionButton.Title = "Connect to Google Search Console";

            SearchAnalyticsFromDate.Enabled = false;
            SearchAnalyticsToDate.Enabled = false;

            SearchAnalyticsApplyButton.Enabled = false;
        }

        private void OpenSearchAnalyticsProfilePanel()
        {
            // After a successful load, reopening refetches the sites. Otherwise the feature is
            // switched off until the user connects.
            if (_saLoaded)
            {
                LoadSearchConsoleSites();
            }
            else
            {
                ResetSearchAnalyticsSettings();
            }

            OpenSheet(SearchAnalyticsSettingsPanel);
        }

        private void ResetSearchAnalyticsSettings()
        {
            SearchAnalyticsDisableOptions();
            _userSettings.GoogleSearchConsole = false;
            CheckBoxExtentions.Checked(SearchAnalyticsCheckbox, false);
            SaveUserSettings();
        }

        public void SearchAnalyticsDisconnect()
        {
            // Any exception from resetting or revoking is swallowed, so the title always returns
            // to "Connect".
            try
            {
                SearchAnalyticsDisableOptions();

                if (_gwtClient != null)
                    _gwtClient.Revoke();

            }
            catch
            {

            }

            SearchAnalyticsConnectionButton.Title = "Connect to Google Search Console";
        }

        void SaveSearchAnalyticsSettings()
        {
            // InvokeOnMainThread waits for the block to finish, so the settings are saved before
            // the checkbox below is ticked. The site URL and the country are read from their
            // cached data sources at the selected indexes. The device is stored as its display
            // text.
            InvokeOnMainThread(() =>
            {
                _userSettings.GoogleSearchFromDate = (DateTime)SearchAnalyticsFromDate.DateValue;
                _userSettings.GoogleSearchToDate = (DateTime)SearchAnalyticsToDate.DateValue;
                _userSettings.GoogleSearchConsole = true;

                _userSettings.GoogleSearchConsoleSiteUrl = _sitesDataSource.Id((int)SearchAnalyticsSites.SelectedIndex);
                _userSettings.GoogleSearchDevice = SearchAnalyticsDevices.SelectedValue.ToString();
                _userSettings.GoogleSearchCountry = _countriesDataSource.Id((int)SearchAnalyticsCountries.SelectedIndex);
                
                SaveUserSettings();
            });

            CheckBoxExtentions.Checked(SearchAnalyticsCheckbox, true);
        }
    }
}
