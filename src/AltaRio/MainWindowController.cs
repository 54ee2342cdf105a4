using System;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Foundation;
using Microsoft.Win32;
using AltaRio.Core;
using AltaRio.Core.Licensing;
using CoreFoundation;

namespace AltaRio
{
    public partial class MainWindowController : NSWindowController
    {
        private LicensingHelper licensingHelper;
        private NSApplication NSApp = NSApplication.SharedApplication;

        #region Constructors
        /// <summary>
        /// Action sent back if the Main window can be loaded by the trial checker.
        /// </summary>
        public Action<string> Loaded;

        // Called when created from unmanaged code
        public MainWindowController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public MainWindowController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public MainWindowController(LicensingHelper licensingHelper)
            : base("MainWindow")
        {
            this.licensingHelper = licensingHelper;
            Initialize();
        }

        // Shared initialization code
        void Initialize()
        {
        }
        #endregion

        //strongly typed window accessor
    	public new MainWindow Window {
    		get {
    			return (MainWindow)base.Window;
            }
        }

        /// <summary>
        /// Runs once the MainWindow nib has loaded, so Window is available to be styled as the
        /// splash screen.
        /// </summary>
        public override void AwakeFromNib ()
    	{
    		base.AwakeFromNib ();
            
            // set the splash screen.
    		NSImage image = NSImage.ImageNamed ("splash@x2.png");
    		// The image is fixed at 400 by 300 points before being used as a pattern, so the
    		// tiling is based on that size.
    		image.Size = new CGSize (400, 300);
    		this.Window.BackgroundColor = NSColor.FromPatternImage (image);

    		// The licence check and the wait run on a worker thread so the splash window can draw
    		// while they happen.
    		Task.Factory.StartNew (() => {

    			// The splash stays up for as long as this check takes plus the 5000 ms sleep
    			// below.
    			licensingHelper.Check (true, false);

    			// Chill out for a bit...you know, because it's better that way.
    			System.Threading.Thread.Sleep(5000);

                // Go into the UI thread and shut down this main window.
                InvokeOnMainThread(() => {

                    // The splash window closes before Loaded fires, so the dashboard opens once
                    // the splash has gone. Loaded must be set before this point or the call
                    // throws.
                    Close ();
                    
                    // then notify the app that we're done so it can load the dashboard.
                    Loaded ("Done");
                });

            });



    	}

    }
}
