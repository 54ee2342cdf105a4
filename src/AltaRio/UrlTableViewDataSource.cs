using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace AltaRio
{
    /// <summary>
    /// The dashboard's URL list: one row per URL in its single column.
    /// </summary>
    public class UrlTableViewDataSource : NSTableViewDataSource
    {
        public List<string> Urls { get; } = new List<string>();

        public void Clear()
        {
            Urls.Clear();
        }

        public void AddRange(IEnumerable<string> urls)
        {
            Urls.AddRange(urls);
        }

        /// <summary>
        /// Redraws the table and tells its delegate that the list changed.
        /// </summary>
        public void ReloadData(NSTableView tableView)
        {
            tableView.ReloadData();

            var listDelegate = tableView.Delegate as UrlTableViewDataSourceDelegate;
            if (listDelegate != null)
            {
                listDelegate.OnChanged();
            }
        }

        public override nint GetRowCount(NSTableView tableView)
        {
            return Urls.Count;
        }

        public override NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            if (row < 0 || row >= Urls.Count)
            {
                return null;
            }

            return new NSString(Urls[(int)row]);
        }
    }

    /// <summary>
    /// Raises Changed after the URL list has been reloaded.
    /// </summary>
    public class UrlTableViewDataSourceDelegate : NSTableViewDelegate
    {
        public event EventHandler Changed;

        public void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
