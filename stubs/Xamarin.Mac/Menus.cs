// Stand-in for AppKit: menus, menu items, toolbars and toolbar items.
using System;
using System.Collections.Generic;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public class NSMenu : NSObject
    {
        private readonly List<NSMenuItem> _items = new List<NSMenuItem>();

        public NSMenu()
        {
        }

        public NSMenu(string title)
        {
            Title = title;
        }

        public string Title { get; set; } = string.Empty;

        public NSMenuItem[] Items => _items.ToArray();

        public nint Count => _items.Count;

        public NSMenuItem[] ItemArray() => _items.ToArray();

        public void AddItem(NSMenuItem newItem)
        {
            // Unlike AppKit, which throws when the item already belongs to another menu, this stub
            // adds any item, duplicates included, and never records on the item which menu holds
            // it.
            _items.Add(newItem);
        }

        public void RemoveAllItems()
        {
            _items.Clear();
        }
    }

    public class NSMenuItem : NSObject
    {
        public NSMenuItem()
        {
        }

        public NSMenuItem(string title)
        {
            Title = title;
        }

        public NSMenuItem(string title, EventHandler handler)
        {
            Title = title;
            Activated += handler;
        }

        public static NSMenuItem SeparatorItem => new NSMenuItem { IsSeparatorItem = true };

        public event EventHandler Activated;

        public string Title { get; set; } = string.Empty;

        public bool Enabled { get; set; } = true;

        public bool Hidden { get; set; }

        public bool IsSeparatorItem { get; private set; }

        public string KeyEquivalent { get; set; } = string.Empty;

        public NSMenu Submenu { get; set; }

        public Selector Action { get; set; }

        public NSObject Target { get; set; }

        internal void SendUserAction()
        {
            Activated?.Invoke(this, EventArgs.Empty);
            WindowServer.SendAction(Action, Target, this);
        }
    }

    public class NSToolbar : NSObject
    {
        private readonly List<NSToolbarItem> _items = new List<NSToolbarItem>();

        public bool Visible { get; set; } = true;

        public string Identifier { get; set; }

        public NSToolbarItem[] Items => _items.ToArray();

        internal void Add(NSToolbarItem item)
        {
            _items.Add(item);
            item.Toolbar = this;
        }
    }

    public class NSToolbarItem : NSObject
    {
        public event EventHandler Activated;

        public string Identifier { get; set; }

        public string Label { get; set; } = string.Empty;

        public bool Enabled { get; set; } = true;

        public NSImage Image { get; set; }

        public Selector Action { get; set; }

        public NSObject Target { get; set; }

        public NSToolbar Toolbar { get; internal set; }

        internal void SendUserAction()
        {
            Activated?.Invoke(this, EventArgs.Empty);
            WindowServer.SendAction(Action, Target, this);
        }
    }
}
