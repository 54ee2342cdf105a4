/*
 * Shows update notes as HTML in a modal window, with one button that launches the update target
 * and one that dismisses the window. The HTML and the target are passed to the controller's
 * constructor and used in AwakeFromNib, which loads the notes and wires both buttons. Either
 * button ends in CloseModal, which hides and closes the window and clears Running. A nested policy
 * delegate hands clicked links to the system, blocks form and history navigation, and lets reloads
 * and other loads through.
 */
using System;
using System.Diagnostics;
using Foundation;
using AppKit;
using WebKit;

namespace AltaRio
{
	#region Version window controller

	[Register ("VersionUpdateWindow")]
	public class VersionUpdateWindow : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public VersionUpdateWindow (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public VersionUpdateWindow (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}

		#endregion
	}

	[Register ("VersionUpdateWindowController")]
	public class VersionUpdateWindowController : NSWindowController
	{
		/// <summary>
		/// Starts true, and CloseModal is the only place that sets it false, so it stays true until
		/// one of the buttons has been clicked.
		/// </summary>
		private Boolean running = true;

		public Boolean Running
		{
			get { return running;  }
			private set { running = value; }
		}

		#region Constructors

		// Called when created from unmanaged code
		public VersionUpdateWindowController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public VersionUpdateWindowController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		/// <summary>
		/// The window comes from the VersionUpdateWindow XIB; AwakeFromNib reads both fields, so
		/// they must be set before that window loads.
		/// </summary>
		public VersionUpdateWindowController (string html, string updateUrl) : base ("VersionUpdateWindow")
		{
			_html = html;
			_updateUrl = updateUrl;

			Initialize ();
		}

		// Shared initialization code
		 void Initialize ()
		{
		}

		#endregion

		#region Altario web policy delegate

		class AltaRioWebPolicyDelegate : WebPolicyDelegate 
		{
			public override void DecidePolicyForNavigation (WebView webView, 
				NSDictionary actionInformation, 
				NSUrlRequest request, 
				WebFrame frame, 
				NSObject decisionToken)
			{
				// The navigation type arrives boxed as an NSNumber in the action dictionary; its
				// Int32 value is cast to the enum.
				var actionType = (WebNavigationType)((NSNumber)actionInformation [WebPolicyDelegate.WebActionNavigationTypeKey]).Int32Value;
				switch (actionType)
				{
					case WebNavigationType.FormSubmitted:
					case WebNavigationType.BackForward:
					case WebNavigationType.FormResubmitted:
        				WebPolicyDelegate.DecideIgnore(decisionToken); 						
						break;
					case WebNavigationType.LinkClicked:
						// The clicked link opens in the system's default handler, and is then
						// ignored so the web view keeps showing the notes.
						var url = actionInformation [WebPolicyDelegate.WebActionOriginalUrlKey] as NSUrl;
						NSWorkspace.SharedWorkspace.OpenUrl (url);
        				WebPolicyDelegate.DecideIgnore(decisionToken); 						
						break;					
					case WebNavigationType.Reload:
					case WebNavigationType.Other:
        				// Other covers programmatic loads such as LoadHtmlString, so ignoring it
        				// here would stop the notes from showing.
        				WebPolicyDelegate.DecideUse(decisionToken); 						
						break;
				}
			}
		}

		#endregion

		private string _html;
		private string _updateUrl;

		#region View lifecycle

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Set delegate to get actions on href clicks
			UpdateWebView.PolicyDelegate = new AltaRioWebPolicyDelegate ();
			// Relative links in the HTML resolve against this base URL.
			UpdateWebView.MainFrame.LoadHtmlString (_html, new NSUrl ("http://updates.example"));

			// Download updates click
			UpdateButton.Activated += (object sender, EventArgs e) => {
				// Disposing the Process only frees its handle; the started program keeps running
				// after the modal closes.
				using (Process p = new Process ())
				{
					p.StartInfo.FileName = _updateUrl;
					p.Start ();
				}
				CloseModal (this);
			};

			// Close dialog
			CloseButton.Activated += (object sender, EventArgs e) => {
				CloseModal (this);
			};
		}

		void CloseModal (NSObject sender)
		{
			// OrderOut hides the window first, Close then closes it, and Running is cleared last.
			this.Window.OrderOut (sender);
			this.Window.Close ();

			Running = false;
		}

		#endregion

		//strongly typed window accessor
		public new VersionUpdateWindow Window
		{
			get
			{
				return (VersionUpdateWindow)base.Window;
			}
		}

		#region Outlets

		[Outlet]
		NSButton CloseButton { get; set; }

		[Outlet]
		NSButton UpdateButton { get; set; }

		[Outlet]
		WebView UpdateWebView { get; set; }

		/// <summary>
		/// Each outlet is disposed at most once and then nulled, so a repeated call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (UpdateButton != null) {
				UpdateButton.Dispose ();
				UpdateButton = null;
			}

			if (UpdateWebView != null) {
				UpdateWebView.Dispose ();
				UpdateWebView = null;
			}

			if (CloseButton != null) {
				CloseButton.Dispose ();
				CloseButton = null;
			}
		}

		#endregion
	}

	#endregion
}
