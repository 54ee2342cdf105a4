// Stand-in for AppKit: images, sounds, the pasteboard and the workspace.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public enum NSImageName
    {
        Caution,
        Computer,
        Info,
        StatusAvailable,
        StatusUnavailable
    }

    public class NSImage : NSObject
    {
        private NSImage(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public CGSize Size { get; set; }

        /// <summary>
        /// Both overloads always return a new image, where AppKit gives null for a name it cannot
        /// find.
        /// </summary>
        public static NSImage ImageNamed(string name) => new NSImage(name);

        public static NSImage ImageNamed(NSImageName name) => new NSImage(name.ToString());
    }

    public class NSSound : NSObject
    {
        private readonly string _name;

        private NSSound(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Always returns a sound, where AppKit gives null for an unknown name, and Play only
        /// prints the name instead of playing anything.
        /// </summary>
        public static NSSound FromName(string name) => new NSSound(name);

        /// <summary>Prints [sound] NAME.</summary>
        public bool Play()
        {
            WindowServer.Print("[sound] " + _name);
            return true;
        }
    }

    public class NSPasteboard : NSObject
    {
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        public static NSPasteboard GeneralPasteboard { get; } = new NSPasteboard();

        public static string NSStringType => "public.utf8-plain-text";

        public nint ClearContents()
        {
            lock (_strings)
            {
                _strings.Clear();
            }

            return 0;
        }

        public nint DeclareTypes(string[] newTypes, NSObject newOwner)
        {
            return ClearContents();
        }

        public bool SetStringForType(string str, string dataType)
        {
            lock (_strings)
            {
                _strings[Normal(dataType)] = str;
            }

            return true;
        }

        public string GetStringForType(string dataType)
        {
            lock (_strings)
            {
                return _strings.TryGetValue(Normal(dataType), out var s) ? s : null;
            }
        }

        /// <summary>The old NSStringPboardType and the UTI name the same plain text.</summary>
        private static string Normal(string type) => type == "NSStringPboardType" ? NSStringType : type;
    }

    public class NSWorkspace : NSObject
    {
        public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();

        /// <summary>Prints [open url] URL.</summary>
        public bool OpenUrl(NSUrl url)
        {
            WindowServer.Print("[open url] " + url);
            return true;
        }
    }
}
