/*
 * Drives a window of screen capture options. AwakeFromNib fills the controls from stored
 * UserSettings. Apply saves the control values with capture enabled, while Close turns capture
 * off; both then close the window and stop the modal session. Each button handler loads settings
 * anew, so it writes over the stored state rather than over the copy Bind read. The eight
 * resolution checkboxes map one-to-one to ScreenResolution entries in the saved resolution list.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using AltaRio;
using Newtonsoft.Json.Linq;
using AltaRio.Core.Scrapers;
using AltaRio.Core.User;
using CaldeLix.Mac;

namespace AltaRio
{
	[Register ("ScreenCaptureWindowController")]
	public partial class ScreenCaptureWindowController : NSWindowController
	{
		#region Constructors

		// Called when created from unmanaged code
		public ScreenCaptureWindowController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ScreenCaptureWindowController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public ScreenCaptureWindowController () : base ("ScreenCaptureWindow")
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		//strongly typed window accessor
		public new ScreenCaptureWindow Window {
			get {
				// Casts the window loaded from the nib; if the nib supplies a window of another
				// type, an InvalidCastException results.
				return (ScreenCaptureWindow)base.Window;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			this.Bind ();

			this.CloseButton.Activated += (sender, e) => 
			{
				// Closing loads the settings, clears only the ScreenCapture flag and saves, so any
				// edits made to the controls are discarded.
				UserSettings settings = UserSettings.Load ();
				settings.ScreenCapture = false;
				UserSettings.Save (settings);

				this.CloseWindow ();
			};

			this.ApplyButton.Activated += (sender, e) => 
			{
				// Save sets ScreenCapture to true, so applying always enables capture.
				this.Save ();	
				this.CloseWindow ();
			};
		}

		void Bind ()
		{
			UserSettings settings = UserSettings.Load ();
			// An empty resolution list is replaced with the defaults and saved, so the First
			// lookups below find their entries.
			if (settings.ScreenCaptureResolutions.Count == 0) {
				settings.ScreenCaptureResolutions = ScreenCaptureResolution.CreateDefaultResolutions ();
				UserSettings.Save (settings);
			}

			// Fills the timeout combo with the values 1 through 30, then selects the stored
			// timeout among them.
			for (int i = 1; i <= 30; i++) {
				ScreenCaptureRenderTimeoutCombo.Add (NSObject.FromObject (i));
			}

			ScreenCaptureRenderTimeoutCombo.Select (NSObject.FromObject (settings.ScreenCaptureTimeout));
			// Non-editable, so the value read back in Save comes from the list items.
			ScreenCaptureRenderTimeoutCombo.Editable = false;

			// Each First call throws InvalidOperationException if the list lacks that
			// ScreenResolution, so all eight kinds must be present.
			this.DesktopCheckbox.Checked (settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.Desktop).Active);
			this.LaptopCheckbox.Checked (settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.Laptop).Active);
			this.LargeTableLandscapeCheckbox.Checked (settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.LargeTabletLandscape).Active);
			this.SmallTabletLandscapeCheckbox.Checked (settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.SmallTabletLandscape).Active);
			this.LargeTabletPortraitCheckbox.Checked (settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.LargeTabletPortrait).Active);
			this.SmallTabletPortraitCheckbox.Checked (settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.SmallTabletPortrait).Active);
			this.PhoneLandscapeCheckbox.Checked (settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.PhoneLandscape).Active);
			this.PhonePortraitCheckbox.Checked (settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.PhonePortrait).Active); 
			this.CaptureEntirePageCheckbox.Checked (settings.ScreenCaptureEntirePage);
			this.CreateSeparateDomainFolderCheckbox.Checked (settings.ScreenCaptureDirectoryPerDomain);
			this.CreateSeparateUrlFolderCheckbox.Checked (settings.ScreenCaptureDirectoryPerUrl);
		}

		void Save () 
		{
			// Reloads settings rather than reusing Bind's copy, then overwrites only the fields
			// this window shows.
			UserSettings settings = UserSettings.Load ();
			settings.ScreenCaptureEntirePage = this.CaptureEntirePageCheckbox.IsChecked ();
			settings.ScreenCaptureDirectoryPerDomain = this.CreateSeparateDomainFolderCheckbox.IsChecked ();
			settings.ScreenCaptureDirectoryPerUrl = this.CreateSeparateUrlFolderCheckbox.IsChecked ();
			// Each checkbox sets Active on the matching resolution entry in place; the list itself
			// is not rebuilt.
			settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.Desktop).Active = this.DesktopCheckbox.IsChecked ();
			settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.Laptop).Active = this.LaptopCheckbox.IsChecked ();
			settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.LargeTabletLandscape).Active = this.LargeTableLandscapeCheckbox.IsChecked ();
			settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.SmallTabletLandscape).Active = this.SmallTabletLandscapeCheckbox.IsChecked ();
			settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.LargeTabletPortrait).Active = this.LargeTabletPortraitCheckbox.IsChecked () ;
			settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.SmallTabletPortrait).Active = this.SmallTabletPortraitCheckbox.IsChecked () ;
			settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.PhoneLandscape).Active = this.PhoneLandscapeCheckbox.IsChecked () ;
			settings.ScreenCaptureResolutions.First (resolution => resolution.ScreenResolution == ScreenResolution.PhonePortrait).Active = this.PhonePortraitCheckbox.IsChecked () ;
			
			// The selected item is converted through its string form: item 5 gives "5" and then 5.
			settings.ScreenCaptureTimeout = Convert.ToInt32 (this.ScreenCaptureRenderTimeoutCombo.SelectedValue.ToString ());

			settings.ScreenCapture = true;
			UserSettings.Save (settings);
		}

		void CloseWindow () 
		{
			this.Close ();
			// StopModal ends the application's current modal run loop after the window is closed.
			NSApplication.SharedApplication.StopModal ();
		}
	}
}
