using System;
using System.Linq;
using Foundation;
using AppKit;

namespace AltaRio
{
	/// <summary>
	/// A main window object.
	/// </summary>
    public partial class MainWindow : NSWindow
    {
        #region Constructors

        // Called when created from unmanaged code
        public MainWindow(IntPtr handle) : base(handle)
        {
            // Both constructors call the same Initialize, so a window built from code and one
            // loaded from a XIB are set up the same way.
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public MainWindow(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Shared initialization code
        void Initialize()
        {
		}
		#endregion
	}
}
