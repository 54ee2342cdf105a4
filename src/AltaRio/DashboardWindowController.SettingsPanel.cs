/*
 * Builds and wires the dashboard window's settings sheet. InitSettingsPanel fills the help labels,
 * attaches handlers to the Close, Apply and several checkbox controls, loads the user agents and
 * fills the proxy retry list. Nothing reaches UserSettings while the user edits. The Apply handler
 * copies every control into UserSettings, stores the proxy list through a ProxyManager, persists
 * with SaveUserSettings and then closes the sheet. Close only dismisses it. The outlet properties
 * below are the controls those handlers read, so InitSettingsPanel relies on the outlets already
 * being connected when it runs.
 */
using AppKit;
using Foundation;
using AltaRio.Core.Cms;
using AltaRio.Core.Proxies;
using AltaRio.Core.User;
using CaldeLix.Mac;
using CoreFoundation;
using System.Linq;

namespace AltaRio
{
    public partial class DashboardWindowController : NSWindowController
	{
        /// <summary>
        /// Each call attaches a new set of handlers with += and appends another eleven retry
        /// entries, so it must run exactly once per controller for Apply to save once and the retry
        /// list to stay at eleven items.
        /// </summary>
        void InitSettingsPanel()
			{
				// The three help labels get their linked HTML text here at initialisation, through
				// SetHtml. Editing the link text or targets means editing these strings, not the
				// interface file.
				MaxConnectionsGuideLink.SetHtml("<a href='http://support.product.example/knowledge_base/topics/speed-slash-connections/?utm_campaign=settings&utm_medium=app&utm_source=connections'>guide</a>");
				LinkAnalysisGuideLink.SetHtml("<a href='http://support.product.example/knowledge_base/topics/link-analysis-1/?utm_campaign=settings&utm_medium=app&utm_source=linkanalysis'>Link Analysis Settings Guide</a>");
				ProxiesDescription.SetHtml("Most functions in AltaRio don't require proxies. However you will need them if you are checking Bing Outbound Links, Google Indexation or Duplicate Content.<br></br>Please read our <a href='https://product.example/blog/using-proxies/'>proxy usage guide</a> for advice on where to buy proxies from and how to use them with AltaRio.");


				// Open Close Button
				SettingsCloseButton.Activated += (sender, e) =>
				{
					// Dismisses the sheet without copying any control into UserSettings and
					// without saving, so edits made since the last Apply never reach the stored
					// settings.
					CloseSheet();
				};


				// If Majestic Topical Trust Checkbox Is Clicked, Make Sure We're Using Paid Access Tokens
				MajesticTopicalTrustCheckbox.Activated += (sender, e) =>
				{
					// Only the act of checking is validated. Unchecking returns here, so the box
					// can always be cleared.
					if( !MajesticTopicalTrustCheckbox.IsChecked()) return;
					// The test reads the saved UserSettings token, so a token typed elsewhere but
					// not yet saved still counts as missing. A null or empty token reverts the
					// tick before warning. Because Apply stores this box's state,
					// MajesticSeoTopicalTrustFlow cannot be saved as true without a token.
					if (string.IsNullOrEmpty(UserSettings.MajesticSEOAccessToken))
					{
						MajesticTopicalTrustCheckbox.Checked(false);
						WarningAlert("Sorry - Paid Majestic Subscriptions Only", "Unfortunately Topical Trust Flow is only available for if you have entered your Majestic Access Token in the Accounts section. Access Tokens are available to all paid Majestic subscriptions.");
					}
				};


				// Load User Agents
				LoadUserAgents();

		
				// Connection Optimisation Checkbox
				ConnectionOptimisationCheckbox.Activated += (sender, e) =>
				{
					// Runs on every toggle, whether the box was checked or unchecked, and before
					// the alert, so whatever it updates already reflects the new checkbox state
					// when the warning appears.
					EnableConnectionsSlider();

					// A checked box means manual override, not optimisation on: Apply stores
					// IsChecked() as OverrideThreadCount. The warning therefore fires when the
					// user takes over the connection count by ticking the box.
					if (ConnectionOptimisationCheckbox.IsChecked())
					{
						WarningAlert("Automatic Connection Optimisation Off", "You have turned off automatic connection optimisation. We don't advise doing this. An incorrect setting could cause the profiler to fail.");
					}
				};

		
				// Apply Button
				SettingsApplyButton.Activated += (sender, e) =>
				{
					// The override flag and the slider's thread count are stored independently.
					// Threads is written even when the override is off, so the saved count
					// survives a later switch back to manual.
					UserSettings.OverrideThreadCount = ConnectionOptimisationCheckbox.IsChecked();
					UserSettings.Threads = MaximumConnectionsSlider.IntValue;
					// The remaining sliders are stored as their raw integer values with no
					// conversion. Any unit or range comes only from how each slider is configured
					// in the interface.
					UserSettings.ResponseTimeout = ConnectionTimeoutSlider.IntValue;
					UserSettings.ResponseTimeoutRetries = MaximumRetriesSlider.IntValue;
					UserSettings.MaximumUrlsPerDomain = MaximumUrlsSlider.IntValue;
					UserSettings.MaximumDownloadSize = MaximumSizeSlider.IntValue;

					// Only the On state counts as true. Off and Mixed both store false.
					UserSettings.ProxiesHttpScraping = (ProxiesHttpStatusCheckBox.State == NSCellStateValue.On);
					UserSettings.ProxiesUrlScraping = (ProxiesUrlScrapingCheckBox.State == NSCellStateValue.On);
					UserSettings.ProxiesSocialShares = (ProxiesSocialSharesCheckBox.State == NSCellStateValue.On);
					UserSettings.ProxiesGoogleIndexCheck = (ProxiesIndexationCheckBox.State == NSCellStateValue.On);
					UserSettings.ProxiesWaybackMachine = (ProxiesWaybackMachineCheckbox.State == NSCellStateValue.On);
					UserSettings.MajesticSeoTopicalTrustFlow = (MajesticTopicalTrustCheckbox.State == NSCellStateValue.On);
					// Index 0 in each of these three combos means the basic option. Any other
					// index, including -1 when nothing is selected, stores false.
					UserSettings.MajesticSeoBasic = (MajesticBasicComboBox.SelectedIndex == 0);
					UserSettings.MozscapeBasic = (MozscapeBasicComboBox.SelectedIndex == 0);
					UserSettings.AhrefsBasic = (AhrefsBasicComboBox.SelectedIndex == 0);
					// Both the index and a derived string are kept: the index lets the combo be
					// restored, and the string is the mode value. Index 1 gives "domain", while 0,
					// 2 or -1 all fall through to "subdomains".
					UserSettings.AhrefsModeIndex = (int)AhrefsDomainAnalysis.SelectedIndex;
				
					// Ahrefs Mode
					if (UserSettings.AhrefsModeIndex == 1) UserSettings.AhrefsMode = "domain";
					else UserSettings.AhrefsMode = "subdomains";


					// Ahrefs Protocol / Scheme
					UserSettings.AhrefsSchemeIndex = (int)AhrefsProtocol.SelectedIndex;
					// Index 1 gives "http" and 2 gives "https". Index 0, -1 (no selection) or any
					// higher index gives "http+https", so the combo's item order must match this
					// mapping.
					if (UserSettings.AhrefsSchemeIndex == 1) UserSettings.AhrefsScheme = "http";
					else if (UserSettings.AhrefsSchemeIndex == 2) UserSettings.AhrefsScheme = "https";
					else UserSettings.AhrefsScheme = "http+https";


					// User Agents
				    UserSettings.SelectedUserAgent = (int)SelectedUserAgentComboBox.SelectedIndex;
				    // The agent's list index and the free text are saved as two separate settings.
				    // The text field's current contents are stored as typed, whichever list entry
				    // is selected.
				    UserSettings.UserAgent = HttpUserAgentTextField.StringValue;
				    

					// Save Proxies Settings
					string[] proxies = ProxiesTextField.Lines();
					// The proxy list is persisted here, ahead of SaveUserSettings and separately
					// from it, one entry per line of the text view.
					var proxyManager = new ProxyManager(false);
					proxyManager.Save(proxies);
					// The cast to NSNumber holds because the init code below fills this combo only
					// with boxed integers and makes it non-editable. Any other item type would
					// make the cast fail when Apply is clicked.
					UserSettings.ProxyReties = ((NSNumber)ProxiesRetriesComboBox.SelectedValue).Int32Value;


					// uClassify Settings
					UserSettings.UClassifyAge = (SettingsUClassifyAgeCheckbox.State == NSCellStateValue.On);
					// Each uClassify option is stored as an independent flag from its own
					// checkbox, with the same On-only rule as the proxy flags.
					UserSettings.UClassifyTopics = (SettingsUClassifyTopicsCheckbox.State == NSCellStateValue.On);
					UserSettings.UClassifyTonality = (SettingsUClassifyTonalityCheckbox.State == NSCellStateValue.On);
					UserSettings.UClassifyMood = (SettingsUClassifyMoodCheckbox.State == NSCellStateValue.On);
					UserSettings.UClassifySentiment = (SettingsUClassifySentimentCheckbox.State == NSCellStateValue.On);
					UserSettings.UClassifyLanguage = (SettingsUClassifyLanguageCheckbox.State == NSCellStateValue.On);


					// Social Media Settings
					UserSettings.PinterestShares = SettingsSharesPinterestCheckBox.State == NSCellStateValue.On;


					// Account Settings
					UserSettings.GoogleAccounts = SettingsAccountsGoogleCheckBox.State == NSCellStateValue.On;
					// The social account flags follow the same pattern: each checkbox maps to one
					// UserSettings property, and only the On state stores true.
					UserSettings.FacebookAccounts = SettingsAccountsFacebookCheckBox.State == NSCellStateValue.On;
					UserSettings.LinkedInAccounts = SettingsAccountsLinkedInCheckBox.State == NSCellStateValue.On;
					UserSettings.TwitterAccounts = SettingsAccountsTwitterCheckBox.State == NSCellStateValue.On;
					UserSettings.YouTubeAccounts = SettingsAccountsYouTubeCheckBox.State == NSCellStateValue.On;
					UserSettings.InstagramAccounts = SettingsAccountsInstagramCheckBox.State == NSCellStateValue.On;
					// This is the last field copied. Saving happens only after every assignment
					// above, and closing comes after the save, so the closed sheet always
					// corresponds to persisted values.
					UserSettings.PinterestAccounts = SettingsAccountsPinterestCheckBox.State == NSCellStateValue.On;

					// Save Settings
					SaveUserSettings();

					// Close Settings Sheet
					CloseSheet();
				};


				// Proxies Retries
				ProxiesRetriesComboBox.Add(NSObject.FromObject(0));
				// The entries 0 to 10 are added in ascending order, so each item's index equals
				// its value. For example, index 3 holds the number 3, which Apply reads back as 3
				// retries.
				ProxiesRetriesComboBox.Add(NSObject.FromObject(1));
				ProxiesRetriesComboBox.Add(NSObject.FromObject(2));
				ProxiesRetriesComboBox.Add(NSObject.FromObject(3));
				ProxiesRetriesComboBox.Add(NSObject.FromObject(4));
				ProxiesRetriesComboBox.Add(NSObject.FromObject(5));
				ProxiesRetriesComboBox.Add(NSObject.FromObject(6));
				ProxiesRetriesComboBox.Add(NSObject.FromObject(7));
				ProxiesRetriesComboBox.Add(NSObject.FromObject(8));
				ProxiesRetriesComboBox.Add(NSObject.FromObject(9));
				ProxiesRetriesComboBox.Add(NSObject.FromObject(10));
				// Selects the item equal to the saved retry count, so a reopened sheet shows the
				// stored value. A saved count outside 0 to 10 has no matching item to select.
				ProxiesRetriesComboBox.Select(NSObject.FromObject(UserSettings.ProxyReties));
				// Set non-editable after filling, so the user can only pick one of the listed
				// numbers. This keeps SelectedValue an NSNumber for Apply's cast.
				ProxiesRetriesComboBox.Editable = false;
			}

