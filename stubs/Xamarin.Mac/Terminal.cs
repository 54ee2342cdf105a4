// Stand-in for AppKit: the user's actions read from the terminal, acting on the front window's controls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Foundation;
using ObjCRuntime;
using WebKit;

namespace AppKit
{
    public static partial class WindowServer
    {
        private static void Perform(string line)
        {
            var trimmed = line.Trim();
            if (trimmed.Length == 0)
            {
                return;
            }

            var verb = Word(trimmed, out var rest);
            if (verb != "wait")
            {
                Consumed();
            }

            switch (verb)
            {
                case "wait":
                    Wait(line.Substring(line.IndexOf("wait", StringComparison.Ordinal) + 4).TrimStart());
                    return;
                case "show":
                    ShowValues(line, rest);
                    return;
                case "close":
                    CloseFront(line);
                    return;
                case "paste":
                    NSPasteboard.GeneralPasteboard.ClearContents();
                    NSPasteboard.GeneralPasteboard.SetStringForType(Unescape(rest), NSPasteboard.NSStringType);
                    return;
                case "key":
                    Key(line, rest);
                    return;
            }

            if (!new[] { "click", "type", "choose", "slide", "date", "rows", "menu" }.Contains(verb))
            {
                Refuse(line, "unknown action");
                return;
            }

            var name = Word(rest, out var argument);
            var target = Lookup(name, FrontWindow);
            if (target == null)
            {
                Refuse(line, "no control named " + name + " in the front window");
                return;
            }

            var why = Unavailable(target);
            if (why != null)
            {
                Refuse(line, why);
                return;
            }

            why = Act(verb, target, argument);
            if (why != null)
            {
                Refuse(line, why);
            }
        }

