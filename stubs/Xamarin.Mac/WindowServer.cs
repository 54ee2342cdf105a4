// Stand-in for AppKit: the window server is the terminal, with the main thread's queue and run loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public static partial class WindowServer
    {
        private sealed class Work
        {
            public Action Action;
            public ManualResetEventSlim Done;
        }

        private static readonly object _sync = new object();
        private static readonly Queue<Work> _queue = new Queue<Work>();
        private static readonly Stack<Action<string>> _prompts = new Stack<Action<string>>();
        private static readonly List<string> _log = new List<string>();
        private static readonly List<NSWindow> _shown = new List<NSWindow>();
        private static readonly List<NSWindow> _front = new List<NSWindow>();
        private static TextReader _input;
        private static TextWriter _output;
        private static int _generation;
        private static bool _readerRunning;
        private static string _line;
        private static bool _eof;
        private static bool _quit;
        private static string _waitFor;
        private static int _waitFrom;
        private static DateTime _waitUntil;
        private static int _depth;
        private static int _mark;
        private static int _logStart;
        private static DateTime _settleUntil;
        private static NSWindow _key;

        internal static Thread MainThread { get; private set; }

        /// <summary>Where the user's actions come from, one a line (standard input by default).</summary>
        public static TextReader Input
        {
            get => _input ?? Console.In;
            set
            {
                lock (_sync)
                {
                    _input = value;
                    _generation++;
                    _readerRunning = false;
                    _line = null;
                    _eof = false;
                    _waitFor = null;
                    if (_depth == 0)
                    {
                        _quit = false;
                        DropSheets();
                    }

                    Monitor.PulseAll(_sync);
                }
            }
        }

        /// <summary>Where what a person would see is printed, one line each (standard output by default).</summary>
        public static TextWriter Output
        {
            get => _output ?? Console.Out;
            set => _output = value;
        }

        internal static bool IsMainThread => MainThread == null || MainThread == Thread.CurrentThread;

        internal static NSWindow KeyWindow => _key != null && _key.IsVisible ? _key : null;

        /// <summary>The open sheet or modal window, else the key window.</summary>
        internal static NSWindow FrontWindow
        {
            get
            {
                for (int i = _front.Count - 1; i >= 0; i--)
                {
                    if (_front[i].IsVisible)
                    {
                        return _front[i];
                    }
                }

                return KeyWindow ?? (_shown.Count > 0 ? _shown[_shown.Count - 1] : null);
            }
        }

        internal static NSWindow[] Windows => _shown.ToArray();

        /// <summary>The thread that starts the app, runs a loop or loads a nib outside a loop is the main thread.</summary>
        internal static void ClaimMainThread()
        {
            if (_depth == 0)
            {
                MainThread = Thread.CurrentThread;
            }
        }

        internal static void Print(string text)
        {
            lock (_sync)
            {
                var line = (text ?? string.Empty).Replace("\r\n", "\\n").Replace("\n", "\\n");
                if (_mark > 1000)
                {
                    _log.RemoveRange(0, _mark);
                    _logStart += _mark;
                    _mark = 0;
                }

                _log.Add(line);
                Output.WriteLine(line);
                Output.Flush();
                Monitor.PulseAll(_sync);
            }
        }

        internal static void ReportError(Exception ex)
        {
            while ((ex is TargetInvocationException || ex is AggregateException) && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            if (ex is TerminatedException)
            {
                throw ex;
            }

            Print("[error] " + ex.GetType().FullName + ": " + ex.Message);
            Console.Error.WriteLine(ex);
        }

        internal static void Enqueue(Action action, bool wait)
        {
            var work = new Work { Action = action, Done = wait ? new ManualResetEventSlim() : null };
            lock (_sync)
            {
                _queue.Enqueue(work);
                Monitor.PulseAll(_sync);
            }

            work.Done?.Wait();
        }

        internal static void RunQueuedWork()
        {
            if (!IsMainThread)
            {
                return;
            }

            while (true)
            {
                Work work;
                lock (_sync)
                {
                    if (_queue.Count == 0)
                    {
                        return;
                    }

                    work = _queue.Dequeue();
                }

                RunWork(work);
            }
        }

        private static void RunWork(Work work)
        {
            try
            {
                work.Action();
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
            finally
            {
                work.Done?.Set();
            }
        }

        /// <summary>Runs the main loop on this thread until input ends or the app quits.</summary>
        internal static void Run()
        {
            ClaimMainThread();
            lock (_sync)
            {
                _quit = false;
            }

            try
            {
                RunLoop(() => false, true);
            }
            catch (Exception ex) when (IsTerminated(ex))
            {
            }
        }

        /// <summary>Unwinds the program from a nested loop or a question once it has quit or its input has ended, as terminating would.</summary>
        internal sealed class TerminatedException : Exception
        {
        }

        internal static bool IsTerminated(Exception ex)
        {
            while ((ex is TargetInvocationException || ex is AggregateException) && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            return ex is TerminatedException;
        }

        /// <summary>Runs steps (queued work first, else one action) until done or the end.</summary>
        internal static void RunLoop(Func<bool> done, bool main = false)
        {
            _depth++;
            try
            {
                while (!done() && Step())
                {
                }

                if (!main && !done())
                {
                    throw new TerminatedException();
                }
            }
            finally
            {
                _depth--;
            }
        }

        /// <summary>One step of the run loop; false once input has ended or the app quits.</summary>
        internal static bool Step()
        {
            if (!Next(out var work, out var line))
            {
                return false;
            }

            if (work != null)
            {
                RunWork(work);
                return true;
            }

            if (_prompts.Count > 0 && !IsMeta(line))
            {
                Consumed();
                var prompt = _prompts.Pop();
                Guard(() => prompt(line));
            }
            else
            {
                Guard(() => Perform(line));
            }

            lock (_sync)
            {
                _settleUntil = DateTime.UtcNow.AddMilliseconds(50);
            }

            return true;
        }

        /// <summary>Reads the user's answer to a modal alert or panel while main-thread work goes on; the end of input unwinds as terminating would.</summary>
        internal static string ReadAnswer()
        {
            while (Next(out var work, out var line))
            {
                if (work != null)
                {
                    RunWork(work);
                }
                else if (IsMeta(line))
                {
                    Guard(() => Perform(line));
                }
                else
                {
                    Consumed();
                    return line;
                }
            }

            throw new TerminatedException();
        }

        /// <summary>The next line is the answer of a sheet panel (it is handed to the callback from the loop).</summary>
        internal static void Prompt(Action<string> answer)
        {
            _prompts.Push(answer);
        }

        internal static void Quit()
        {
            Print("[quit]");
            lock (_sync)
            {
                _quit = true;
                Monitor.PulseAll(_sync);
            }
        }

        private static bool IsMeta(string line) => line.StartsWith("wait ") || line == "show" || line.StartsWith("show ");

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
        }

        private static void Consumed()
        {
            lock (_sync)
            {
                _mark = _log.Count;
            }
        }

        private static bool Next(out Work work, out string line)
        {
            work = null;
            line = null;
            lock (_sync)
            {
                while (true)
                {
                    if (_quit)
                    {
                        return false;
                    }

                    if (_queue.Count > 0)
                    {
                        work = _queue.Dequeue();
                        return true;
                    }

                    if (Waiting())
                    {
                        Monitor.Wait(_sync, 100);
                        continue;
                    }

                    if (_eof && _line == null)
                    {
                        return false;
                    }

                    if (_line != null)
                    {
                        var settle = _settleUntil - DateTime.UtcNow;
                        if (settle > TimeSpan.Zero)
                        {
                            Monitor.Wait(_sync, settle);
                            _settleUntil = DateTime.MinValue;
                            continue;
                        }

                        line = _line;
                        _line = null;
                        Monitor.PulseAll(_sync);
                        return true;
                    }

                    StartReader();
                    Monitor.Wait(_sync);
                }
            }
        }

        private static void StartReader()
        {
            if (_readerRunning)
            {
                return;
            }

            _readerRunning = true;
            var generation = _generation;
            var reader = Input;
            new Thread(() => ReadLines(reader, generation)) { IsBackground = true, Name = "WindowServer input" }.Start();
        }

        private static void ReadLines(TextReader reader, int generation)
        {
            while (true)
            {
                string line;
                try
                {
                    line = reader.ReadLine();
                }
                catch (Exception)
                {
                    line = null;
                }

                lock (_sync)
                {
                    if (generation != _generation)
                    {
                        return;
                    }

                    if (line == null)
                    {
                        _eof = true;
                        Monitor.PulseAll(_sync);
                        return;
                    }

                    _line = line;
                    Monitor.PulseAll(_sync);
                    while (_line != null && generation == _generation)
                    {
                        Monitor.Wait(_sync);
                    }

                    if (generation != _generation)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Holds the next action until a line printed since the last action contains the text, or until
        /// the control NAME of "NAME = VALUE" shows that value (120 s at most); main-thread work and the
        /// loops it ends go on meanwhile.
        /// </summary>
        private static void Wait(string text)
        {
            lock (_sync)
            {
                _waitFor = text;
                _waitFrom = _logStart + _mark;
                _waitUntil = DateTime.UtcNow.AddSeconds(120);
            }
        }

        /// <summary>Whether a pending wait still holds the input back (called under the lock).</summary>
        private static bool Waiting()
        {
            if (_waitFor == null)
            {
                return false;
            }

            for (int i = Math.Max(0, _waitFrom - _logStart); i < _log.Count; i++)
            {
                if (_log[i].Contains(_waitFor))
                {
                    _mark = Math.Max(_mark, i + 1);
                    _waitFor = null;
                    return false;
                }
            }

            // "wait NAME = VALUE" also holds until the control shows that value.
            var name = _waitFor.Split(' ')[0];
            var control = _waitFor.StartsWith(name + " = ") ? Lookup(name, FrontWindow) : null;
            if (control != null && (name + " = " + ValueOf(control)).StartsWith(_waitFor))
            {
                _waitFor = null;
                return false;
            }

            if (DateTime.UtcNow < _waitUntil)
            {
                return true;
            }

            var text = _waitFor;
            _waitFor = null;
            Print("[refused] wait " + text + " (not seen within 120 s)");
            return false;
        }

        internal static void Show(NSWindow window, bool makeKey)
        {
            if (!window.IsVisible)
            {
                window.IsVisible = true;
                _shown.Add(window);
                Print("[window] " + window.Title);
            }

            if (makeKey && window.SheetParent == null)
            {
                _key = window;
                _shown.Remove(window);
                _shown.Add(window);
            }
        }

        internal static void Hide(NSWindow window, bool closing)
        {
            if (window.SheetParent != null)
            {
                EndSheet(window);
                return;
            }

            if (!window.IsVisible)
            {
                return;
            }

            window.IsVisible = false;
            _shown.Remove(window);
            Print("[closed] " + window.Title);
            if (_key == window)
            {
                _key = _shown.FindLast(w => w.SheetParent == null);
            }

            if (closing && !(window is NSPanel) && !_shown.Exists(w => w.SheetParent == null && !(w is NSPanel)))
            {
                var app = NSApplication.SharedApplication;
                if (Messaging.TrySend(app.WeakDelegate, "applicationShouldTerminateAfterLastWindowClosed:", out var answer, app) && answer is bool quit && quit)
                {
                    // Here the app quits at once. AppKit's terminate would first ask the
                    // delegate's applicationShouldTerminate.
                    Quit();
                }
            }
        }

        /// <summary>Attaches the sheet; a parent not yet on screen comes with it.</summary>
        internal static void BeginSheet(NSWindow sheet, NSWindow parent)
        {
            if (parent != null && !parent.IsVisible && parent.SheetParent == null)
            {
                Show(parent, true);
            }

            sheet.SheetParent = parent ?? sheet;
            if (!sheet.IsVisible)
            {
                sheet.IsVisible = true;
                _shown.Add(sheet);
            }

            _front.Add(sheet);
            Print("[sheet] " + sheet.Title);
        }

        internal static void EndSheet(NSWindow sheet)
        {
            if (sheet.SheetParent == null)
            {
                return;
            }

            sheet.SheetParent = null;
            sheet.IsVisible = false;
            _shown.Remove(sheet);
            RemoveFront(sheet);
            Print("[sheet ended] " + sheet.Title);
        }

        /// <summary>Sends a control's action to its target, else along the front window's responder chain.</summary>
        internal static void SendAction(Selector action, NSObject target, NSObject sender)
        {
            if (action == null)
            {
                return;
            }

            var front = FrontWindow;
            var app = NSApplication.SharedApplication;
            // Only the front window's first responder itself is asked, not the views above it.
            // AppKit passes the action up from the first responder through each superview to the
            // window, and then tries the main window's chain as well.
            var chain = new object[] { front?.FirstResponder, front, front?.WindowController, front?.WeakDelegate, front?.NibOwner, app, app.WeakDelegate };
            Messaging.Send(target ?? chain.FirstOrDefault(r => Messaging.Answers(r, action.Name)), action.Name, sender);
        }

        /// <summary>A new input starts afresh: sheets and panels left open by the previous one are dropped.</summary>
        private static void DropSheets()
        {
            _prompts.Clear();
            foreach (var sheet in _front.Where(w => w.SheetParent != null).ToList())
            {
                sheet.SheetParent = null;
                sheet.IsVisible = false;
                _shown.Remove(sheet);
            }

            _front.Clear();
        }

        internal static void AddFront(NSWindow window) => _front.Add(window);

        internal static void RemoveFront(NSWindow window)
        {
            var i = _front.LastIndexOf(window);
            if (i >= 0)
            {
                _front.RemoveAt(i);
            }
        }
    }
}
