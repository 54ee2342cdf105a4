/*
 * Runs a profiling session from the dashboard window. Process copies the imported URLs, asks the
 * user to confirm when the license limit or an intrusive high-connection setup applies, and picks
 * a save path. It then builds collector settings, wires the collector's events to this controller
 * and starts the work on a background task while a progress sheet is shown. Started, UpdateStatus
 * and Finished are event handlers that may run off the main thread, so they marshal UI changes
 * through InvokeOnMainThread. They share the _finished flag under _locker, which stops later
 * status messages from overwriting the final one. The remaining methods sync license state, saved
 * settings and service labels into the window's controls.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using LumenWorks.Framework.IO.Csv;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AltaRio.Core;
using AltaRio.Core.FileBuilder;
using AltaRio.Core.Google;
using AltaRio.Core.LinkAnaylzer;
using AltaRio.Core.Licensing;
using AltaRio.Core.User;
using AltaRio.Core.Utilities;
using CaldeLix.Mac;

namespace AltaRio
{
	public partial class DashboardWindowController : NSWindowController
	{
		/// <summary>
		/// Raised by the collector, possibly from worker threads. The flag is read under the lock,
		/// but the UI update is queued outside it, so a message that passes the check just before
		/// Finished sets the flag can still be shown.
		/// </summary>
		private void UpdateStatus(string message, decimal percentage)
		{
			// Once a run has been cancelled or finished, later progress messages are dropped, so
			// the final text set by Finished stays on screen.
			lock (_locker)
			{
				// Do nothing if we're cancelled/finished
				if (_finished)
				{
					return;
				}
			}

			this.InvokeOnMainThread(() =>
			{
				ProgressCurrentProgressIndicator.DoubleValue = (double)percentage;
				this.ProgressCurrentLabel.StringValue = message;
			});
		}

		/// <summary>
		/// Entry point for a profiling run, called on the main thread because it shows modal alerts
		/// and a save panel. Any "No" or cancel returns before settings or the collector are
		/// touched, so the previous run's objects remain in place.
		/// </summary>
		public void Process()
		{
			lock (_locker)
			{
				// Cleared before any dialog so that a new run's progress messages are shown again
				// after an earlier run set the flag.
				_finished = false;
			}

			var urls = new List<string>();
			foreach (var url in _data.Urls)
			{
				urls.Add(url);
			}

			// _urls and the local urls refer to the same list, which is later passed to both the
			// collector and the file builder.
			_urls = urls;

			int maxImportSize = licensingHelper.MaximumUrls();

			// Only warns. The full list still goes to the collector below, and the message tells
			// the user that only maxImportSize URLs will be processed.
			if (_urls.Count > maxImportSize)
			{
				using (var alert = new NSAlert())
				{
					alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
					alert.AlertStyle = NSAlertStyle.Critical;
					alert.MessageText = "URL Import Limitation";
					alert.InformativeText = $"You have imported {_urls.Count.ToString()}, which is more URLs that your license will allow. You can continue, but only {maxImportSize.ToString()} will be profiled. Would you like to continue?";
					alert.AddButton("Yes");
					alert.AddButton("No");

					var result = alert.RunModal();

					// 1000 is the first button ("Yes"). Any other response, including "No", aborts
					// the run.
					if (result != 1000)
					{			
						return;
					}						
				}
			}

			// A non-empty link-analysis domain field turns on the backlink checks and counts as an
			// intrusive feature in the thread warning below.
			var equityIsSet = !string.IsNullOrEmpty(UrlToCheckTextField.StringValue);

			if (UserSettings.OverrideThreadCount)
			{
				// The warning appears only when three things are all true: the user overrides the
				// thread count, at least one of these heavy features is on, and more than 10
				// threads are set. For example, 12 threads with only readability enabled shows the
				// dialog listing "- Readability statistics".
				if (
					UserSettings.UrlTextAnalysis ||
					equityIsSet ||
					UserSettings.ScrapeData ||
					UserSettings.DomainCheckSocialNetworks ||
					UserSettings.UrlCheckSocialNetworks ||
					UserSettings.DomainCheckEmailAddresses ||
					UserSettings.UrlCheckEmailAddresses)
				{
					if (UserSettings.Threads > 10)
					{
						var socialNetworks = UserSettings.DomainCheckSocialNetworks || UserSettings.UrlCheckSocialNetworks;
						var emailAddresses = UserSettings.DomainCheckEmailAddresses || UserSettings.UrlCheckEmailAddresses;

						var builder = new StringBuilder();
						if (equityIsSet)
						{
							builder.Append("- Link analysis" + Environment.NewLine);
						}
						if (UserSettings.UrlTextAnalysis)
						{
							builder.Append("- Readability statistics" + Environment.NewLine);
						}
						if (UserSettings.ScrapeData)
						{
							builder.Append("- Custom web scraper" + Environment.NewLine);
						}
						if (socialNetworks)
						{
							builder.Append("- Scrape social network links" + Environment.NewLine);
						}
						if (emailAddresses)
						{
							builder.Append("- Harvesting email address" + Environment.NewLine);
						}

						var warningText = "You've selected: " + Environment.NewLine + Environment.NewLine + builder.ToString() + Environment.NewLine
							+ "Unfortunately these are very intrusive and could cause AltaRio to DDoS the site/s you're profiling. These are also very memory and CPU intensive, and will slow your computer down. " + Environment.NewLine + Environment.NewLine
							+ "The recommended speed is no more than 10 connections. Would you like to carry on?";

						using (var alert = new NSAlert())
						{
							alert.Icon = NSImage.ImageNamed("osx-on-fire.png");
							alert.MessageText = "WARNING: Too many connections";
							alert.InformativeText = warningText;
							alert.AddButton("Yes");
							alert.AddButton("No");

							var result = alert.RunModal();

							// 1001 is the second button ("No"). Any other result continues with
							// the high thread count.
							if (result == 1001)
							{
								return;		
							}
						}						
					}
				}
			}

			var fileName = "altario_results_" + DateTime.Now.ToString("yyMMddHmmss") + ".xlsx";

			var savePanel = new NSSavePanel();
			savePanel.AllowedFileTypes = new string[] { "xlsx" };
			savePanel.AllowsOtherFileTypes = false;
			savePanel.NameFieldStringValue = fileName;

			// A response of 0 means the panel was cancelled. A missing or empty path is treated
			// the same way, so nothing below runs without a destination file.
			if (
				(savePanel.RunModal() == 0)
				|| savePanel.Url == null
				|| string.IsNullOrEmpty(savePanel.Url.Path))
			{			
				return;
			}

			// Must run before _dataCollectorSettings is written below, because it replaces that
			// object entirely.
			CreateSettings(_urls.Count);

			_savePath = FileBuilderHelper.MakeFileSafe(savePanel.Url.Path);
			_dataCollectorSettings.SaveFilePath = _savePath;

			if (equityIsSet)
			{
				var domain = UrlToCheckTextField.StringValue.Trim().ToLower();
				if (!domain.StartsWith("http://") && !domain.StartsWith("https://"))
				{
					domain = $"http://{domain}";
				}

				Uri outUri;
				if (Uri.TryCreate(domain, UriKind.Absolute, out outUri))
				{
					_dataCollectorSettings.BacklinkCheckerDomain = outUri.Host;
				}
				else
				{
					_dataCollectorSettings.BacklinkCheckerDomain = domain;
				}

				// The three anchor term lists are loaded only when link analysis is on, so they
				// stay unset otherwise.
				_dataCollectorSettings.BrandedAnchors = BrandedTermClient.Load().ToList();
				_dataCollectorSettings.UnnaturalAnchors = MoneyTermsClient.Load().ToList();
				_dataCollectorSettings.GenericAnchors = GenericTermClient.Load().ToList();
			}

			_dataCollectorSettings.AhrefsMode = this.UserSettings.AhrefsMode;
			_dataCollectorSettings.AhrefsScheme = this.UserSettings.AhrefsScheme;
			_dataCollectorSettings.ScreenCaptureRenderTimeout = UserSettings.ScreenCaptureTimeout;

			_dataCollectorSettings.ContentXPath = ElementXPathTextField.StringValue;

			_dataCollectorSettings.UseChrome = this.UserSettings.UseChrome;
			_dataCollectorSettings.RenderingTimeout = this.UserSettings.RenderingTimeout;

			// A new collector is created for each run, and the handlers are attached before
			// Process starts so that no early event is missed.
			_dataCollector = new DataCollector(_dataCollectorSettings);
			_dataCollector.Finished += this.Finished;
			_dataCollector.Started += this.Started;
			_dataCollector.UpdateProgress += this.UpdateStatus;
			_dataCollector.UpdateCurrentProgress += this.UpdateCurrentProgress;

			// These controls are assigned more than once in a row. Only the last value given to
			// each one before the sheet opens is shown.
			ProgressCurrentProgressIndicator.DoubleValue = 0;
			ProgressCurrentLabel.StringValue = "Initializing";

			ProgressOverallProgessIndicator.DoubleValue = 0;
			ProgressCurrentHeaderLabel.StringValue = "Validating settings";

			ProgressCurrentProgressIndicator.DoubleValue = 0;
			ProgressCurrentLabel.StringValue = "Loading URL List";

			ProgressOverallProgessIndicator.DoubleValue = 0;
			ProgressCurrentHeaderLabel.StringValue = "Initializing";

			ProgressCancelButton.Title = "Cancel";

			ProgressCurrentProgressIndicator.MaxValue = 100;
			ProgressCurrentProgressIndicator.MinValue = 0;
			ProgressCurrentProgressIndicator.DoubleValue = 0;
			ProgressCurrentProgressIndicator.StartAnimation(this);
			ProgressCurrentProgressIndicator.UsesThreadedAnimation = true;
			ProgressCurrentProgressIndicator.ControlTint = NSControlTint.Graphite;

			ProgressOverallProgessIndicator.MaxValue = 100;
			ProgressOverallProgessIndicator.MinValue = 0;
			ProgressOverallProgessIndicator.DoubleValue = 0;
			ProgressOverallProgessIndicator.StartAnimation(this);
			ProgressOverallProgessIndicator.UsesThreadedAnimation = true;

			// Pause and Skip stay hidden until the collector raises Started. OpenFileButton serves
			// as "Skip" during a run and as "Open File" after it.
			OpenFileButton.Hidden = true;
			PauseButton.Hidden = true;
			OpenFileButton.Title = "Skip";

			// Start time for the elapsed-time text built in Finished.
			_start = DateTime.Now;

			// The collector runs off the main thread. The one-second sleep delays it while
			// OpenSheet below runs on the calling thread.
			Task.Factory.StartNew(() =>
			{
				Thread.Sleep(1000);

				_dataCollector.Process(urls);
			}).ContinueWith((faultedTask) =>
			{
				faultedTask.Exception.Flatten().Handle((ex) =>
				{
					ErrorReportingClient.SendError(ex, licensingHelper.License, null, null);

					this.WarningAlert("Error", ex.Message);

					this.CloseSheet();					
					return true;
				});
			}, TaskContinuationOptions.OnlyOnFaulted);

			OpenSheet(ProgressPanel);
		}

		/// <summary>
		/// Builds the settings on a pool task but blocks until it completes, so Process can use
		/// _dataCollectorSettings right after. If the task fails, WaitAll throws an
		/// AggregateException to the caller.
		/// </summary>
		private void CreateSettings(int urlCount)
		{
			var createSettingsTask = Task.Run(() =>
			{
				_dataCollectorSettings = licensingHelper.CreateSettings(_userSettings, urlCount);
			});

			Task.WaitAll(createSettingsTask);
		}

		/// <summary>
		/// Shows the Pause and Skip buttons once the collector reports that work has begun.
		/// </summary>
		private void Started()
		{
			this.InvokeOnMainThread(() =>
			 {
				 PauseButton.Hidden = false;
				 OpenFileButton.Hidden = false;
			 });
		}

		/// <summary>
		/// An empty or null result is treated as a cancellation: no file is written and the Cancel
		/// button turns into "Close".
		/// </summary>
		private void Finished(IList<Domain> domains)
		{
			if (domains == null || domains.Count == 0)
			{
				// Both status updates come before _finished is set, because UpdateStatus ignores
				// calls once the flag is true.
				this.UpdateStatus("Cancelled", 100);
				this.UpdateCurrentProgress("Cancelled", 100);

				lock (_locker)
				{
					_finished = true;
				}

				this.InvokeOnMainThread(() =>
				{
					PauseButton.Hidden = true;
					ProgressCancelButton.Enabled = true;
					ProgressCancelButton.Title = "Close";
				});

				return;
			}

			// The results workbook is written at the path chosen in Process.
			_dataCollector.BuildAndSaveFile(_savePath, _urls, _screamingFrogFile);

			var elapsedText = string.Empty;
			// The text is built from the span's components. For example, 1:05:03 gives "1 hours 5
			// minutes 3 seconds", and 0:00:42 gives "42 seconds", because the hours and minutes
			// parts are skipped when they are zero.
			var timeTaken = DateTime.Now - _start;

			if (timeTaken.Hours > 0)
			{
				elapsedText = elapsedText + timeTaken.Hours + " hours ";
			}

			if (timeTaken.Minutes > 0)
			{
				elapsedText = elapsedText + timeTaken.Minutes + " minutes ";
			}

			elapsedText = elapsedText + timeTaken.Seconds + " seconds";

			this.UpdateStatus("Your profiling session has finished taking " + elapsedText + ".", 100);
			this.UpdateCurrentProgress("Finished", 100);

			lock (_locker)
			{
				_finished = true;
			}
			// Draws the user's attention, plays a sound, turns the buttons into Close and Open
			// File, and brings a minimised window back to the front.
			this.InvokeOnMainThread(() =>
			 {
				 NSApp.RequestUserAttention(NSRequestUserAttentionType.CriticalRequest);

				 using (var player = NSSound.FromName("Purr"))
				 {
					 player.Play();
				 }

				 ProgressCancelButton.Enabled = true;
				 ProgressCancelButton.Title = "Close";
				 OpenFileButton.Title = "Open File";
				 PauseButton.Hidden = true;
				 OpenFileButton.Hidden = false;

				 if (Window.IsMiniaturized)
				 {
					 Window.MakeKeyAndOrderFront(this);
				 }
			 });
		}

		/// <summary>
		/// Requires Process to have created _dataCollector first. Before then the field has no
		/// collector to cancel.
		/// </summary>
		private void Cancel()
		{
			_dataCollector.Cancel();
		}

		/// <summary>
		/// Applies the current license to the connection slider, the window title and the enabled
		/// state of menus and controls.
		/// </summary>
		private void ResyncLicenseControls()
		{
			var canAccessFeatures = licensingHelper.AllowUi();

			this.MaximumConnectionsSlider.MaxValue = (double)licensingHelper.MaximumConnections();

			var version = Assembly.GetAssembly(typeof(AltaRio.Core.Licensing.License)).GetName().Version;

			if (canAccessFeatures)
			{
				var licenseType = licensingHelper.License.LicenseType.ToString();

				if (licensingHelper.License.IsTrial)
				{
					Window.Title = $"AltaRio v{version.Major.ToString()}.{version.Minor.ToString()} | Trial expires on {licensingHelper.License.Expires}";
				}
				else
				{
					Window.Title = $"AltaRio v{version.Major.ToString()}.{version.Minor.ToString()} | {licenseType} License for {licensingHelper.License.Name}";					
				}							
			}
			else
			{
				Window.Title = $"AltaRio v{version} | {licensingHelper.License.Name}";
			}

			EnableOrDisableMenuItems(canAccessFeatures, licensingHelper.License.IsTrial);
			EnableOrDisableControls(canAccessFeatures);
		}

		/// <summary>
		/// Loads the saved settings and applies ResetDefaults before copying each flag onto its
		/// checkbox, so the boxes reflect the values after the reset.
		/// </summary>
		private void LoadSettings()
		{
			_userSettings = UserSettings.Load();
			_userSettings.ResetDefaults();

			this.ScreenCaptureCheckbox.Checked(_userSettings.ScreenCapture);
			this.BingLinksCheckbox.Checked(_userSettings.BingOutLinkStats);
			this.MalwareCheckbox.Checked(_userSettings.CheckMalware);
			this.WaybackMachineCheckbox.Checked(_userSettings.CheckArchive);
			this.DomainAhrefsCheckBox.Checked(_userSettings.CheckDomainAhrefs);
			this.DomainAlexaCheckBox.Checked(_userSettings.CheckAlexa);
			this.DomainHarvestEmailsCheckBox.Checked(_userSettings.DomainCheckEmailAddresses);
			this.DomainIpAddressCheckBox.Checked(_userSettings.IpAddress);
			this.DomainSiteTypeCheckBox.Checked(_userSettings.SiteType);
			this.DomainSocialAccountsCheckBox.Checked(_userSettings.DomainCheckSocialNetworks);
			this.UrlSocialAccountsCheckbox.Checked(_userSettings.UrlCheckSocialNetworks);
			this.DomainSocialSharesCheckBox.Checked(_userSettings.DomainCheckSocialMetrics);
			this.DomainWhoisCheckBox.Checked(_userSettings.Whois);
			this.DomainWhoisEmailsCheckBox.Checked(_userSettings.WhoisEmails);
			this.DomainMajesticCheckBox.Checked(_userSettings.DomainCheckMajesticSeo);
			this.DomainMozCheckBox.Checked(_userSettings.DomainCheckMozscape);
			this.uClassifyCheckBox.Checked(_userSettings.CheckUClassify);
			this.DuplicateContentCheckbox.Checked(_userSettings.CheckDuplicateContent);
			this.ScrapeDataCheckbox.Checked(_userSettings.ScrapeData);
			this.UrlCheckCopyscape.Checked(_userSettings.CheckCopyscape);
			this.UrlAhrefsCheckBox.Checked(_userSettings.CheckUrlAhrefs);
			this.PageSpeedDesktopPerformance.Checked(_userSettings.CheckDesktopPageSpeed);
			this.PageSpeedMobilePerformance.Checked(_userSettings.CheckMobilePageSpeed);
			this.MobileFriendlyCheckbox.Checked(_userSettings.CheckMobileFriendly);
			this.UrlHarvestEmailsCheckBox.Checked(_userSettings.UrlCheckEmailAddresses);
			this.UrlMajesticCheckBox.Checked(_userSettings.UrlCheckMajesticSeo);
			this.UrlMozscapeCheckBox.Checked(_userSettings.UrlCheckMozscape);
			this.UrlSocialSharesCheckBox.Checked(_userSettings.UrlCheckSocialMetrics);
			this.HttpStatusCheckBox.Checked(_userSettings.UrlCheckHttpStatus);
			this.DomainIndexedCheckbox.Checked(_userSettings.DomainCheckGoogleIndex);
			this.UrlIndexedCheckbox.Checked(_userSettings.UrlCheckGoogleIndex);
			this.CheckRobotsCheckBox.Checked(_userSettings.CheckRobotsFile);
			this.ReadabilityCheckBox.Checked(_userSettings.UrlTextAnalysis);

			// Updates the service checkbox titles to match the stored credentials.
			ResyncMajestic();
			ResyncMoz();
		}

		/// <summary>
		/// Maps the combo box position to a segment, which depends on the order of items in the
		/// box. Index 0 and any index outside 1–13 give None. For example, index 2 returns Organic.
		/// </summary>
		private GaSegments GetGaSegment()
		{
			switch (SegmentsComboBox.SelectedIndex)
			{
				case 1:
					return GaSegments.Paid;
				case 2:
					return GaSegments.Organic;
				case 3:
					return GaSegments.Direct;
				case 4:
					return GaSegments.Referral;
				case 5:
					return GaSegments.Mobile;
				case 6:
					return GaSegments.Desktop;
				case 7:
					return GaSegments.Tablet;
				case 8:
					return GaSegments.Male;
				case 9:
					return GaSegments.Female;
				case 10:
					return GaSegments.AllNames;
				case 11:
					return GaSegments.OrganicPaidConvertingHeavy;
				case 12:
					return GaSegments.MobileOrganic;
				case 13:
					return GaSegments.Goal4ConversionAvg;
			}

			return GaSegments.None;
		}

		private void ResyncMajestic()
		{
			// A stored access token switches both checkbox labels from Free to Paid.
			if (string.IsNullOrEmpty(this.UserSettings.MajesticSEOAccessToken))
			{
				this.DomainMajesticCheckBox.Title = "Majestic [Free]";
				this.UrlMajesticCheckBox.Title = "Majestic [Free]";
			}
			else
			{
				this.DomainMajesticCheckBox.Title = "Majestic [Paid]";
				this.UrlMajesticCheckBox.Title = "Majestic [Paid]";
			}
		}

		private void ResyncMoz()
		{
			// Both the access id and the secret key must be present. If either is empty, the
			// labels fall back to the Free text.
			if (string.IsNullOrEmpty(this.UserSettings.MozscapeAccessId) || string.IsNullOrEmpty(this.UserSettings.MozscapeSecretKey))
			{
				DomainMozCheckBox.Title = "Moz [Free]";
				UrlMozscapeCheckBox.Title = "Moz [Free]";
			}
			else
			{
				DomainMozCheckBox.Title = "Moz";
				UrlMozscapeCheckBox.Title = "Moz";
			}
		}
	}
}
