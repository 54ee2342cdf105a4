using System;
using AppKit;
using Foundation;

namespace CaldeLix.Mac
{
    /// <summary>
    /// The window of the Accounts nib, owned by AccountsController.
    /// </summary>
    [Register("Accounts")]
    public class Accounts : NSWindow
    {
        public Accounts(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public Accounts(NSCoder coder) : base(coder)
        {
        }
    }
}
