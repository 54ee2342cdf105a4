using System;
using Foundation;
using AppKit;

namespace AltaRio
{
	#region Scraper window controller

	/// <summary>
	/// The name registered with the Objective-C runtime must match the class named in the XIB.
	/// </summary>
	[Register ("CustomScraperWindow")]
	public class CustomScraperWindow : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public CustomScraperWindow (IntPtr handle) : base (handle)
		{
			// Both constructors funnel into Initialize so XIB loading and native creation set up
			// the same way.
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public CustomScraperWindow (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		private void Initialize ()
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}

		#endregion
	}

	#endregion
}
