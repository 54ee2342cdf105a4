// Stand-in for AppKit: responders, windows, panels and window controllers.
using System;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    [Flags]
    public enum NSEventModifierMask : ulong
    {
        AlphaShiftKeyMask = 1 << 16,
        ShiftKeyMask = 1 << 17,
        ControlKeyMask = 1 << 18,
        AlternateKeyMask = 1 << 19,
        CommandKeyMask = 1 << 20
    }

    public class NSEvent : NSObject
    {
        internal NSEvent(NSEventModifierMask modifierFlags, ushort keyCode)
        {
            ModifierFlags = modifierFlags;
            KeyCode = keyCode;
        }

        public NSEventModifierMask ModifierFlags { get; }

        public ushort KeyCode { get; }
    }

    public class NSResponder : NSObject
    {
        public NSResponder()
        {
        }

        public NSResponder(IntPtr handle) : base(handle)
        {
        }

        public NSResponder(NSCoder coder)
        {
        }

        public virtual NSMenu Menu { get; set; }

        [Export("keyDown:")]
        public virtual void KeyDown(NSEvent theEvent)
        {
        }

        [Export("acceptsFirstResponder")]
        public virtual bool AcceptsFirstResponder()
        {
            return false;
        }
    }

    public class NSWindow : NSResponder
    {
        private string _title = string.Empty;
        private NSView _contentView;

        public NSWindow()
        {
        }

        public NSWindow(IntPtr handle) : base(handle)
        {
        }

        public NSWindow(NSCoder coder) : base(coder)
        {
        }

        public string Title
        {
            get => _title;
            set
            {
                var changed = _title != (value ?? string.Empty);
                _title = value ?? string.Empty;
                if (changed && IsVisible && SheetParent == null)
                {
                    WindowServer.Print("[title] " + _title);
                }
            }
        }

        public NSView ContentView
        {
            get => _contentView;
            set
            {
                _contentView = value;
                if (value != null)
                {
                    value.OwnerWindow = this;
                }
            }
        }

        public NSToolbar Toolbar { get; set; }

        public NSColor BackgroundColor { get; set; }

        public NSObject WeakDelegate { get; set; }

        public NSWindowDelegate Delegate
        {
            get => WeakDelegate as NSWindowDelegate;
            set => WeakDelegate = value;
        }

        public NSWindowController WindowController { get; internal set; }

        public NSResponder FirstResponder { get; private set; }

        public bool IsVisible { get; internal set; }

        /// <summary>
        /// Always false in this stub, since nothing here ever miniaturizes a window.
        /// </summary>
        public bool IsMiniaturized => false;

        public bool ReleasedWhenClosed { get; set; }

        public bool IsSheet => SheetParent != null;

        internal NSWindow SheetParent { get; set; }

        /// <summary>The File's Owner of the nib the window came from: its outlets name the window's controls.</summary>
        internal object NibOwner { get; set; }

        /// <summary>
        /// Always accepts and returns true, unlike AppKit, which asks the current responder to
        /// resign and the new one to accept and returns false if either refuses.
        /// </summary>
        public bool MakeFirstResponder(NSResponder aResponder)
        {
            FirstResponder = aResponder;
            return true;
        }

        /// <summary>
        /// Empty in this stub, while AppKit moves the window near the center of the screen.
        /// </summary>
        public void Center()
        {
        }

        public void MakeKeyAndOrderFront(NSObject sender)
        {
            WindowServer.Show(this, true);
        }

        public void OrderFront(NSObject sender)
        {
            WindowServer.Show(this, false);
        }

        public void OrderOut(NSObject sender)
        {
            WindowServer.Hide(this, false);
        }

        public virtual void Close()
        {
            WindowServer.Hide(this, true);
        }

        /// <summary>As the close button: asks the delegate's windowShouldClose: first.</summary>
        public void PerformClose(NSObject sender)
        {
            if (!Messaging.TrySend(WeakDelegate, "windowShouldClose:", out var answer, this) || !(answer is bool close) || close)
            {
                Close();
            }
        }
    }

    public class NSPanel : NSWindow
    {
        public NSPanel()
        {
        }

        public NSPanel(IntPtr handle) : base(handle)
        {
        }

        public NSPanel(NSCoder coder) : base(coder)
        {
        }
    }

    public class NSWindowDelegate : NSObject
    {
        [Export("windowShouldClose:")]
        public virtual bool WindowShouldClose(NSObject sender)
        {
            return true;
        }
    }

    public class NSWindowController : NSResponder
    {
        private readonly string _nibName;
        private NSWindow _window;
        private bool _loaded;

        public NSWindowController()
        {
        }

        public NSWindowController(IntPtr handle) : base(handle)
        {
        }

        public NSWindowController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>The nib is loaded when Window is first asked for; WindowDidLoad follows.</summary>
        public NSWindowController(string windowNibName)
        {
            _nibName = windowNibName;
        }

        public NSWindowController(NSWindow window)
        {
            Window = window;
        }

        public string WindowNibName => _nibName;

        public bool IsWindowLoaded => _window != null;

        public virtual NSWindow Window
        {
            get
            {
                if (!_loaded && _nibName != null)
                {
                    _loaded = true;
                    NibLoader.Load(_nibName, this, true);
                    WindowDidLoad();
                }

                return _window;
            }
            set
            {
                _loaded = true;
                _window = value;
                if (value != null)
                {
                    value.WindowController = this;
                }
            }
        }

        public virtual void WindowDidLoad()
        {
        }

        public virtual void ShowWindow(NSObject sender)
        {
            Window?.MakeKeyAndOrderFront(sender);
        }

        public virtual void Close()
        {
            Window?.Close();
        }
    }
}
