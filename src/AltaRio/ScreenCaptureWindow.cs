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
	[Register ("ScreenCaptureWindow")]
	public partial class ScreenCaptureWindow : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public ScreenCaptureWindow (IntPtr handle) : base (handle)
		{
			// Both constructors route through Initialize so setup added there runs however the
			// window is created.
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ScreenCaptureWindow (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion
	}
}
