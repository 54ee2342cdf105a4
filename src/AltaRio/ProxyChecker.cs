using System;
using System.Linq;
using Foundation;
using AppKit;
using AltaRio;
using Newtonsoft.Json.Linq;
using CaldeLix.Mac;
using AltaRio.Core;
using AltaRio.Core.Scrapers;

namespace AltaRio
{
	[Register ("ProxyChecker")]
	public partial class ProxyChecker : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public ProxyChecker (IntPtr handle) : base (handle)
		{
			// Both constructors route through Initialize so setup added there runs however the
			// window is created.
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ProxyChecker (NSCoder coder) : base (coder)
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