        private static string Act(string verb, object target, string argument)
        {
            switch (verb)
            {
                case "click":
                    if (target is WebView web && argument.Length > 0)
                    {
                        return web.ClickLink(argument) ? null : "no such link";
                    }

                    if (target is NSButton button)
                    {
                        button.PerformClick(null);
                    }
                    else if (target is NSControl control)
                    {
                        control.SendUserAction();
                    }
                    else if (target is NSToolbarItem item)
                    {
                        item.SendUserAction();
                    }
                    else if (target is NSMenuItem menuItem)
                    {
                        menuItem.SendUserAction();
                    }
                    else
                    {
                        return "cannot be clicked";
                    }

                    return null;
                case "type":
                    return Type(target, Unescape(argument));
                case "choose":
                    return Choose(target, argument);
                case "slide":
                    if (!(target is NSSlider slider) || !double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    {
                        return "not a slider or not a number";
                    }

                    slider.DoubleValue = Math.Max(slider.MinValue, Math.Min(slider.MaxValue, value));
                    slider.SendUserAction();
                    return null;
                case "date":
                    if (!(target is NSDatePicker picker) || !DateTime.TryParseExact(argument, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    {
                        return "not a date picker or not a yyyy-MM-dd date";
                    }

                    date = picker.MinDate != null && date < (DateTime)picker.MinDate ? (DateTime)picker.MinDate : date;
                    date = picker.MaxDate != null && date > (DateTime)picker.MaxDate ? (DateTime)picker.MaxDate : date;
                    picker.DateValue = (NSDate)date;
                    picker.SendUserAction();
                    return null;
                case "rows":
                    if (!(target is NSTableView table))
                    {
                        return "not a table";
                    }

                    var rows = argument.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(r => int.TryParse(r.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : -1).ToArray();
                    if (rows.Any(r => r < 0 || r >= table.RowCount))
                    {
                        return "no such row";
                    }

                    table.SelectRows(NSIndexSet.FromArray(rows), false);
                    table.SendUserAction();
                    return null;
                case "menu":
                    var menu = target is NSMenu m ? m : (target as NSResponder)?.Menu;
                    var entry = menu?.Items.FirstOrDefault(i => string.Equals(i.Title, argument, StringComparison.OrdinalIgnoreCase));
                    if (entry == null)
                    {
                        return "no menu item " + argument;
                    }

                    if (!entry.Enabled || entry.Hidden)
                    {
                        return "menu item disabled";
                    }

                    entry.SendUserAction();
                    return null;
                default:
                    return "unknown action";
            }
        }

        private static string Type(object target, string text)
        {
            if (target is NSTextField field)
            {
                if (!field.Editable)
                {
                    return "not editable";
                }

                field.StringValue = text;
                // One notification here stands for the whole typed text, with no begin- or
                // end-editing notifications. Real typing sends controlTextDidChange: for each
                // edit.
                Messaging.TrySend(field.WeakDelegate, "controlTextDidChange:", out _, new NSNotification("NSControlTextDidChangeNotification", field));
                return null;
            }

            if (target is NSTextView view)
            {
                if (!view.Editable)
                {
                    return "not editable";
                }

                // No delegate is told of the change here, while typing into a real NSTextView
                // informs its delegate through textDidChange:.
                view.Value = text;
                return null;
            }

            return "not a text field";
        }

        private static string Choose(object target, string argument)
        {
            if (!int.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out var index) || index < 0)
            {
                return "not an index";
            }

            switch (target)
            {
                case NSComboBox combo when index < combo.Count:
                    combo.SelectItem(index);
                    combo.SendUserAction();
                    return null;
                case NSPopUpButton popUp when index < popUp.ItemCount:
                    popUp.SelectItem(index);
                    popUp.SendUserAction();
                    return null;
                case NSTabView tabs when index < tabs.Count:
                    tabs.SelectAt(index);
                    return null;
                default:
                    return "no item " + index;
            }
        }

        private static void Key(string line, string rest)
        {
            var words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            NSEventModifierMask mask = 0;
            foreach (var w in words.Take(words.Length - 1))
            {
                mask |= w == "shift" ? NSEventModifierMask.ShiftKeyMask
                    : w == "control" ? NSEventModifierMask.ControlKeyMask
                    : w == "option" ? NSEventModifierMask.AlternateKeyMask
                    : w == "command" ? NSEventModifierMask.CommandKeyMask : 0;
            }

            var front = FrontWindow;
            if (words.Length == 0 || !ushort.TryParse(words[words.Length - 1], out var code) || front == null)
            {
                Refuse(line, front == null ? "no window is open" : "expected key [shift] [control] CODE");
                return;
            }

            var theEvent = new NSEvent(mask, code);
            // The chain is a fixed list that skips the first responder's superviews. AppKit passes
            // a key event along nextResponder from the first responder through its superviews up
            // to the window.
            var chain = new object[] { front.FirstResponder, front, front.WindowController, front.WeakDelegate, front.NibOwner };
            var responder = chain.FirstOrDefault(r => Messaging.RespondsTo(r, "keyDown:"));
            if (responder == null)
            {
                Print("[sound] Beep");
                return;
            }

            Messaging.Send(responder, "keyDown:", theEvent);
        }

        private static void CloseFront(string line)
        {
            var front = FrontWindow;
            if (front == null || front.SheetParent != null)
            {
                Refuse(line, front == null ? "no window is open" : "a sheet has no close button");
                return;
            }

            front.PerformClose(null);
            if (!front.IsVisible)
            {
                NSApplication.SharedApplication.AbortModalFor(front);
            }
        }

        private static void ShowValues(string line, string name)
        {
            var front = FrontWindow;
            if (name.Length > 0)
            {
                var target = Lookup(name, front);
                if (target == null)
                {
                    Refuse(line, "no control named " + name + " in the front window");
                }
                else
                {
                    Print("[value] " + name + " = " + ValueOf(target));
                }

                return;
            }

            if (front == null)
            {
                Refuse(line, "no window is open");
                return;
            }

            var seen = new HashSet<object>();
            foreach (var owner in Owners(front))
            {
                foreach (var member in Members(owner.GetType()))
                {
                    var value = Get(member, owner);
                    if (value != null && !(value is NSWindow) && BelongsTo(value, front) && Unavailable(value) != "hidden" && seen.Add(value))
                    {
                        var state = Unavailable(value) == null ? "enabled" : "disabled";
                        Print("[control] " + member.Name + " (" + value.GetType().Name + ") " + state + " \"" + ValueOf(value) + "\"");
                    }
                }
            }
        }

        private static void Refuse(string action, string why)
        {
            Print("[refused] " + action.Trim() + " (" + why + ")");
        }

        private static string ValueOf(object target)
        {
            switch (target)
            {
                case NSPopUpButton popUp:
                    return popUp.TitleOfSelectedItem;
                case NSButton button:
                    return button.IsToggle ? (button.State == NSCellStateValue.On ? "on" : button.State == NSCellStateValue.Off ? "off" : "mixed") : button.Title;
                case NSTableView table:
                    return table.Describe();
                case NSDatePicker picker:
                    return picker.DateValue?.ToString();
                case NSControl control:
                    return control.StringValue;
                case NSTextView view:
                    return view.Value;
                case NSProgressIndicator progress:
                    return progress.DoubleValue.ToString(CultureInfo.InvariantCulture);
                case NSTabView tabs:
                    return tabs.Selected?.Identifier?.ToString();
                case NSToolbarItem item:
                    return item.Label;
                case NSMenuItem menuItem:
                    return menuItem.Title;
                case NSMenu menu:
                    return string.Join(", ", menu.Items.Select(i => i.Title));
                case NSWindow window:
                    return window.Title;
                case WebView web:
                    return web.Text;
                default:
                    return target.ToString();
            }
        }

        private static string Unavailable(object target)
        {
            switch (target)
            {
                case NSView view when view.IsHiddenOrHasHiddenAncestor:
                    return "hidden";
                case NSControl control when !control.Enabled:
                    return "disabled";
                case NSToolbarItem item:
                    return item.Toolbar != null && !item.Toolbar.Visible ? "hidden" : item.Enabled ? null : "disabled";
                case NSMenuItem menuItem:
                    return menuItem.Hidden ? "hidden" : menuItem.Enabled ? null : "disabled";
                default:
                    return null;
            }
        }

        /// <summary>A control named by its outlet on the front window's owner; main-menu items by the app delegate's outlets.</summary>
        private static object Lookup(string name, NSWindow front)
        {
            var app = NSApplication.SharedApplication;
            foreach (var owner in Owners(front).Concat(new[] { app.WeakDelegate }).Where(o => o != null))
            {
                foreach (var ignoreCase in new[] { false, true })
                {
                    foreach (var member in Members(owner.GetType()).Where(m => string.Equals(m.Name, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)))
                    {
                        var value = Get(member, owner);
                        if (value != null && (BelongsTo(value, front) || (owner == app.WeakDelegate && (value is NSMenuItem || value is NSMenu))))
                        {
                            return value;
                        }
                    }
                }
            }

            if (front == null)
            {
                return null;
            }

            var item = front.SheetParent == null && front.Toolbar != null
                ? front.Toolbar.Items.FirstOrDefault(i => i.Identifier == name || i.Label == name)
                : null;
            return (object)item ?? FindByTitle(front.ContentView, name);
        }

        private static NSView FindByTitle(NSView view, string title)
        {
            if (view == null)
            {
                return null;
            }

            if (view is NSButton button && button.Title == title)
            {
                return view;
            }

            return view.AllSubviews.Select(v => FindByTitle(v, title)).FirstOrDefault(v => v != null);
        }

        private static IEnumerable<object> Owners(NSWindow front)
        {
            if (front == null)
            {
                return new object[0];
            }

            return new object[] { front.NibOwner, front.WindowController, front, front.WeakDelegate }.Where(o => o != null).Distinct();
        }

        private static bool BelongsTo(object value, NSWindow front)
        {
            switch (value)
            {
                case NSView view:
                    return front != null && view.Window == front;
                case NSToolbarItem item:
                    return front != null && front.SheetParent == null && front.Toolbar != null && front.Toolbar.Items.Contains(item);
                case NSWindow window:
                    return window == front;
                default:
                    return false;
            }
        }

        private static IEnumerable<MemberInfo> Members(Type type)
        {
            var flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = type; t != null && t.Assembly != typeof(WindowServer).Assembly; t = t.BaseType)
            {
                foreach (var p in t.GetProperties(flags).Where(p => p.GetIndexParameters().Length == 0 && typeof(NSObject).IsAssignableFrom(p.PropertyType) && p.Name != "Window" && p.Name != "WindowController"))
                {
                    yield return p;
                }

                foreach (var f in t.GetFields(flags).Where(f => typeof(NSObject).IsAssignableFrom(f.FieldType) && !f.Name.Contains("<")))
                {
                    yield return f;
                }
            }
        }

        private static object Get(MemberInfo member, object owner)
        {
            try
            {
                return member is PropertyInfo p ? p.GetValue(owner) : ((FieldInfo)member).GetValue(owner);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Word(string text, out string rest)
        {
            text = text.TrimStart();
            var space = text.IndexOf(' ');
            rest = space < 0 ? string.Empty : text.Substring(space + 1);
            return space < 0 ? text : text.Substring(0, space);
        }

        private static string Unescape(string text) => text.Replace("\\n", "\n");
    }
}
