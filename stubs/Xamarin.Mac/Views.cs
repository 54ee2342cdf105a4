// Stand-in for AppKit: views and controls, keeping their state in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public enum NSCellStateValue : long
    {
        Mixed = -1,
        Off = 0,
        On = 1
    }

    public enum NSControlTint : ulong
    {
        Default = 0,
        Blue = 1,
        Graphite = 6,
        Clear = 7
    }

    /// <summary>
    /// AddSubview puts a view at the end of the list, as AppKit does.
    /// </summary>
    public class NSView : NSResponder
    {
        private readonly List<NSView> _subviews = new List<NSView>();

        public NSView()
        {
        }

        public NSView(IntPtr handle) : base(handle)
        {
        }

        public NSView(NSCoder coder) : base(coder)
        {
        }

        public virtual NSView[] Subviews => _subviews.ToArray();

        public NSView Superview { get; private set; }

        public NSWindow Window => OwnerWindow ?? Superview?.Window;

        public bool Hidden { get; set; }

        public bool IsHiddenOrHasHiddenAncestor => Hidden || (Superview?.IsHiddenOrHasHiddenAncestor ?? false);

        public string Identifier { get; set; }

        internal NSWindow OwnerWindow { get; set; }

        /// <summary>Every view below this one, also those a tab view does not show.</summary>
        internal virtual IEnumerable<NSView> AllSubviews => _subviews;

        public virtual void AddSubview(NSView aView)
        {
            aView.RemoveFromSuperview();
            _subviews.Add(aView);
            aView.Superview = this;
        }

        public void RemoveFromSuperview()
        {
            Superview?._subviews.Remove(this);
            Superview = null;
        }

        internal void Adopt(NSView view)
        {
            view.Superview = this;
        }
    }

    public class NSControl : NSView
    {
        private string _stringValue = string.Empty;

        public NSControl()
        {
        }

        public NSControl(IntPtr handle) : base(handle)
        {
        }

        public NSControl(NSCoder coder) : base(coder)
        {
        }

        public event EventHandler Activated;

        public bool Enabled { get; set; } = true;

        public Selector Action { get; set; }

        public NSObject Target { get; set; }

        public NSFont Font { get; set; } = new NSFont("Helvetica", 13);

        public virtual string StringValue
        {
            get => _stringValue;
            set => _stringValue = value ?? string.Empty;
        }

        public virtual double DoubleValue
        {
            get
            {
                var match = System.Text.RegularExpressions.Regex.Match(StringValue, @"^\s*[-+]?\d*\.?\d+");
                return match.Success ? double.Parse(match.Value, CultureInfo.InvariantCulture) : 0;
            }
            set => StringValue = value.ToString(CultureInfo.InvariantCulture);
        }

        public int IntValue
        {
            get => (int)DoubleValue;
            set => DoubleValue = value;
        }

        public NSAttributedString AttributedStringValue
        {
            get => new NSAttributedString(StringValue);
            set => StringValue = value?.Value;
        }

        /// <summary>As a user's use of the control: raises Activated, then sends the nib's action to its target.</summary>
        internal void SendUserAction()
        {
            Activated?.Invoke(this, EventArgs.Empty);
            WindowServer.SendAction(Action, Target, this);
        }
    }

    public class NSButton : NSControl
    {
        public NSButton()
        {
        }

        public NSButton(IntPtr handle) : base(handle)
        {
        }

        public NSButton(NSCoder coder) : base(coder)
        {
        }

        public string Title { get; set; } = string.Empty;

        public NSCellStateValue State { get; set; }

        public string KeyEquivalent { get; set; } = string.Empty;

        /// <summary>The nib's button type: push, check or radio.</summary>
        internal string Type { get; set; } = "push";

        internal bool IsToggle => Type == "check" || Type == "radio" || Type == "switch";

        /// <summary>A click: a checkbox toggles (a radio button turns on) before Activated and the action.</summary>
        public virtual void PerformClick(NSObject sender)
        {
            if (Type == "radio")
            {
                State = NSCellStateValue.On;
            }
            else if (IsToggle)
            {
                State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
            }

            SendUserAction();
        }
    }

    public class NSTextField : NSControl
    {
        public NSTextField()
        {
        }

        public NSTextField(IntPtr handle) : base(handle)
        {
        }

        public NSTextField(NSCoder coder) : base(coder)
        {
        }

        public bool Editable { get; set; } = true;

        public bool Selectable { get; set; } = true;

        public bool AllowsEditingTextAttributes { get; set; }

        public string PlaceholderString { get; set; }

        public NSObject WeakDelegate { get; set; }

        public NSTextFieldDelegate Delegate
        {
            get => WeakDelegate as NSTextFieldDelegate;
            set => WeakDelegate = value;
        }
    }

    public class NSSecureTextField : NSTextField
    {
    }

    public class NSTextFieldDelegate : NSObject
    {
        [Export("controlTextDidChange:")]
        public virtual void Changed(NSNotification notification)
        {
        }
    }

    public class NSTextView : NSView
    {
        private string _value = string.Empty;

        public string Value
        {
            get => _value;
            set => _value = value ?? string.Empty;
        }

        public bool Editable { get; set; } = true;
    }

    public class NSBox : NSView
    {
        private NSView _contentView;

        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// The content view starts as null and stays null until it is set. In AppKit a box comes
        /// with a content view of its own.
        /// </summary>
        public NSView ContentView
        {
            get => _contentView;
            set
            {
                _contentView?.RemoveFromSuperview();
                _contentView = value;
                if (value != null)
                {
                    AddSubview(value);
                }
            }
        }
    }

    public class NSScrollView : NSView
    {
        private NSView _documentView;

        public NSView DocumentView
        {
            get => _documentView;
            // The document view becomes a direct subview here, and a previous document view stays
            // among the subviews. AppKit places the document view inside the scroll view's clip
            // view and replaces the old one.
            set
            {
                _documentView = value;
                if (value != null)
                {
                    AddSubview(value);
                }
            }
        }
    }

    public class NSImageView : NSControl
    {
        public NSImage Image { get; set; }
    }

    public class NSProgressIndicator : NSView
    {
        public double DoubleValue { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; } = 100;

        public bool Indeterminate { get; set; }

        public bool UsesThreadedAnimation { get; set; }

        public NSControlTint ControlTint { get; set; }

        /// <summary>
        /// Starting and stopping do nothing in this stub. In AppKit they start and stop the
        /// animation of an indeterminate indicator.
        /// </summary>
        public void StartAnimation(NSObject sender)
        {
        }

        public void StopAnimation(NSObject sender)
        {
        }
    }

    public class NSSlider : NSControl
    {
        private double _value;

        public double MinValue { get; set; }

        public double MaxValue { get; set; } = 100;

        /// <summary>
        /// The value is stored as given, even outside MinValue and MaxValue. AppKit keeps a
        /// slider's value within that range.
        /// </summary>
        public override double DoubleValue
        {
            get => _value;
            set => _value = value;
        }

        public override string StringValue
        {
            get => _value.ToString(CultureInfo.InvariantCulture);
            set => _value = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;
        }
    }

    public class NSDatePicker : NSControl
    {
        public NSDate DateValue { get; set; } = NSDate.Now;

        public NSDate MinDate { get; set; }

        public NSDate MaxDate { get; set; }

        public override string StringValue
        {
            get => DateValue?.ToString() ?? string.Empty;
            set => DateValue = (NSDate)DateTime.Parse(value, CultureInfo.InvariantCulture);
        }
    }

    public class NSFont : NSObject
    {
        internal NSFont(string name, double size)
        {
            FontName = name;
            PointSize = (nfloat)size;
        }

        public string FontName { get; }

        public nfloat PointSize { get; }
    }

    public class NSColor : NSObject
    {
        /// <summary>
        /// Both factories ignore their arguments and give the same kind of empty color. AppKit
        /// builds the color from the pattern image, or from the white and alpha values.
        /// </summary>
        public static NSColor FromPatternImage(NSImage image) => new NSColor();

        public static NSColor FromCalibratedWhite(nfloat white, nfloat alpha) => new NSColor();
    }
}
