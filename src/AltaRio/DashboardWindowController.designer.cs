using Foundation;
using AppKit;
using LumenWorks.Framework.IO.Csv;
using System.Web;
using Microsoft.Win32;
using AltaRio.Core;

namespace AltaRio
{
	public partial class DashboardWindowController : NSWindowController
	{
		void ReleaseDesignerOutlets()
		{
			if (AccountsToolbarItem != null)
			{
				AccountsToolbarItem.Dispose ();
				AccountsToolbarItem = null;
			}

			if (ActivateAgreeCheckbox != null) {
				ActivateAgreeCheckbox.Dispose ();
				ActivateAgreeCheckbox = null;
			}

			if (ActivateAgreeLabel != null) {
				ActivateAgreeLabel.Dispose ();
				ActivateAgreeLabel = null;
			}

			if (ActivationEmailTextField != null) {
				ActivationEmailTextField.Dispose ();
				ActivationEmailTextField = null;
			}

			if (LinkAnalysisGuideLink != null) {
				LinkAnalysisGuideLink.Dispose ();
				LinkAnalysisGuideLink = null;
			}

			if (ActivationFirstNameTextField != null) {
				ActivationFirstNameTextField.Dispose ();
				ActivationFirstNameTextField = null;
			}

			if (ActivationLastNameTextField != null) {
				ActivationLastNameTextField.Dispose ();
				ActivationLastNameTextField = null;
			}

			if (AddDuplicateFilterParameterCheckbox != null) {
				AddDuplicateFilterParameterCheckbox.Dispose ();
				AddDuplicateFilterParameterCheckbox = null;
			}

			if (AhrefsBasicComboBox != null) {
				AhrefsBasicComboBox.Dispose ();
				AhrefsBasicComboBox = null;
			}

			if (AhrefsDomainAnalysis != null) {
				AhrefsDomainAnalysis.Dispose ();
				AhrefsDomainAnalysis = null;
			}

			if (AhrefsProtocol != null) {
				AhrefsProtocol.Dispose ();
				AhrefsProtocol = null;
			}

			if (AnchorsApplyButton != null) {
				AnchorsApplyButton.Dispose ();
				AnchorsApplyButton = null;
			}

			if (AnchorsButton != null) {
				AnchorsButton.Dispose ();
				AnchorsButton = null;
			}

			if (AnchorsCloseButton != null) {
				AnchorsCloseButton.Dispose ();
				AnchorsCloseButton = null;
			}

			if (AnchorsPanel != null) {
				AnchorsPanel.Dispose ();
				AnchorsPanel = null;
			}

			if (BingLinksCheckbox != null) {
				BingLinksCheckbox.Dispose ();
				BingLinksCheckbox = null;
			}

			if (BlacklistButton != null) {
				BlacklistButton.Dispose ();
				BlacklistButton = null;
			}

			if (BotUserAgentTextField != null) {
				BotUserAgentTextField.Dispose ();
				BotUserAgentTextField = null;
			}

			if (BrandedAnchorsTextField != null) {
				BrandedAnchorsTextField.Dispose ();
				BrandedAnchorsTextField = null;
			}

			if (BuyLicenseButton != null) {
				BuyLicenseButton.Dispose ();
				BuyLicenseButton = null;
			}

			if (CancelButton != null) {
				CancelButton.Dispose ();
				CancelButton = null;
			}

			if (CheckGoogleAnalyticsCheckBox != null) {
				CheckGoogleAnalyticsCheckBox.Dispose ();
				CheckGoogleAnalyticsCheckBox = null;
			}

			if (CheckRobotsCheckBox != null) {
				CheckRobotsCheckBox.Dispose ();
				CheckRobotsCheckBox = null;
			}

			if (CheckUrlTextField != null) {
				CheckUrlTextField.Dispose ();
				CheckUrlTextField = null;
			}

			if (CommercialAnchorsTextField != null) {
				CommercialAnchorsTextField.Dispose ();
				CommercialAnchorsTextField = null;
			}

			if (ConnectionOptimisationCheckbox != null) {
				ConnectionOptimisationCheckbox.Dispose ();
				ConnectionOptimisationCheckbox = null;
			}

			if (ConnectionsToolbarItem != null) {
				ConnectionsToolbarItem.Dispose ();
				ConnectionsToolbarItem = null;
			}

			if (ConnectionTimeoutLabel != null) {
				ConnectionTimeoutLabel.Dispose ();
				ConnectionTimeoutLabel = null;
			}

			if (ConnectionTimeoutSlider != null) {
				ConnectionTimeoutSlider.Dispose ();
				ConnectionTimeoutSlider = null;
			}

			if (DeactivateLicenseToolbarItem != null) {
				DeactivateLicenseToolbarItem.Dispose ();
				DeactivateLicenseToolbarItem = null;
			}

			if (DisavowClearButton != null) {
				DisavowClearButton.Dispose ();
				DisavowClearButton = null;
			}

			if (DisavowedApplyButton != null) {
				DisavowedApplyButton.Dispose ();
				DisavowedApplyButton = null;
			}

			if (DisavowedButton != null) {
				DisavowedButton.Dispose ();
				DisavowedButton = null;
			}

			if (DisavowedCloseButton != null) {
				DisavowedCloseButton.Dispose ();
				DisavowedCloseButton = null;
			}

			if (DisavowedPanel != null) {
				DisavowedPanel.Dispose ();
				DisavowedPanel = null;
			}

			if (DisavowedTextField != null) {
				DisavowedTextField.Dispose ();
				DisavowedTextField = null;
			}

			if (DomainAhrefsCheckBox != null) {
				DomainAhrefsCheckBox.Dispose ();
				DomainAhrefsCheckBox = null;
			}

			if (DomainAlexaCheckBox != null) {
				DomainAlexaCheckBox.Dispose ();
				DomainAlexaCheckBox = null;
			}

			if (DomainAnalysisBox != null) {
				DomainAnalysisBox.Dispose ();
				DomainAnalysisBox = null;
			}

			if (DomainArchiveCheckBox != null) {
				DomainArchiveCheckBox.Dispose ();
				DomainArchiveCheckBox = null;
			}

			if (DomainDropsCheckBox != null) {
				DomainDropsCheckBox.Dispose ();
				DomainDropsCheckBox = null;
			}

			if (DomainHarvestEmailsCheckBox != null) {
				DomainHarvestEmailsCheckBox.Dispose ();
				DomainHarvestEmailsCheckBox = null;
			}

			if (DomainIndexedCheckbox != null) {
				DomainIndexedCheckbox.Dispose ();
				DomainIndexedCheckbox = null;
			}

			if (DomainIpAddressCheckBox != null) {
				DomainIpAddressCheckBox.Dispose ();
				DomainIpAddressCheckBox = null;
			}

			if (DomainMajesticCheckBox != null) {
				DomainMajesticCheckBox.Dispose ();
				DomainMajesticCheckBox = null;
			}

			if (DomainMozCheckBox != null) {
				DomainMozCheckBox.Dispose ();
				DomainMozCheckBox = null;
			}

			if (DomainSiteTypeCheckBox != null) {
				DomainSiteTypeCheckBox.Dispose ();
				DomainSiteTypeCheckBox = null;
			}

			if (DomainSocialAccountsCheckBox != null) {
				DomainSocialAccountsCheckBox.Dispose ();
				DomainSocialAccountsCheckBox = null;
			}

			if (DomainSocialSharesCheckBox != null) {
				DomainSocialSharesCheckBox.Dispose ();
				DomainSocialSharesCheckBox = null;
			}

			if (DomainWhoisCheckBox != null) {
				DomainWhoisCheckBox.Dispose ();
				DomainWhoisCheckBox = null;
			}

			if (DomainWhoisEmailsCheckBox != null) {
				DomainWhoisEmailsCheckBox.Dispose ();
				DomainWhoisEmailsCheckBox = null;
			}

			if (DuplicateContentApplyButton != null) {
				DuplicateContentApplyButton.Dispose ();
				DuplicateContentApplyButton = null;
			}

			if (DuplicateContentCheckbox != null) {
				DuplicateContentCheckbox.Dispose ();
				DuplicateContentCheckbox = null;
			}

			if (DuplicateContentCloseButton != null) {
				DuplicateContentCloseButton.Dispose ();
				DuplicateContentCloseButton = null;
			}

			if (DuplicateContentDomainUrlTextbox != null) {
				DuplicateContentDomainUrlTextbox.Dispose ();
				DuplicateContentDomainUrlTextbox = null;
			}

			if (DuplicateContentExcludedPhrasesTextbox != null) {
				DuplicateContentExcludedPhrasesTextbox.Dispose ();
				DuplicateContentExcludedPhrasesTextbox = null;
			}

			if (DuplicateContentPanel != null) {
				DuplicateContentPanel.Dispose ();
				DuplicateContentPanel = null;
			}

			if (DuplicateContentProxiesAffLink != null) {
				DuplicateContentProxiesAffLink.Dispose ();
				DuplicateContentProxiesAffLink = null;
			}

			if (DuplicateContentProxiesCheckbox != null) {
				DuplicateContentProxiesCheckbox.Dispose ();
				DuplicateContentProxiesCheckbox = null;
			}

			if (DuplicateContentProxiesRetriesCombo != null) {
				DuplicateContentProxiesRetriesCombo.Dispose ();
				DuplicateContentProxiesRetriesCombo = null;
			}

			if (DuplicateContentProxiesTextbox != null) {
				DuplicateContentProxiesTextbox.Dispose ();
				DuplicateContentProxiesTextbox = null;
			}

			if (DuplicateContentTypeCombo != null) {
				DuplicateContentTypeCombo.Dispose ();
				DuplicateContentTypeCombo = null;
			}

			if (DuplicateCssSelectorTextbox != null) {
				DuplicateCssSelectorTextbox.Dispose ();
				DuplicateCssSelectorTextbox = null;
			}

			if (DuplicateTutorialLink != null) {
				DuplicateTutorialLink.Dispose ();
				DuplicateTutorialLink = null;
			}

			if (ElementXPathTextField != null) {
				ElementXPathTextField.Dispose ();
				ElementXPathTextField = null;
			}

			if (GaAccounts != null) {
				GaAccounts.Dispose ();
				GaAccounts = null;
			}

			if (GaApplyButton != null) {
				GaApplyButton.Dispose ();
				GaApplyButton = null;
			}

			if (GaCancelButton != null) {
				GaCancelButton.Dispose ();
				GaCancelButton = null;
			}

			if (GaConnectButton != null) {
				GaConnectButton.Dispose ();
				GaConnectButton = null;
			}

			if (GaFromDate != null) {
				GaFromDate.Dispose ();
				GaFromDate = null;
			}

			if (GaHtmlDescriptionLabel != null) {
				GaHtmlDescriptionLabel.Dispose ();
				GaHtmlDescriptionLabel = null;
			}

			if (GaProfiles != null) {
				GaProfiles.Dispose ();
				GaProfiles = null;
			}

			if (GaPropertyCombobox != null) {
				GaPropertyCombobox.Dispose ();
				GaPropertyCombobox = null;
			}

			if (GaSettingsButton != null) {
				GaSettingsButton.Dispose ();
				GaSettingsButton = null;
			}

			if (GaToDate != null) {
				GaToDate.Dispose ();
				GaToDate = null;
			}

			if (GenericAnchorsTextField != null) {
				GenericAnchorsTextField.Dispose ();
				GenericAnchorsTextField = null;
			}

			if (GoogleAnalyticsWindow != null) {
				GoogleAnalyticsWindow.Dispose ();
				GoogleAnalyticsWindow = null;
			}

			if (GoogleCertificateButton != null) {
				GoogleCertificateButton.Dispose ();
				GoogleCertificateButton = null;
			}

			if (GoogleCertificateLabel != null) {
				GoogleCertificateLabel.Dispose ();
				GoogleCertificateLabel = null;
			}

			if (GoogleConsoleEmailTextField != null) {
				GoogleConsoleEmailTextField.Dispose ();
				GoogleConsoleEmailTextField = null;
			}

			if (HelpButton != null) {
				HelpButton.Dispose ();
				HelpButton = null;
			}

			if (HtmlRenderingTypeCombo != null) {
				HtmlRenderingTypeCombo.Dispose ();
				HtmlRenderingTypeCombo = null;
			}

			if (HttpStatusCheckBox != null) {
				HttpStatusCheckBox.Dispose ();
				HttpStatusCheckBox = null;
			}

			if (HttpUserAgentTextField != null) {
				HttpUserAgentTextField.Dispose ();
				HttpUserAgentTextField = null;
			}

			if (ImportPanel != null) {
				ImportPanel.Dispose ();
				ImportPanel = null;
			}

			if (ImportProgressIndicator != null) {
				ImportProgressIndicator.Dispose ();
				ImportProgressIndicator = null;
			}

			if (ImportXmlSitemap != null) {
				ImportXmlSitemap.Dispose ();
				ImportXmlSitemap = null;
			}

			if (ImportXmlSitemapButton != null) {
				ImportXmlSitemapButton.Dispose ();
				ImportXmlSitemapButton = null;
			}

			if (ImportXmlSitemapCloseButton != null) {
				ImportXmlSitemapCloseButton.Dispose ();
				ImportXmlSitemapCloseButton = null;
			}

			if (ImportXmlSitemapTextField != null) {
				ImportXmlSitemapTextField.Dispose ();
				ImportXmlSitemapTextField = null;
			}

			if (KnowledgeBaseToolbarItem != null) {
				KnowledgeBaseToolbarItem.Dispose ();
				KnowledgeBaseToolbarItem = null;
			}

			if (LicenseCancelButton != null) {
				LicenseCancelButton.Dispose ();
				LicenseCancelButton = null;
			}

			if (LicenseCheckLabel != null) {
				LicenseCheckLabel.Dispose ();
				LicenseCheckLabel = null;
			}

			if (LicenseCheckPanel != null) {
				LicenseCheckPanel.Dispose ();
				LicenseCheckPanel = null;
			}

			if (LicenseCheckProgressBar != null) {
				LicenseCheckProgressBar.Dispose ();
				LicenseCheckProgressBar = null;
			}

			if (LicenseDoneButton != null) {
				LicenseDoneButton.Dispose ();
				LicenseDoneButton = null;
			}

			if (LicensePanel != null) {
				LicensePanel.Dispose ();
				LicensePanel = null;
			}

			if (LicenseSerialNoTextField != null) {
				LicenseSerialNoTextField.Dispose ();
				LicenseSerialNoTextField = null;
			}

			if (LicenseUsernameTextField != null) {
				LicenseUsernameTextField.Dispose ();
				LicenseUsernameTextField = null;
			}

			if (MainProgressIndicator != null) {
				MainProgressIndicator.Dispose ();
				MainProgressIndicator = null;
			}

			if (MainProgressToolbarItem != null) {
				MainProgressToolbarItem.Dispose ();
				MainProgressToolbarItem = null;
			}

			if (MajesticBasicComboBox != null) {
				MajesticBasicComboBox.Dispose ();
				MajesticBasicComboBox = null;
			}

			if (MajesticTopicalTrustCheckbox != null) {
				MajesticTopicalTrustCheckbox.Dispose ();
				MajesticTopicalTrustCheckbox = null;
			}

			if (MalwareCheckbox != null) {
				MalwareCheckbox.Dispose ();
				MalwareCheckbox = null;
			}

			if (MaxConnectionsGuideLink != null) {
				MaxConnectionsGuideLink.Dispose ();
				MaxConnectionsGuideLink = null;
			}

			if (MaximumConnectionsLabel != null) {
				MaximumConnectionsLabel.Dispose ();
				MaximumConnectionsLabel = null;
			}

			if (MaximumConnectionsSlider != null) {
				MaximumConnectionsSlider.Dispose ();
				MaximumConnectionsSlider = null;
			}

			if (MaximumRetriesComboBox != null) {
				MaximumRetriesComboBox.Dispose ();
				MaximumRetriesComboBox = null;
			}

			if (MaximumRetriesLabel != null) {
				MaximumRetriesLabel.Dispose ();
				MaximumRetriesLabel = null;
			}

			if (MaximumRetriesSlider != null) {
				MaximumRetriesSlider.Dispose ();
				MaximumRetriesSlider = null;
			}

			if (MaximumSizeLabel != null) {
				MaximumSizeLabel.Dispose ();
				MaximumSizeLabel = null;
			}

			if (MaximumSizeSlider != null) {
				MaximumSizeSlider.Dispose ();
				MaximumSizeSlider = null;
			}

			if (MaximumUrlsLabel != null) {
				MaximumUrlsLabel.Dispose ();
				MaximumUrlsLabel = null;
			}

			if (MaximumUrlsSlider != null) {
				MaximumUrlsSlider.Dispose ();
				MaximumUrlsSlider = null;
			}

			if (MaximumUrlsTextField != null) {
				MaximumUrlsTextField.Dispose ();
				MaximumUrlsTextField = null;
			}

			if (MobileFriendlyCheckbox != null) {
				MobileFriendlyCheckbox.Dispose ();
				MobileFriendlyCheckbox = null;
			}

			if (MozApiWindow != null) {
				MozApiWindow.Dispose ();
				MozApiWindow = null;
			}

			if (MozCancelButton != null) {
				MozCancelButton.Dispose ();
				MozCancelButton = null;
			}

			if (MozscapeBasicComboBox != null) {
				MozscapeBasicComboBox.Dispose ();
				MozscapeBasicComboBox = null;
			}

			if (OpenFileButton != null) {
				OpenFileButton.Dispose ();
				OpenFileButton = null;
			}

			if (PageSpeedDesktopPerformance != null) {
				PageSpeedDesktopPerformance.Dispose ();
				PageSpeedDesktopPerformance = null;
			}

			if (PageSpeedMobilePerformance != null) {
				PageSpeedMobilePerformance.Dispose ();
				PageSpeedMobilePerformance = null;
			}

			if (PastePanel != null) {
				PastePanel.Dispose ();
				PastePanel = null;
			}

			if (PasteProgressIndicator != null) {
				PasteProgressIndicator.Dispose ();
				PasteProgressIndicator = null;
			}

			if (PasteUrlsLabel != null) {
				PasteUrlsLabel.Dispose ();
				PasteUrlsLabel = null;
			}

			if (PauseButton != null) {
				PauseButton.Dispose ();
				PauseButton = null;
			}

			if (ProcessButton != null) {
				ProcessButton.Dispose ();
				ProcessButton = null;
			}

			if (ProgressCancelButton != null) {
				ProgressCancelButton.Dispose ();
				ProgressCancelButton = null;
			}

			if (ProgressCurrentHeaderLabel != null) {
				ProgressCurrentHeaderLabel.Dispose ();
				ProgressCurrentHeaderLabel = null;
			}

			if (ProgressCurrentLabel != null) {
				ProgressCurrentLabel.Dispose ();
				ProgressCurrentLabel = null;
			}

			if (ProgressCurrentProgressIndicator != null) {
				ProgressCurrentProgressIndicator.Dispose ();
				ProgressCurrentProgressIndicator = null;
			}

			if (ProgressOverallHeader != null) {
				ProgressOverallHeader.Dispose ();
				ProgressOverallHeader = null;
			}

			if (ProgressOverallProgessIndicator != null) {
				ProgressOverallProgessIndicator.Dispose ();
				ProgressOverallProgessIndicator = null;
			}

			if (ProgressPanel != null) {
				ProgressPanel.Dispose ();
				ProgressPanel = null;
			}

			if (ProxiesBugTextField != null) {
				ProxiesBugTextField.Dispose ();
				ProxiesBugTextField = null;
			}

			if (ProxiesDescription != null) {
				ProxiesDescription.Dispose ();
				ProxiesDescription = null;
			}

			if (ProxiesDescritionLabel != null) {
				ProxiesDescritionLabel.Dispose ();
				ProxiesDescritionLabel = null;
			}

			if (ProxiesEmailTextFeild != null) {
				ProxiesEmailTextFeild.Dispose ();
				ProxiesEmailTextFeild = null;
			}

			if (ProxiesHttpStatusCheckBox != null) {
				ProxiesHttpStatusCheckBox.Dispose ();
				ProxiesHttpStatusCheckBox = null;
			}

			if (ProxiesIndexationCheckBox != null) {
				ProxiesIndexationCheckBox.Dispose ();
				ProxiesIndexationCheckBox = null;
			}

			if (ProxiesNameTextField != null) {
				ProxiesNameTextField.Dispose ();
				ProxiesNameTextField = null;
			}

			if (ProxiesRetriesComboBox != null) {
				ProxiesRetriesComboBox.Dispose ();
				ProxiesRetriesComboBox = null;
			}

			if (ProxiesSocialSharesCheckBox != null) {
				ProxiesSocialSharesCheckBox.Dispose ();
				ProxiesSocialSharesCheckBox = null;
			}

			if (ProxiesTextField != null) {
				ProxiesTextField.Dispose ();
				ProxiesTextField = null;
			}

			if (ProxiesToolbarItem != null) {
				ProxiesToolbarItem.Dispose ();
				ProxiesToolbarItem = null;
			}

			if (ProxiesUrlScrapingCheckBox != null) {
				ProxiesUrlScrapingCheckBox.Dispose ();
				ProxiesUrlScrapingCheckBox = null;
			}

			if (ProxiesWaybackMachineCheckbox != null) {
				ProxiesWaybackMachineCheckbox.Dispose ();
				ProxiesWaybackMachineCheckbox = null;
			}

			if (ReadabilityCheckBox != null) {
				ReadabilityCheckBox.Dispose ();
				ReadabilityCheckBox = null;
			}

			if (RegistrationActivateButton != null) {
				RegistrationActivateButton.Dispose ();
				RegistrationActivateButton = null;
			}

			if (RegistrationAgreeCheckbox != null) {
				RegistrationAgreeCheckbox.Dispose ();
				RegistrationAgreeCheckbox = null;
			}

			if (RegistrationAgreeLabel != null) {
				RegistrationAgreeLabel.Dispose ();
				RegistrationAgreeLabel = null;
			}

			if (RegistrationCloseButton != null) {
				RegistrationCloseButton.Dispose ();
				RegistrationCloseButton = null;
			}

			if (RegistrationEmailTextField != null) {
				RegistrationEmailTextField.Dispose ();
				RegistrationEmailTextField = null;
			}

			if (RegistrationFirstNameTextField != null) {
				RegistrationFirstNameTextField.Dispose ();
				RegistrationFirstNameTextField = null;
			}

			if (RegistrationLastNameTextField != null) {
				RegistrationLastNameTextField.Dispose ();
				RegistrationLastNameTextField = null;
			}

			if (RegistrationPanel != null) {
				RegistrationPanel.Dispose ();
				RegistrationPanel = null;
			}

			if (RegistrationPurchaseButton != null) {
				RegistrationPurchaseButton.Dispose ();
				RegistrationPurchaseButton = null;
			}

			if (RegistrationRegisterButton != null) {
				RegistrationRegisterButton.Dispose ();
				RegistrationRegisterButton = null;
			}

			if (RegistrationSerialNumberTextField != null) {
				RegistrationSerialNumberTextField.Dispose ();
				RegistrationSerialNumberTextField = null;
			}

			if (RenderTimeoutCombo != null) {
				RenderTimeoutCombo.Dispose ();
				RenderTimeoutCombo = null;
			}

			if (RetriesComboBox != null) {
				RetriesComboBox.Dispose ();
				RetriesComboBox = null;
			}

			if (ScrapeDataCheckbox != null) {
				ScrapeDataCheckbox.Dispose ();
				ScrapeDataCheckbox = null;
			}

			if (ScreenCaptureCheckbox != null) {
				ScreenCaptureCheckbox.Dispose ();
				ScreenCaptureCheckbox = null;
			}

			if (SearchAnalyticsApplyButton != null) {
				SearchAnalyticsApplyButton.Dispose ();
				SearchAnalyticsApplyButton = null;
			}

			if (SearchAnalyticsCheckbox != null) {
				SearchAnalyticsCheckbox.Dispose ();
				SearchAnalyticsCheckbox = null;
			}

			if (SearchAnalyticsCloseButton != null) {
				SearchAnalyticsCloseButton.Dispose ();
				SearchAnalyticsCloseButton = null;
			}

			if (SearchAnalyticsConnectionButton != null) {
				SearchAnalyticsConnectionButton.Dispose ();
				SearchAnalyticsConnectionButton = null;
			}

			if (SearchAnalyticsCountries != null) {
				SearchAnalyticsCountries.Dispose ();
				SearchAnalyticsCountries = null;
			}

			if (SearchAnalyticsDevices != null) {
				SearchAnalyticsDevices.Dispose ();
				SearchAnalyticsDevices = null;
			}

			if (SearchAnalyticsFromDate != null) {
				SearchAnalyticsFromDate.Dispose ();
				SearchAnalyticsFromDate = null;
			}

			if (SearchAnalyticsSettingsPanel != null) {
				SearchAnalyticsSettingsPanel.Dispose ();
				SearchAnalyticsSettingsPanel = null;
			}

			if (SearchAnalyticsSites != null) {
				SearchAnalyticsSites.Dispose ();
				SearchAnalyticsSites = null;
			}

			if (SearchAnalyticsToDate != null) {
				SearchAnalyticsToDate.Dispose ();
				SearchAnalyticsToDate = null;
			}

			if (SegmentsComboBox != null) {
				SegmentsComboBox.Dispose ();
				SegmentsComboBox = null;
			}

			if (SelectedUserAgentComboBox != null) {
				SelectedUserAgentComboBox.Dispose ();
				SelectedUserAgentComboBox = null;
			}

			if (SemRushApiKeyTextField != null) {
				SemRushApiKeyTextField.Dispose ();
				SemRushApiKeyTextField = null;
			}

			if (SemRushApplyButton != null) {
				SemRushApplyButton.Dispose ();
				SemRushApplyButton = null;
			}

			if (SemRushCancelButton != null) {
				SemRushCancelButton.Dispose ();
				SemRushCancelButton = null;
			}

			if (SemRushDatabaseCombox != null) {
				SemRushDatabaseCombox.Dispose ();
				SemRushDatabaseCombox = null;
			}

			if (SemRushPanel != null) {
				SemRushPanel.Dispose ();
				SemRushPanel = null;
			}

			if (SemRushRankCheckbox != null) {
				SemRushRankCheckbox.Dispose ();
				SemRushRankCheckbox = null;
			}

			if (SerialCloseButton != null) {
				SerialCloseButton.Dispose ();
				SerialCloseButton = null;
			}

			if (SerialCopyButton != null) {
				SerialCopyButton.Dispose ();
				SerialCopyButton = null;
			}

			if (SerialNumberToolbarItem != null) {
				SerialNumberToolbarItem.Dispose ();
				SerialNumberToolbarItem = null;
			}

			if (SerialTextField != null) {
				SerialTextField.Dispose ();
				SerialTextField = null;
			}

			if (SerilaNumberPanel != null) {
				SerilaNumberPanel.Dispose ();
				SerilaNumberPanel = null;
			}

			if (SettingsAccountsFacebookCheckBox != null) {
				SettingsAccountsFacebookCheckBox.Dispose ();
				SettingsAccountsFacebookCheckBox = null;
			}

			if (SettingsAccountsGoogleCheckBox != null) {
				SettingsAccountsGoogleCheckBox.Dispose ();
				SettingsAccountsGoogleCheckBox = null;
			}

			if (SettingsAccountsInstagramCheckBox != null) {
				SettingsAccountsInstagramCheckBox.Dispose ();
				SettingsAccountsInstagramCheckBox = null;
			}

			if (SettingsAccountsLinkedInCheckBox != null) {
				SettingsAccountsLinkedInCheckBox.Dispose ();
				SettingsAccountsLinkedInCheckBox = null;
			}

			if (SettingsAccountsPinterestCheckBox != null) {
				SettingsAccountsPinterestCheckBox.Dispose ();
				SettingsAccountsPinterestCheckBox = null;
			}

			if (SettingsAccountsTwitterCheckBox != null) {
				SettingsAccountsTwitterCheckBox.Dispose ();
				SettingsAccountsTwitterCheckBox = null;
			}

			if (SettingsAccountsYouTubeCheckBox != null) {
				SettingsAccountsYouTubeCheckBox.Dispose ();
				SettingsAccountsYouTubeCheckBox = null;
			}

			if (SettingsApplyButton != null) {
				SettingsApplyButton.Dispose ();
				SettingsApplyButton = null;
			}

			if (SettingsCloseButton != null) {
				SettingsCloseButton.Dispose ();
				SettingsCloseButton = null;
			}

			if (SettingsPanel != null) {
				SettingsPanel.Dispose ();
				SettingsPanel = null;
			}

			if (SettingsPanelTabs != null) {
				SettingsPanelTabs.Dispose ();
				SettingsPanelTabs = null;
			}

			if (SettingsSharesPinterestCheckBox != null) {
				SettingsSharesPinterestCheckBox.Dispose ();
				SettingsSharesPinterestCheckBox = null;
			}

			if (SettingsToolbarItem != null) {
				SettingsToolbarItem.Dispose ();
				SettingsToolbarItem = null;
			}

			if (SettingsUClassifyAgeCheckbox != null) {
				SettingsUClassifyAgeCheckbox.Dispose ();
				SettingsUClassifyAgeCheckbox = null;
			}

			if (SettingsUClassifyLanguageCheckbox != null) {
				SettingsUClassifyLanguageCheckbox.Dispose ();
				SettingsUClassifyLanguageCheckbox = null;
			}

			if (SettingsUClassifyMoodCheckbox != null) {
				SettingsUClassifyMoodCheckbox.Dispose ();
				SettingsUClassifyMoodCheckbox = null;
			}

			if (SettingsUClassifySentimentCheckbox != null) {
				SettingsUClassifySentimentCheckbox.Dispose ();
				SettingsUClassifySentimentCheckbox = null;
			}

			if (SettingsUClassifyTonalityCheckbox != null) {
				SettingsUClassifyTonalityCheckbox.Dispose ();
				SettingsUClassifyTonalityCheckbox = null;
			}

			if (SettingsUClassifyTopicsCheckbox != null) {
				SettingsUClassifyTopicsCheckbox.Dispose ();
				SettingsUClassifyTopicsCheckbox = null;
			}

			if (ShuttingDownLabel != null) {
				ShuttingDownLabel.Dispose ();
				ShuttingDownLabel = null;
			}

			if (ShuttingDownPanel != null) {
				ShuttingDownPanel.Dispose ();
				ShuttingDownPanel = null;
			}

			if (ShuttingDownProgressBar != null) {
				ShuttingDownProgressBar.Dispose ();
				ShuttingDownProgressBar = null;
			}

			if (SpeedCloseButton != null) {
				SpeedCloseButton.Dispose ();
				SpeedCloseButton = null;
			}

			if (SpeedComboBox != null) {
				SpeedComboBox.Dispose ();
				SpeedComboBox = null;
			}

			if (SpeedPanel != null) {
				SpeedPanel.Dispose ();
				SpeedPanel = null;
			}

			if (SpeedPanelApplyButton != null) {
				SpeedPanelApplyButton.Dispose ();
				SpeedPanelApplyButton = null;
			}

			if (SubmitBugApplyButton != null) {
				SubmitBugApplyButton.Dispose ();
				SubmitBugApplyButton = null;
			}

			if (SubmitBugCloseButton != null) {
				SubmitBugCloseButton.Dispose ();
				SubmitBugCloseButton = null;
			}

			if (SubmitBugDescriptionLabel != null) {
				SubmitBugDescriptionLabel.Dispose ();
				SubmitBugDescriptionLabel = null;
			}

			if (SubmitBugPanel != null) {
				SubmitBugPanel.Dispose ();
				SubmitBugPanel = null;
			}

			if (TextWiseCheckBox != null) {
				TextWiseCheckBox.Dispose ();
				TextWiseCheckBox = null;
			}

			if (ThreadCountLabel != null) {
				ThreadCountLabel.Dispose ();
				ThreadCountLabel = null;
			}

			if (TimeoutComboBox != null) {
				TimeoutComboBox.Dispose ();
				TimeoutComboBox = null;
			}

			if (Toolbar != null) {
				Toolbar.Dispose ();
				Toolbar = null;
			}

			if (uClassifyCheckBox != null) {
				uClassifyCheckBox.Dispose ();
				uClassifyCheckBox = null;
			}

			if (UpdateButton != null) {
				UpdateButton.Dispose ();
				UpdateButton = null;
			}

			if (UpdateCustomView != null) {
				UpdateCustomView.Dispose ();
				UpdateCustomView = null;
			}

			if (UpdatePanel != null) {
				UpdatePanel.Dispose ();
				UpdatePanel = null;
			}

			if (UpdateWebView != null) {
				UpdateWebView.Dispose ();
				UpdateWebView = null;
			}

			if (UrlAhrefsCheckBox != null) {
				UrlAhrefsCheckBox.Dispose ();
				UrlAhrefsCheckBox = null;
			}

			if (UrlCheckCopyscape != null) {
				UrlCheckCopyscape.Dispose ();
				UrlCheckCopyscape = null;
			}

			if (URLCountLabel != null) {
				URLCountLabel.Dispose ();
				URLCountLabel = null;
			}

			if (UrlDataArray != null) {
				UrlDataArray.Dispose ();
				UrlDataArray = null;
			}

			if (UrlHarvestEmailsCheckBox != null) {
				UrlHarvestEmailsCheckBox.Dispose ();
				UrlHarvestEmailsCheckBox = null;
			}

			if (UrlIndexedCheckbox != null) {
				UrlIndexedCheckbox.Dispose ();
				UrlIndexedCheckbox = null;
			}

			if (UrlMajesticCheckBox != null) {
				UrlMajesticCheckBox.Dispose ();
				UrlMajesticCheckBox = null;
			}

			if (UrlMozCheckBox != null) {
				UrlMozCheckBox.Dispose ();
				UrlMozCheckBox = null;
			}

			if (UrlMozscapeCheckBox != null) {
				UrlMozscapeCheckBox.Dispose ();
				UrlMozscapeCheckBox = null;
			}

			if (UrlSocialAccountsCheckbox != null) {
				UrlSocialAccountsCheckbox.Dispose ();
				UrlSocialAccountsCheckbox = null;
			}

			if (UrlSocialSharesCheckBox != null) {
				UrlSocialSharesCheckBox.Dispose ();
				UrlSocialSharesCheckBox = null;
			}

			if (UrlTableHeader != null) {
				UrlTableHeader.Dispose ();
				UrlTableHeader = null;
			}

			if (UrlTableView != null) {
				UrlTableView.Dispose ();
				UrlTableView = null;
			}

			if (UrlToCheckTextField != null) {
				UrlToCheckTextField.Dispose ();
				UrlToCheckTextField = null;
			}

			if (UserGuideToolbarItem != null) {
				UserGuideToolbarItem.Dispose ();
				UserGuideToolbarItem = null;
			}

			if (WaybackMachineCheckbox != null) {
				WaybackMachineCheckbox.Dispose ();
				WaybackMachineCheckbox = null;
			}

			if (WhitelistButton != null) {
				WhitelistButton.Dispose ();
				WhitelistButton = null;
			}
		}
	}
}
