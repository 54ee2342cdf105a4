/*
 * Edits one stored URL list in a sheet, with the list's fetch and save supplied as delegates so
 * that one controller serves both lists. The text view is loaded from the fetch delegate when the
 * nib wakes. Save hands the raw text to the save delegate and ends the modal session. Close ends
 * it without saving and reloads the stored list.
 */
using System;
using AppKit;
using Foundation;
using AltaRio.Core.LinkAnaylzer;

namespace AltaRio
{
    /// <summary>
    /// Edits a stored link analysis list, one URL or domain a line. Run as a sheet by the
    /// dashboard: Save stores the list and Close drops unsaved edits; both end the sheet.
    /// </summary>
    public abstract class UrlListWindowController : NSWindowController
    {
        /// <summary>
        /// Returns the stored entries; LoadList joins them with newlines, one per line.
        /// </summary>
        private readonly Func<string[]> _fetch;
        /// <summary>
        /// Receives the whole text view contents unsplit, so splitting and trimming lines are up to
        /// the save delegate.
        /// </summary>
        private readonly Action<string> _save;

        protected UrlListWindowController(string nibName, Func<string[]> fetch, Action<string> save) : base(nibName)
        {
            _fetch = fetch;
            _save = save;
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
                _save(UrlsTextView.Value);
                NSApplication.SharedApplication.StopModal();
            };

            CloseButton.Activated += (sender, e) =>
            {
                NSApplication.SharedApplication.StopModal();
                // Reloading after StopModal puts the stored list back in the view, so edits
                // abandoned with Close do not show again the next time this controller's sheet is
                // shown.
                LoadList();
            };
        }

        private void LoadList()
        {
            UrlsTextView.Value = string.Join("\n", _fetch());
        }
    }

    [Register("UrlWhiteListWindowController")]
    public class UrlWhiteListWindowController : UrlListWindowController
    {
        /// <summary>
        /// The nib name and the client's static Fetch and Save choose which list this sheet edits.
        /// </summary>
        public UrlWhiteListWindowController() : base("UrlWhiteListWindow", UrlWhitelistClient.Fetch, UrlWhitelistClient.Save)
        {
        }
    }

    [Register("UrlBlackListWindowController")]
    public class UrlBlackListWindowController : UrlListWindowController
    {
        public UrlBlackListWindowController() : base("UrlBlackListWindow", UrlBlacklistClient.Fetch, UrlBlacklistClient.Save)
        {
        }
    }
}
