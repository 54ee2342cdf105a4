using AppKit;
using Foundation;
using System.CodeDom.Compiler;

namespace AltaRio
{
	partial class AppDelegate
	{
		[Outlet]
		AppKit.NSMenuItem AccountsMenuItem { get; set; }

		[Outlet]
		AppKit.NSMenuItem DeactivateMenuItem { get; set; }

		[Outlet]
		AppKit.NSMenuItem EnterLicenseMenuItem { get; set; }

		[Outlet]
		AppKit.NSMenu LicenseMenuItem { get; set; }

		[Outlet]
		AppKit.NSMenuItem ProxiesMenuItem { get; set; }

		[Outlet]
		AppKit.NSMenuItem PurchaseMenuItem { get; set; }

		[Outlet]
		AppKit.NSMenuItem QuitMenuItem { get; set; }

		[Outlet]
		AppKit.NSMenu SettingsMenuItem { get; set; }

		[Outlet]
		AppKit.NSMenuItem SpeedMenuItem { get; set; }

		[Outlet]
		AppKit.NSMenuItem SubmitBugMenuItem { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (SubmitBugMenuItem != null) {
				SubmitBugMenuItem.Dispose ();
				SubmitBugMenuItem = null;
			}

			if (AccountsMenuItem != null) {
				AccountsMenuItem.Dispose ();
				AccountsMenuItem = null;
			}

			if (DeactivateMenuItem != null) {
				DeactivateMenuItem.Dispose ();
				DeactivateMenuItem = null;
			}

			if (EnterLicenseMenuItem != null) {
				EnterLicenseMenuItem.Dispose ();
				EnterLicenseMenuItem = null;
			}

			if (LicenseMenuItem != null) {
				LicenseMenuItem.Dispose ();
				LicenseMenuItem = null;
			}

			if (ProxiesMenuItem != null) {
				ProxiesMenuItem.Dispose ();
				ProxiesMenuItem = null;
			}

			if (PurchaseMenuItem != null) {
				PurchaseMenuItem.Dispose ();
				PurchaseMenuItem = null;
			}

			if (QuitMenuItem != null) {
				QuitMenuItem.Dispose ();
				QuitMenuItem = null;
			}

			if (SettingsMenuItem != null) {
				SettingsMenuItem.Dispose ();
				SettingsMenuItem = null;
			}

			if (SpeedMenuItem != null) {
				SpeedMenuItem.Dispose ();
				SpeedMenuItem = null;
			}
		}
	}
}
