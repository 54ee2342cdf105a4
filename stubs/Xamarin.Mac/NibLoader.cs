// Stand-in for AppKit: loads <Name>.xib (the subset in XIB.md) into objects, outlets and actions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;
using ObjCRuntime;
using WebKit;

namespace AppKit
{
    internal sealed class NibLoader
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private static readonly Type[] _elementBases =
        {
            typeof(NSResponder), typeof(NSMenu), typeof(NSMenuItem), typeof(NSToolbar), typeof(NSToolbarItem),
            typeof(NSTabViewItem), typeof(NSTableColumn), typeof(NSArrayController)
        };

        private readonly NSObject _owner;
        private readonly Dictionary<string, object> _ids = new Dictionary<string, object>();
        private readonly List<NSObject> _created = new List<NSObject>();
        private readonly List<Action> _connections = new List<Action>();

        private NibLoader(NSObject owner)
        {
            _owner = owner;
        }

        /// <summary>Builds the nib's objects, sets outlets and actions, then calls AwakeFromNib (the owner last).</summary>
        internal static bool Load(string name, NSObject owner, bool required)
        {
            // The XML .xib text is read from the application's base directory at load time; real
            // AppKit loads the compiled .nib from the bundle's resources instead.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".xib");
            if (!File.Exists(path))
            {
                if (required)
                {
                    throw new FileNotFoundException("Could not load the nib " + name + ".xib", path);
                }

                return false;
            }

            WindowServer.ClaimMainThread();
            var nib = new NibLoader(owner);
            var objects = XDocument.Load(path).Root?.Element("objects");
            foreach (var element in objects?.Elements() ?? Enumerable.Empty<XElement>())
            {
                nib.Build(element, null);
            }

            nib._connections.ForEach(connect => connect());
            // AwakeFromNib runs in creation order, which is the XML's document order, and then on
            // the owner. Real AppKit also sends awakeFromNib to every nib object, owner included,
            // but documents no order among them.
            foreach (var created in nib._created)
            {
                created.AwakeFromNib();
            }

            owner?.AwakeFromNib();
            return true;
        }

        private void Build(XElement element, object parent)
        {
            var name = element.Name.LocalName;
            switch (name)
            {
                case "connections":
                    foreach (var connection in element.Elements())
                    {
                        Connect(connection, parent);
                    }

                    return;
                case "objectValues":
                    foreach (var value in element.Elements())
                    {
                        (parent as NSComboBox)?.Add(new NSString(value.Value));
                    }

                    return;
            }

            var type = TypeOf(element);
            if (type == null)
            {
                // An element with no handled type builds no object here; its children are built as
                // if they hung directly from the parent. A buttonCell is one example, and
                // attributes set on it reach nothing. Real AppKit unarchives every object in the
                // nib, cells included.
                foreach (var child in element.Elements())
                {
                    Build(child, parent);
                }

                return;
            }

            var id = (string)element.Attribute("id");
            // The First Responder placeholder ("-1") yields no object here, so nothing nested
            // under it is built.
            var obj = id == "-2" ? _owner : id == "-3" ? NSApplication.SharedApplication : id == "-1" ? null : Create(type);
            if (obj == null)
            {
                return;
            }

            if (id != null)
            {
                _ids[id] = obj;
            }

            if (obj != _owner && obj != NSApplication.SharedApplication)
            {
                _created.Add(obj);
                Configure(obj, element);
            }

            if (obj is NSWindow window)
            {
                window.NibOwner = _owner;
            }

            if (obj is NSMenu menu && (string)element.Attribute("systemMenu") == "main")
            {
                NSApplication.SharedApplication.MainMenu = menu;
            }

            Attach(parent, obj, (string)element.Attribute("key"));
            foreach (var child in element.Elements())
            {
                Build(child, obj);
            }
        }

