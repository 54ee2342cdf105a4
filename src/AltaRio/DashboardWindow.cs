using AppKit;
using System;
using System.Timers;
using Foundation;


namespace AltaRio
{
    [Register("DashboardWindow")]
    public partial class DashboardWindow : NSWindow
    {
        #region Constructors

        // Called when created from unmanaged code
        public DashboardWindow(IntPtr handle) : base(handle)
        {
            // Both constructors share Initialize, so setup runs whether the window is built from a
            // native handle or decoded from a XIB.
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DashboardWindow(NSCoder coder) : base(coder)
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
