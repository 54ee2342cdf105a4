// Stand-in for AppKit: combo boxes, pop-up buttons, tables and tab views with their data sources.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public class NSComboBox : NSTextField
    {
        private readonly List<NSObject> _items = new List<NSObject>();
        private nint _selected = -1;

        public NSComboBox()
        {
        }

        public NSComboBox(IntPtr handle) : base(handle)
        {
        }

        public NSComboBox(NSCoder coder) : base(coder)
        {
        }

        public bool UsesDataSource { get; set; }

        public nint VisibleItems { get; set; } = 5;

        public NSComboBoxDataSource DataSource { get; set; }

        /// <summary>The number of items, asked of the data source (numberOfItemsInComboBox:) when it is used.</summary>
        public nint Count => UsesDataSource
            ? (nint)Messaging.ToLong(DataSource == null ? null : Messaging.Send(DataSource, "numberOfItemsInComboBox:", this))
            : _items.Count;

        public NSObject[] Values => _items.ToArray();

        public nint SelectedIndex => _selected;

        public NSObject SelectedValue => _selected >= 0 && _selected < Count ? GetItemObject(_selected) : null;

        public NSObject GetItemObject(nint index)
        {
            return UsesDataSource
                ? (NSObject)Messaging.Send(DataSource, "comboBox:objectValueForItemAtIndex:", this, index)
                : _items[(int)index];
        }

        public void Add(NSObject value)
        {
            _items.Add(value);
        }

        public void RemoveAll()
        {
            _items.Clear();
            _selected = -1;
        }

        public void SelectItem(nint index)
        {
            _selected = index >= 0 && index < Count ? index : (nint)(-1);
            if (_selected >= 0)
            {
                StringValue = GetItemObject(_selected)?.ToString();
            }
        }

        public void Select(NSObject value)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Equals(GetItemObject(i), value))
                {
                    SelectItem(i);
                    return;
                }
            }

            _selected = -1;
        }
    }

    public class NSComboBoxDataSource : NSObject
    {
        [Export("numberOfItemsInComboBox:")]
        public virtual nint ItemCount(NSComboBox comboBox)
        {
            return 0;
        }

        [Export("comboBox:objectValueForItemAtIndex:")]
        public virtual NSObject ObjectValueForItem(NSComboBox comboBox, nint index)
        {
            return null;
        }
    }

    public class NSPopUpButton : NSButton
    {
        private nint _selected;

        public nint ItemCount => Menu?.Items.Length ?? 0;

        public nint IndexOfSelectedItem => ItemCount == 0 ? (nint)(-1) : _selected;

        public string TitleOfSelectedItem => IndexOfSelectedItem >= 0 ? Menu.Items[(int)_selected].Title : null;

        public void SelectItem(nint index)
        {
            _selected = index;
        }
    }

    public class NSTableColumn : NSObject
    {
        public string Identifier { get; set; }

        public string Title { get; set; }
    }

    public class NSTableHeaderView : NSView
    {
    }

    public class NSTableView : NSControl
    {
        private readonly List<NSTableColumn> _columns = new List<NSTableColumn>();
        private NSIndexSet _selection = new NSIndexSet();

        public NSTableView()
        {
        }

        public NSTableView(IntPtr handle) : base(handle)
        {
        }

        public NSTableView(NSCoder coder) : base(coder)
        {
        }

        public NSTableViewDataSource DataSource { get; set; }

        public NSObject WeakDelegate { get; set; }

        public NSTableViewDelegate Delegate
        {
            get => WeakDelegate as NSTableViewDelegate;
            set => WeakDelegate = value;
        }

        public NSTableHeaderView HeaderView { get; set; }

        /// <summary>
        /// Asks the data source on every read in this stub, whereas AppKit caches the row count
        /// until ReloadData or a row-change notice.
        /// </summary>
        public nint RowCount => DataSource == null ? 0 : (nint)Messaging.ToLong(Messaging.Send(DataSource, "numberOfRowsInTableView:", this));

        public NSIndexSet SelectedRows => _selection;

        public nint SelectedRow => _selection.Count == 0 ? (nint)(-1) : (nint)(long)(ulong)_selection.First();

        public NSTableColumn[] TableColumns() => _columns.ToArray();

        public void AddColumn(NSTableColumn tableColumn)
        {
            _columns.Add(tableColumn);
        }

        public void ReloadData()
        {
            // Clears the selection in this stub, whereas AppKit's reloadData keeps the selected
            // rows.
            _selection = new NSIndexSet();
        }

        public void SelectRow(nint row, bool byExtendingSelection)
        {
            SelectRows(row < 0 ? new NSIndexSet() : new NSIndexSet(row), byExtendingSelection);
        }

        /// <summary>Selects the rows and tells the delegate (tableViewSelectionDidChange:).</summary>
        public void SelectRows(NSIndexSet indexes, bool byExtendingSelection)
        {
            _selection = byExtendingSelection ? NSIndexSet.FromArray(_selection.Concat(indexes).Select(i => (int)i).ToArray()) : indexes;
            Messaging.TrySend(WeakDelegate, "tableViewSelectionDidChange:", out _, new NSNotification("NSTableViewSelectionDidChangeNotification", this));
        }

        public void DeselectAll(NSObject sender)
        {
            SelectRows(new NSIndexSet(), false);
        }

        /// <summary>
        /// Does nothing in this stub, whereas AppKit selects the column.
        /// </summary>
        public void SelectColumn(nint column, bool byExtendingSelection)
        {
        }

        /// <summary>
        /// Does nothing in this stub, whereas AppKit scrolls the row into view.
        /// </summary>
        public void ScrollRowToVisible(nint row)
        {
        }

        /// <summary>The rows as the data source gives them: cells joined by " | ", rows by "; ".</summary>
        internal string Describe()
        {
            var columns = _columns.Count == 0 ? new NSTableColumn[] { null } : _columns.ToArray();
            var rows = new List<string>();
            for (int row = 0; row < RowCount; row++)
            {
                rows.Add(string.Join(" | ", columns.Select(c => Messaging.Send(DataSource, "tableView:objectValueForTableColumn:row:", this, c, (nint)row))));
            }

            return string.Join("; ", rows);
        }
    }

    public class NSTableViewDataSource : NSObject
    {
        [Export("numberOfRowsInTableView:")]
        public virtual nint GetRowCount(NSTableView tableView)
        {
            return 0;
        }

        [Export("tableView:objectValueForTableColumn:row:")]
        public virtual NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            return null;
        }
    }

    public class NSTableViewDelegate : NSObject
    {
        [Export("tableViewSelectionDidChange:")]
        public virtual void SelectionDidChange(NSNotification notification)
        {
        }
    }

    public class NSTabViewItem : NSObject
    {
        private NSView _view;

        public NSObject Identifier { get; set; }

        public string Label { get; set; } = string.Empty;

        public NSTabView TabView { get; internal set; }

        public NSView View
        {
            get => _view;
            set
            {
                _view = value;
                if (value != null && TabView != null)
                {
                    TabView.Adopt(value);
                }
            }
        }
    }

    public class NSTabView : NSView
    {
        private readonly List<NSTabViewItem> _items = new List<NSTabViewItem>();
        private int _selected;

        public NSTabViewItem[] Items => _items.ToArray();

        public nint Count => _items.Count;

        public NSTabViewItem Selected => _selected < _items.Count ? _items[_selected] : null;

        /// <summary>As in AppKit, only the selected item's view is a subview.</summary>
        public override NSView[] Subviews => Selected?.View == null ? new NSView[0] : new[] { Selected.View };

        internal override IEnumerable<NSView> AllSubviews => _items.Where(i => i.View != null).Select(i => i.View);

        public void Add(NSTabViewItem tabViewItem)
        {
            _items.Add(tabViewItem);
            tabViewItem.TabView = this;
            if (tabViewItem.View != null)
            {
                Adopt(tabViewItem.View);
            }
        }

        public void SelectAt(nint index)
        {
            if (index >= 0 && index < _items.Count)
            {
                _selected = (int)index;
            }
        }

        public void Select(NSObject identifier)
        {
            var index = _items.FindIndex(i => Equals(i.Identifier, identifier));
            if (index >= 0)
            {
                _selected = index;
            }
        }
    }

    /// <summary>
    /// Has no members in this stub, unlike AppKit's array controller, which manages and arranges
    /// bound content.
    /// </summary>
    public class NSArrayController : NSObject
    {
    }
}