        private static Type TypeOf(XElement element)
        {
            var name = element.Name.LocalName;
            Type type = null;
            if (name == "customObject")
            {
                type = typeof(NSObject);
            }
            else if (name == "customView")
            {
                type = typeof(NSView);
            }
            else if (name == "webView")
            {
                type = typeof(WebView);
            }
            else
            {
                var candidate = typeof(NSObject).Assembly.GetType("AppKit.NS" + char.ToUpperInvariant(name[0]) + name.Substring(1));
                if (candidate != null && _elementBases.Any(b => b.IsAssignableFrom(candidate)))
                {
                    type = candidate;
                }
            }

            var customClass = (string)element.Attribute("customClass");
            if (type == null || string.IsNullOrEmpty(customClass) || ((string)element.Attribute("id") ?? string.Empty).StartsWith("-"))
            {
                return type;
            }

            var custom = FindType(customClass);
            if (custom == null || !type.IsAssignableFrom(custom))
            {
                // An unknown customClass throws here. Real AppKit logs an "Unknown class" message
                // for the Interface Builder file and creates the element's base class instead.
                throw new InvalidOperationException("Nib class " + customClass + " is unknown or does not derive from " + type.Name);
            }

            return custom;
        }

        private static Type FindType(string name)
        {
            lock (_types)
            {
                if (_types.TryGetValue(name, out var cached))
                {
                    return cached;
                }

                var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .OrderBy(a => a == Assembly.GetEntryAssembly() ? 0 : 1);
                foreach (var assembly in assemblies)
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        types = ex.Types.Where(t => t != null).ToArray();
                    }

                    var found = types.FirstOrDefault(t => t.GetCustomAttributes<RegisterAttribute>(false).Any(r => r.Name == name))
                        ?? types.FirstOrDefault(t => t.Name == name && typeof(NSObject).IsAssignableFrom(t));
                    if (found != null)
                    {
                        return _types[name] = found;
                    }
                }

