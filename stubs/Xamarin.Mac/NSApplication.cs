// Stand-in for AppKit: the application object, its delegate, modal loops, modal sessions and sheets.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public enum NSRunResponse : long
    {
        Stopped = -1000,
        Aborted = -1001,
        Continues = -1002
    }

    public enum NSRequestUserAttentionType : ulong
    {
        CriticalRequest = 0,
        InformationalRequest = 10
    }

    public class NSApplication : NSResponder
    {
        private sealed class Modal
        {
            public NSWindow Window;
            public long? Code;
        }

        private static NSApplication _shared;
        private readonly List<Modal> _modals = new List<Modal>();
        private readonly Dictionary<IntPtr, Modal> _sessions = new Dictionary<IntPtr, Modal>();
        private int _nextSession;

        public static NSApplication SharedApplication => _shared ?? (_shared = new NSApplication());

        public NSObject WeakDelegate { get; set; }

        public NSApplicationDelegate Delegate
        {
            get => WeakDelegate as NSApplicationDelegate;
            set => WeakDelegate = value;
        }

        public NSMenu MainMenu { get; set; }

        public NSWindow KeyWindow => WindowServer.KeyWindow;

        public NSWindow[] Windows => WindowServer.Windows;

        public NSWindow ModalWindow
        {
            get
            {
                lock (_modals)
                {
                    return _modals.LastOrDefault()?.Window;
                }
            }
        }

        public static void Init()
        {
            WindowServer.ClaimMainThread();
        }

        /// <summary>Loads MainMenu.xib, sends applicationDidFinishLaunching: to the delegate and runs the loop until input ends.</summary>
        public static void Main(string[] args)
        {
            WindowServer.ClaimMainThread();
            var app = SharedApplication;
            NibLoader.Load("MainMenu", app, true);
            try
            {
                Messaging.TrySend(app.WeakDelegate, "applicationDidFinishLaunching:", out _, new NSNotification("NSApplicationDidFinishLaunchingNotification", app));
            }
            catch (Exception ex)
            {
                if (WindowServer.IsTerminated(ex))
                {
                    return;
                }

                WindowServer.ReportError(ex);
            }

            app.Run();
        }

        /// <summary>Runs the main loop on this thread until input ends or the app quits.</summary>
        public void Run()
        {
            WindowServer.Run();
        }

        [Export("terminate:")]
        public void Terminate(NSObject sender)
        {
            // Quits at once without sending applicationShouldTerminate: to the delegate, which
            // AppKit asks before terminating.
            WindowServer.Quit();
        }

        public nint RunModalForWindow(NSWindow theWindow)
        {
            var modal = Push(theWindow);
            try
            {
                WindowServer.RunLoop(() => modal.Code.HasValue);
            }
            finally
            {
                Pop(modal);
            }

            return (nint)(modal.Code ?? (long)NSRunResponse.Aborted);
        }

        public void StopModal()
        {
            StopModalWithCode((nint)(long)NSRunResponse.Stopped);
        }

        public void StopModalWithCode(nint returnCode)
        {
            lock (_modals)
            {
                var modal = _modals.LastOrDefault(m => !m.Code.HasValue);
                if (modal == null)
                {
                    return;
                }

                modal.Code = returnCode;
            }

            WindowServer.Enqueue(() => { }, false);
        }

        public void AbortModal()
        {
            StopModalWithCode((nint)(long)NSRunResponse.Aborted);
        }

        internal void AbortModalFor(NSWindow window)
        {
            lock (_modals)
            {
                foreach (var modal in _modals.Where(m => m.Window == window && !m.Code.HasValue))
                {
                    modal.Code = (long)NSRunResponse.Aborted;
                }
            }
        }

        public IntPtr BeginModalSession(NSWindow theWindow)
        {
            var session = new IntPtr(++_nextSession);
            _sessions[session] = Push(theWindow);
            return session;
        }

        /// <summary>Runs one step of the loop for the session: queued work, else one action.</summary>
        public nint RunModalSession(IntPtr session)
        {
            var modal = _sessions[session];
            if (!modal.Code.HasValue && !WindowServer.Step())
            {
                return (nint)(long)NSRunResponse.Aborted;
            }

            return (nint)(modal.Code ?? (long)NSRunResponse.Continues);
        }

        public void EndModalSession(IntPtr session)
        {
            if (_sessions.TryGetValue(session, out var modal))
            {
                _sessions.Remove(session);
                Pop(modal);
            }
        }

        private Modal Push(NSWindow window)
        {
            var modal = new Modal { Window = window };
            lock (_modals)
            {
                _modals.Add(modal);
            }

            WindowServer.Show(window, false);
            WindowServer.AddFront(window);
            return modal;
        }

        private void Pop(Modal modal)
        {
            lock (_modals)
            {
                _modals.Remove(modal);
            }

            WindowServer.RemoveFront(modal.Window);
        }

        public void BeginSheet(NSWindow sheet, NSWindow docWindow)
        {
            WindowServer.BeginSheet(sheet, docWindow);
        }

        public void EndSheet(NSWindow sheet)
        {
            WindowServer.EndSheet(sheet);
        }

        /// <summary>
        /// The return code is ignored here, whereas AppKit hands it to the sheet's completion
        /// handler.
        /// </summary>
        public void EndSheet(NSWindow sheet, nint returnCode)
        {
            WindowServer.EndSheet(sheet);
        }

        /// <summary>
        /// Ignores the request type, bounces nothing and always returns 0, where AppKit returns an
        /// identifier for the request while the application is inactive.
        /// </summary>
        public nint RequestUserAttention(NSRequestUserAttentionType requestType)
        {
            return 0;
        }
    }

    public class NSApplicationDelegate : NSObject
    {
        [Export("applicationDidFinishLaunching:")]
        public virtual void DidFinishLaunching(NSNotification notification)
        {
        }

        [Export("applicationShouldTerminateAfterLastWindowClosed:")]
        public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
        {
            return false;
        }
    }
}
