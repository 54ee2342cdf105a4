using System;
using AppKit;
using Foundation;
using AltaRio.Core.LinkAnaylzer;

namespace AltaRio
{
    /// <summary>
    /// Edits the link analysis whitelist, one URL or domain a line. Run as a sheet by the
    /// dashboard: Save stores the list and Close drops unsaved edits; both end the sheet.
    /// </summary>
    [Register("UrlWhiteListWindowController")]
    public class UrlWhiteListWindowController : NSWindowController
    {
        public UrlWhiteListWindowController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public UrlWhiteListWindowController(NSCoder coder) : base(coder)
        {
        }

        public UrlWhiteListWindowController() : base("UrlWhiteListWindow")
        {
        }

        [Outlet]
        NSTextView UrlsTextView { get; set; }

        [Outlet]
        NSButton SaveButton { get; set; }

        [Outlet]
        NSButton CloseButton { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            LoadList();

            SaveButton.Activated += (sender, e) =>
            {
                UrlWhitelistClient.Save(UrlsTextView.Value);
                NSApplication.SharedApplication.StopModal();
            };

            CloseButton.Activated += (sender, e) =>
            {
                NSApplication.SharedApplication.StopModal();
                LoadList();
            };
        }

        private void LoadList()
        {
            UrlsTextView.Value = string.Join("\n", UrlWhitelistClient.Fetch());
        }
    }
}