                return null;
            }
        }

        private static NSObject Create(Type type)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var byCoder = type.GetConstructor(flags, null, new[] { typeof(NSCoder) }, null);
            if (byCoder != null)
            {
                // The coder is a fresh NSCoder made here, not one holding the element's archived
                // data as in real unarchiving. Settings reach the object only through Configure's
                // attribute matching.
                return (NSObject)byCoder.Invoke(new object[] { new NSCoder() });
            }

            var byHandle = type.GetConstructor(flags, null, new[] { typeof(IntPtr) }, null);
            // An IntPtr constructor receives zero here rather than the handle of a native object,
            // as it would in real Xamarin.Mac.
            return byHandle != null
                ? (NSObject)byHandle.Invoke(new object[] { IntPtr.Zero })
                : (NSObject)Activator.CreateInstance(type, true);
        }

        /// <summary>Sets the element's attributes on the object's properties of the same name (minValue and maxValue first).</summary>
        private static void Configure(NSObject obj, XElement element)
        {
            var skip = new[] { "id", "customClass", "key", "userLabel", "systemMenu", "customModule" };
            foreach (var attribute in element.Attributes().OrderBy(a => a.Name.LocalName.EndsWith("Value") && !a.Name.LocalName.StartsWith("m") ? 1 : 0))
            {
                var name = attribute.Name.LocalName;
                if (skip.Contains(name))
                {
                    continue;
                }

                if (name == "type" && obj is NSButton button)
                {
                    button.Type = attribute.Value;
                    continue;
                }

                var property = PublicProperty(obj, name);
                if (property != null && property.GetSetMethod() != null)
                {
                    var value = Parse(attribute.Value, property.PropertyType);
                    if (value != null)
                    {
                        property.SetValue(obj, value);
                    }
                }
            }
        }

        private static PropertyInfo PublicProperty(object obj, string name)
        {
            var upper = char.ToUpperInvariant(name[0]) + name.Substring(1);
            return obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(p => p.Name == upper && p.GetSetMethod() != null);
        }

        private static object Parse(string text, Type type)
        {
            var invariant = CultureInfo.InvariantCulture;
            if (type == typeof(string))
            {
                return text;
            }

            if (type == typeof(bool))
            {
                return text == "YES" || text == "true";
            }

            if (type.IsEnum)
            {
                return Enum.GetNames(type).FirstOrDefault(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase)) is string n ? Enum.Parse(type, n) : null;
            }

            if (type == typeof(double) || type == typeof(int) || type == typeof(nint) || type == typeof(nfloat))
            {
                if (!double.TryParse(text, NumberStyles.Float, invariant, out var number))
                {
                    return null;
                }

                return type == typeof(double) ? number : type == typeof(int) ? (int)number : type == typeof(nint) ? (object)(nint)(long)number : (nfloat)number;
            }

            if (type == typeof(NSDate))
            {
                return (NSDate)DateTime.Parse(text, invariant);
            }

            return type.IsAssignableFrom(typeof(NSString)) ? new NSString(text) : null;
        }

        private void Attach(object parent, object obj, string key)
        {
            if (parent == null)
            {
                return;
            }

            if (key != null)
            {
                var property = PublicProperty(parent, key);
                if (property != null && property.GetSetMethod() != null && property.PropertyType.IsInstanceOfType(obj))
                {
                    property.SetValue(parent, obj);
                    return;
                }
            }

            switch (obj)
            {
                case NSView view when parent is NSWindow window:
                    window.ContentView = view;
                    break;
                case NSView view when parent is NSTabViewItem item:
                    item.View = view;
                    break;
                case NSView view when parent is NSBox box:
                    box.ContentView = view;
                    break;
                case NSView view when parent is NSView superview:
                    superview.AddSubview(view);
                    break;
                case NSMenuItem item when parent is NSMenu menu:
                    menu.AddItem(item);
                    break;
                case NSMenu menu when parent is NSMenuItem item:
                    item.Submenu = menu;
                    break;
                case NSMenu menu when parent is NSResponder responder:
                    responder.Menu = menu;
                    break;
                case NSToolbar toolbar when parent is NSWindow window:
                    window.Toolbar = toolbar;
                    break;
                case NSToolbarItem item when parent is NSToolbar toolbar:
                    toolbar.Add(item);
                    break;
                case NSTabViewItem item when parent is NSTabView tabs:
                    tabs.Add(item);
                    break;
                case NSTableColumn column when parent is NSTableView table:
                    table.AddColumn(column);
                    break;
            }
        }

        private void Connect(XElement connection, object source)
        {
            var destination = (string)connection.Attribute(connection.Name.LocalName == "action" ? "target" : "destination");
            if (connection.Name.LocalName == "outlet")
            {
                var property = (string)connection.Attribute("property");
                _connections.Add(() => SetOutlet(source, property, Resolve(destination)));
            }
            else if (connection.Name.LocalName == "action")
            {
                var selector = new Selector((string)connection.Attribute("selector"));
                _connections.Add(() =>
                {
                    var target = destination == "-1" ? null : (NSObject)Resolve(destination);
                    switch (source)
                    {
                        case NSControl control:
                            control.Action = selector;
                            control.Target = target;
                            break;
                        case NSMenuItem item:
                            item.Action = selector;
                            item.Target = target;
                            break;
                        case NSToolbarItem item:
                            item.Action = selector;
                            item.Target = target;
                            break;
                    }
                });
            }
        }

        private object Resolve(string id)
        {
            if (id == "-2")
            {
                return _owner;
            }

            if (id == "-3")
            {
                return NSApplication.SharedApplication;
            }

            return id != null && _ids.TryGetValue(id, out var obj) ? obj : throw new InvalidOperationException("Nib object " + id + " is not in the nib");
        }

        /// <summary>Sets the source's property or field (any visibility) named by the outlet; a weak variant takes other types.</summary>
        private static void SetOutlet(object source, string name, object value)
        {
            var flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var candidate in new[] { name, "Weak" + name })
            {
                foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                {
                    for (var t = source.GetType(); t != null; t = t.BaseType)
                    {
                        // Matching also falls back to a case-insensitive name and requires the
                        // value's type to fit. Key-value coding in AppKit instead looks up the
                        // key's setter or instance variable by name and raises
                        // NSUnknownKeyException when none exists.
                        var property = t.GetProperties(flags).FirstOrDefault(p => string.Equals(p.Name, candidate, comparison) && p.GetSetMethod(true) != null && p.PropertyType.IsInstanceOfType(value));
                        if (property != null)
                        {
                            property.SetValue(source, value);
                            return;
                        }

                        var field = t.GetFields(flags).FirstOrDefault(f => string.Equals(f.Name, candidate, comparison) && f.FieldType.IsInstanceOfType(value));
                        if (field != null)
                        {
                            field.SetValue(source, value);
                            return;
                        }
                    }
                }
            }

            throw new InvalidOperationException("The nib's outlet " + name + " has no property of type " + value.GetType().Name + " on " + source.GetType().Name);
        }
    }
}
