// Stand-in for AppKit: alerts and save/open panels, answered from the terminal.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Foundation;

namespace AppKit
{
    public enum NSAlertStyle : ulong
    {
        Warning = 0,
        Informational = 1,
        Critical = 2
    }

    public class NSAlert : NSObject
    {
        private readonly List<Tuple<string, long>> _buttons = new List<Tuple<string, long>>();

        public string MessageText { get; set; } = string.Empty;

        public string InformativeText { get; set; } = string.Empty;

        public NSImage Icon { get; set; }

        public NSAlertStyle AlertStyle { get; set; }

        /// <summary>
        /// Each read builds new NSButton objects from the stored titles, so changes made to them
        /// never reach the alert. NSAlert's real buttons array holds the alert's own buttons.
        /// </summary>
        public NSButton[] Buttons => _buttons.Select(b => new NSButton { Title = b.Item1 }).ToArray();

        public static NSAlert WithMessage(string message, string defaultButton, string alternateButton, string otherButton, string full)
        {
            var alert = new NSAlert { MessageText = message, InformativeText = full };
            alert.Add(defaultButton, 1);
            alert.Add(alternateButton, 0);
            alert.Add(otherButton, -1);
            return alert;
        }

        /// <summary>Buttons answer 1000, 1001... in the order they are added.</summary>
        public NSButton AddButton(string title)
        {
            Add(title, 1000 + _buttons.Count(b => b.Item2 >= 1000));
            // The returned button is likewise a new object the alert does not keep.
            return new NSButton { Title = title };
        }

        /// <summary>Prints the alert and reads the title or 1-based number of the button pressed.</summary>
        public nint RunModal()
        {
            var buttons = _buttons.Count > 0 ? _buttons : new List<Tuple<string, long>> { Tuple.Create("OK", 1000L) };
            WindowServer.Print("[alert] " + MessageText + " | " + InformativeText + " | " + string.Join(", ", buttons.Select(b => b.Item1)));
            while (true)
            {
                var answer = WindowServer.ReadAnswer().Trim();
                var button = int.TryParse(answer, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) && number >= 1 && number <= buttons.Count
                    ? buttons[number - 1]
                    : buttons.FirstOrDefault(b => string.Equals(b.Item1, answer, StringComparison.OrdinalIgnoreCase));
                if (button != null)
                {
                    return (nint)button.Item2;
                }

                WindowServer.Print("[refused] " + answer + " (the alert's buttons are " + string.Join(", ", buttons.Select(b => b.Item1)) + ")");
            }
        }

        /// <summary>As a sheet on the window, answered as a modal alert.</summary>
        public nint RunSheetModal(NSWindow window, NSApplication application)
        {
            return RunModal();
        }

        private void Add(string title, long code)
        {
            if (!string.IsNullOrEmpty(title))
            {
                _buttons.Add(Tuple.Create(title, code));
            }
        }
    }

    public class NSSavePanel : NSPanel
    {
        public NSSavePanel()
        {
            Title = "Save";
        }

        public string[] AllowedFileTypes { get; set; }

        public bool AllowsOtherFileTypes { get; set; }

        public string NameFieldStringValue { get; set; } = string.Empty;

        public string Prompt { get; set; }

        public NSUrl Url => Chosen.FirstOrDefault();

        internal NSUrl[] Chosen { get; set; } = new NSUrl[0];

        /// <summary>Prints the panel and reads the answer: 1 (OK) with a path, 0 on an empty line.</summary>
        public nint RunModal()
        {
            Announce();
            return Answer(WindowServer.ReadAnswer());
        }

        /// <summary>Shows the panel as a sheet; the next line read answers it and the callback runs.</summary>
        public void BeginSheet(NSWindow window, Action<nint> onComplete)
        {
            Announce();
            WindowServer.Prompt(line => onComplete(Answer(line)));
        }

        private void Announce()
        {
            var kind = this is NSOpenPanel ? "[open panel] " : "[save panel] ";
            WindowServer.Print(kind + Title + (NameFieldStringValue.Length > 0 ? " | " + NameFieldStringValue : string.Empty));
        }

        private nint Answer(string line)
        {
            // Several ';'-separated paths are accepted by both panels, whatever
            // AllowsMultipleSelection, CanChooseFiles or CanChooseDirectories say, and no path is
            // checked to exist. The real panels enforce those settings.
            var paths = line.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
            if (paths.Count == 0)
            {
                Chosen = new NSUrl[0];
                return 0;
            }

            Chosen = paths.Select(p => NSUrl.FromFilename(WithExtension(p))).ToArray();
            return 1;
        }

        private string WithExtension(string path)
        {
            if (this is NSOpenPanel || AllowedFileTypes == null || AllowedFileTypes.Length == 0)
            {
                return path;
            }

            var extension = Path.GetExtension(path).TrimStart('.');
            return AllowedFileTypes.Contains(extension, StringComparer.OrdinalIgnoreCase) || (AllowsOtherFileTypes && extension.Length > 0)
                ? path
                : path + "." + AllowedFileTypes[0];
        }
    }

    public class NSOpenPanel : NSSavePanel
    {
        public NSOpenPanel()
        {
            Title = "Open";
        }

        public bool AllowsMultipleSelection { get; set; }

        public bool CanChooseFiles { get; set; } = true;

        public bool CanChooseDirectories { get; set; }

        public NSUrl[] Urls => Chosen;
    }
}