        /// <summary>
        /// Each [Outlet] property is assigned by the Xamarin.Mac runtime from the interface file
        /// connection of the same name. Renaming one here without renaming the connection leaves it
        /// null at runtime.
        /// </summary>
        [Outlet] NSToolbarItem AccountsToolbarItem { get; set; }
        [Outlet] NSButton ActivateAgreeCheckbox { get; set; }
        [Outlet] NSTextField ActivateAgreeLabel { get; set; }
        [Outlet] NSTextField ActivationEmailTextField { get; set; }
        [Outlet] NSTextField ActivationFirstNameTextField { get; set; }
        [Outlet] NSTextField ActivationLastNameTextField { get; set; }
        [Outlet] NSButton AddDuplicateFilterParameterCheckbox { get; set; }
        [Outlet] NSComboBox AhrefsBasicComboBox { get; set; }
        [Outlet] NSComboBox AhrefsDomainAnalysis { get; set; }
        [Outlet] NSComboBox AhrefsProtocol { get; set; }
        [Outlet] NSButton AnchorsApplyButton { get; set; }
        [Outlet] NSButton AnchorsButton { get; set; }
        [Outlet] NSButton AnchorsCloseButton { get; set; }
        [Outlet] NSPanel AnchorsPanel { get; set; }
        [Outlet] NSButton BingLinksCheckbox { get; set; }
        [Outlet] NSButton BlacklistButton { get; set; }
        [Outlet] NSTextField BotUserAgentTextField { get; set; }
        [Outlet] NSTextView BrandedAnchorsTextField { get; set; }
        [Outlet] NSButton BuyLicenseButton { get; set; }
        [Outlet] NSButton CancelButton { get; set; }
        [Outlet] NSButton CheckGoogleAnalyticsCheckBox { get; set; }
        [Outlet] NSButton CheckRobotsCheckBox { get; set; }
        [Outlet] NSTextField CheckUrlTextField { get; set; }
        [Outlet] NSTextView CommercialAnchorsTextField { get; set; }
        /// <summary>
        /// Checked state here means manual thread override, as stored by the Apply handler.
        /// </summary>
        [Outlet] NSButton ConnectionOptimisationCheckbox { get; set; }
        [Outlet] NSToolbarItem ConnectionsToolbarItem { get; set; }
        [Outlet] NSTextField ConnectionTimeoutLabel { get; set; }
        /// <summary>
        /// Apply stores this slider's integer value as ResponseTimeout.
        /// </summary>
        [Outlet] NSSlider ConnectionTimeoutSlider { get; set; }
        [Outlet] NSToolbarItem DeactivateLicenseToolbarItem { get; set; }
        [Outlet] NSButton DisavowClearButton { get; set; }
        [Outlet] NSButton DisavowedApplyButton { get; set; }
        [Outlet] NSButton DisavowedButton { get; set; }
        [Outlet] NSButton DisavowedCloseButton { get; set; }
        [Outlet] NSPanel DisavowedPanel { get; set; }
        [Outlet] NSTextView DisavowedTextField { get; set; }
        [Outlet] NSButton DomainAhrefsCheckBox { get; set; }
        [Outlet] NSButton DomainAlexaCheckBox { get; set; }
        [Outlet] NSBox DomainAnalysisBox { get; set; }
        [Outlet] NSButton DomainArchiveCheckBox { get; set; }
        [Outlet] NSButton DomainDropsCheckBox { get; set; }
        [Outlet] NSButton DomainHarvestEmailsCheckBox { get; set; }
        [Outlet] NSButton DomainIndexedCheckbox { get; set; }
        [Outlet] NSButton DomainIpAddressCheckBox { get; set; }
        [Outlet] NSButton DomainMajesticCheckBox { get; set; }
        [Outlet] NSButton DomainMozCheckBox { get; set; }
        [Outlet] NSButton DomainSiteTypeCheckBox { get; set; }
        [Outlet] NSButton DomainSocialAccountsCheckBox { get; set; }
        [Outlet] NSButton DomainSocialSharesCheckBox { get; set; }
        [Outlet] NSButton DomainWhoisCheckBox { get; set; }
        [Outlet] NSButton DomainWhoisEmailsCheckBox { get; set; }
        [Outlet] NSButton DuplicateContentApplyButton { get; set; }
        [Outlet] NSButton DuplicateContentCheckbox { get; set; }
        [Outlet] NSButton DuplicateContentCloseButton { get; set; }
        [Outlet] NSTextField DuplicateContentDomainUrlTextbox { get; set; }
        [Outlet] NSTextView DuplicateContentExcludedPhrasesTextbox { get; set; }
        [Outlet] NSPanel DuplicateContentPanel { get; set; }
        [Outlet] NSTextField DuplicateContentProxiesAffLink { get; set; }
        [Outlet] NSButton DuplicateContentProxiesCheckbox { get; set; }
        [Outlet] NSComboBox DuplicateContentProxiesRetriesCombo { get; set; }
        [Outlet] NSTextView DuplicateContentProxiesTextbox { get; set; }
        [Outlet] NSComboBox DuplicateContentTypeCombo { get; set; }
        [Outlet] NSTextField DuplicateCssSelectorTextbox { get; set; }
        [Outlet] NSTextField DuplicateTutorialLink { get; set; }
        [Outlet] NSTextField ElementXPathTextField { get; set; }
        [Outlet] NSComboBox GaAccounts { get; set; }
        [Outlet] NSButton GaApplyButton { get; set; }
        [Outlet] NSButton GaCancelButton { get; set; }
        [Outlet] NSButton GaConnectButton { get; set; }
        [Outlet] NSDatePicker GaFromDate { get; set; }
        [Outlet] NSTextField GaHtmlDescriptionLabel { get; set; }
        [Outlet] NSComboBox GaProfiles { get; set; }
        [Outlet] NSComboBox GaPropertyCombobox { get; set; }
        [Outlet] NSButton GaSettingsButton { get; set; }
        [Outlet] NSDatePicker GaToDate { get; set; }
        [Outlet] NSTextView GenericAnchorsTextField { get; set; }
        [Outlet] NSWindow GoogleAnalyticsWindow { get; set; }
        [Outlet] NSButton GoogleCertificateButton { get; set; }
        [Outlet] NSTextField GoogleCertificateLabel { get; set; }
        [Outlet] NSTextField GoogleConsoleEmailTextField { get; set; }
        [Outlet] NSButton HelpButton { get; set; }
        [Outlet] NSComboBox HtmlRenderingTypeCombo { get; set; }
        [Outlet] NSButton HttpStatusCheckBox { get; set; }
        /// <summary>
        /// Apply saves this field's text verbatim as the UserAgent setting.
        /// </summary>
        [Outlet] NSTextField HttpUserAgentTextField { get; set; }
        [Outlet] NSPanel ImportPanel { get; set; }
        [Outlet] NSProgressIndicator ImportProgressIndicator { get; set; }
        [Outlet] NSPanel ImportXmlSitemap { get; set; }
        [Outlet] NSButton ImportXmlSitemapButton { get; set; }
        [Outlet] NSButton ImportXmlSitemapCloseButton { get; set; }
        [Outlet] NSTextField ImportXmlSitemapTextField { get; set; }
        [Outlet] NSToolbarItem KnowledgeBaseToolbarItem { get; set; }
        [Outlet] NSButton LicenseCancelButton { get; set; }
        [Outlet] NSTextField LicenseCheckLabel { get; set; }
        [Outlet] NSPanel LicenseCheckPanel { get; set; }
        [Outlet] NSProgressIndicator LicenseCheckProgressBar { get; set; }
        [Outlet] NSButton LicenseDoneButton { get; set; }
        [Outlet] NSPanel LicensePanel { get; set; }
        [Outlet] NSTextField LicenseSerialNoTextField { get; set; }
        [Outlet] NSTextField LicenseUsernameTextField { get; set; }
        [Outlet] NSTextField LinkAnalysisGuideLink { get; set; }
        [Outlet] NSProgressIndicator MainProgressIndicator { get; set; }
        [Outlet] NSToolbarItem MainProgressToolbarItem { get; set; }
        [Outlet] NSComboBox MajesticBasicComboBox { get; set; }
        /// <summary>
        /// Its handler unticks it again whenever no Majestic access token is saved.
        /// </summary>
        [Outlet] NSButton MajesticTopicalTrustCheckbox { get; set; }
        [Outlet] NSButton MalwareCheckbox { get; set; }
        [Outlet] NSTextField MaxConnectionsGuideLink { get; set; }
        [Outlet] NSTextField MaximumConnectionsLabel { get; set; }
        /// <summary>
        /// Apply stores this value as Threads, whether the override box is checked or not.
        /// </summary>
        [Outlet] NSSlider MaximumConnectionsSlider { get; set; }
        /// <summary>
        /// Apply reads MaximumRetriesSlider for ResponseTimeoutRetries, not this combo.
        /// </summary>
        [Outlet] NSComboBox MaximumRetriesComboBox { get; set; }
        [Outlet] NSTextField MaximumRetriesLabel { get; set; }
        /// <summary>
        /// The source of ResponseTimeoutRetries in the Apply handler.
        /// </summary>
        [Outlet] NSSlider MaximumRetriesSlider { get; set; }
        [Outlet] NSTextField MaximumSizeLabel { get; set; }
        [Outlet] NSSlider MaximumSizeSlider { get; set; }
        [Outlet] NSTextField MaximumUrlsLabel { get; set; }
        [Outlet] NSSlider MaximumUrlsSlider { get; set; }
        [Outlet] NSComboBox MaximumUrlsTextField { get; set; }
        [Outlet] NSButton MobileFriendlyCheckbox { get; set; }
        [Outlet] NSWindow MozApiWindow { get; set; }
        [Outlet] NSButton MozCancelButton { get; set; }
        [Outlet] NSComboBox MozscapeBasicComboBox { get; set; }
        [Outlet] NSButton OpenFileButton { get; set; }
        [Outlet] NSButton PageSpeedDesktopPerformance { get; set; }
        [Outlet] NSButton PageSpeedMobilePerformance { get; set; }
        [Outlet] NSPanel PastePanel { get; set; }
        [Outlet] NSProgressIndicator PasteProgressIndicator { get; set; }
        [Outlet] NSTextField PasteUrlsLabel { get; set; }
        [Outlet] NSButton PauseButton { get; set; }
        [Outlet] NSButton ProcessButton { get; set; }
        [Outlet] NSButton ProgressCancelButton { get; set; }
        [Outlet] NSTextField ProgressCurrentHeaderLabel { get; set; }
        [Outlet] NSTextField ProgressCurrentLabel { get; set; }
        [Outlet] NSProgressIndicator ProgressCurrentProgressIndicator { get; set; }
        [Outlet] NSTextField ProgressOverallHeader { get; set; }
        [Outlet] NSProgressIndicator ProgressOverallProgessIndicator { get; set; }
        [Outlet] NSPanel ProgressPanel { get; set; }
        [Outlet] NSTextView ProxiesBugTextField { get; set; }
        [Outlet] NSTextField ProxiesDescription { get; set; }
        [Outlet] NSTextField ProxiesDescritionLabel { get; set; }
        [Outlet] NSTextField ProxiesEmailTextFeild { get; set; }
        [Outlet] NSButton ProxiesHttpStatusCheckBox { get; set; }
        [Outlet] NSButton ProxiesIndexationCheckBox { get; set; }
        [Outlet] NSTextField ProxiesNameTextField { get; set; }
        /// <summary>
        /// Filled with the numbers 0 to 10 during InitSettingsPanel and locked against typing.
        /// </summary>
        [Outlet] NSComboBox ProxiesRetriesComboBox { get; set; }
        [Outlet] NSButton ProxiesSocialSharesCheckBox { get; set; }
        /// <summary>
        /// A multi-line text view whose lines become the proxy list passed to ProxyManager.Save.
        /// </summary>
        [Outlet] NSTextView ProxiesTextField { get; set; }
        [Outlet] NSToolbarItem ProxiesToolbarItem { get; set; }
        [Outlet] NSButton ProxiesUrlScrapingCheckBox { get; set; }
        [Outlet] NSButton ProxiesWaybackMachineCheckbox { get; set; }
        [Outlet] NSButton ReadabilityCheckBox { get; set; }
        [Outlet] NSButton RegistrationActivateButton { get; set; }
        [Outlet] NSButton RegistrationAgreeCheckbox { get; set; }
        [Outlet] NSTextField RegistrationAgreeLabel { get; set; }
        [Outlet] NSButton RegistrationCloseButton { get; set; }
        [Outlet] NSTextField RegistrationEmailTextField { get; set; }
        [Outlet] NSTextField RegistrationFirstNameTextField { get; set; }
        [Outlet] NSTextField RegistrationLastNameTextField { get; set; }
        [Outlet] NSPanel RegistrationPanel { get; set; }
        [Outlet] NSButton RegistrationPurchaseButton { get; set; }
        [Outlet] NSButton RegistrationRegisterButton { get; set; }
        [Outlet] NSTextField RegistrationSerialNumberTextField { get; set; }
        [Outlet] NSComboBox RenderTimeoutCombo { get; set; }
        [Outlet] NSComboBox RetriesComboBox { get; set; }
        [Outlet] NSButton ScrapeDataCheckbox { get; set; }
        [Outlet] NSButton ScreenCaptureCheckbox { get; set; }
        [Outlet] NSButton SearchAnalyticsApplyButton { get; set; }
        [Outlet] NSButton SearchAnalyticsCheckbox { get; set; }
        [Outlet] NSButton SearchAnalyticsCloseButton { get; set; }
        [Outlet] NSButton SearchAnalyticsConnectionButton { get; set; }
        [Outlet] NSComboBox SearchAnalyticsCountries { get; set; }
        [Outlet] NSComboBox SearchAnalyticsDevices { get; set; }
        [Outlet] NSDatePicker SearchAnalyticsFromDate { get; set; }
        [Outlet] NSPanel SearchAnalyticsSettingsPanel { get; set; }
        [Outlet] NSComboBox SearchAnalyticsSites { get; set; }
        [Outlet] NSDatePicker SearchAnalyticsToDate { get; set; }
        [Outlet] NSComboBox SegmentsComboBox { get; set; }
        /// <summary>
        /// Only its selected index is stored, as SelectedUserAgent. Its text is not read here.
        /// </summary>
        [Outlet] NSComboBox SelectedUserAgentComboBox { get; set; }
        [Outlet] NSTextField SemRushApiKeyTextField { get; set; }
        [Outlet] NSButton SemRushApplyButton { get; set; }
        [Outlet] NSButton SemRushCancelButton { get; set; }
        [Outlet] NSComboBox SemRushDatabaseCombox { get; set; }
        [Outlet] NSPanel SemRushPanel { get; set; }
        [Outlet] NSButton SemRushRankCheckbox { get; set; }
        /// <summary>
        /// Declared with the others so the runtime connects it from the interface file like every
        /// outlet in this list.
        /// </summary>
        [Outlet] NSButton SerialCloseButton { get; set; }

		}
}
