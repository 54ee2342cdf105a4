// Stand-in for AppKit: the Foundation types the app uses, held in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AppKit;
using CoreFoundation;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = true)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }

        public ExportAttribute(string selector)
        {
            Selector = selector;
        }

        public string Selector { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ActionAttribute : ExportAttribute
    {
        public ActionAttribute()
        {
        }

        public ActionAttribute(string selector) : base(selector)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class OutletAttribute : Attribute
    {
        public OutletAttribute()
        {
        }

        public OutletAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute()
        {
        }

        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, bool isWrapper)
        {
            Name = name;
            IsWrapper = isWrapper;
        }

        public string Name { get; set; }

        public bool IsWrapper { get; set; }
    }

    public class NSObject : IDisposable
    {
        public NSObject()
        {
        }

        public NSObject(IntPtr handle)
        {
        }

        /// <summary>
        /// Always zero in this stub, whereas in Xamarin.Mac it is the pointer to the native
        /// Objective-C object.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        [Export("awakeFromNib")]
        public virtual void AwakeFromNib()
        {
        }

        /// <summary>Runs the action at once on the main thread; from another thread it queues and waits.</summary>
        public void InvokeOnMainThread(Action action)
        {
            DispatchQueue.MainQueue.DispatchSync(action);
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            DispatchQueue.MainQueue.DispatchAsync(action);
        }

        public static NSObject FromObject(object obj)
        {
            switch (obj)
            {
                case null:
                    return null;
                case NSObject o:
                    return o;
                case string s:
                    return new NSString(s);
                case bool b:
                    return new NSNumber(b ? 1 : 0);
                case nint n:
                    return new NSNumber((long)n);
                case nfloat f:
                    return new NSNumber((double)f);
                case DateTime d:
                    return (NSDate)d;
                default:
                    if (obj is IConvertible)
                    {
                        return new NSNumber(Convert.ToDouble(obj, CultureInfo.InvariantCulture));
                    }

                    throw new ArgumentException("Cannot wrap " + obj.GetType() + " in an NSObject");
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class NSString : NSObject
    {
        private readonly string _value;

        public NSString(string value)
        {
            _value = value ?? string.Empty;
        }

        public override string ToString() => _value;

        public override bool Equals(object obj) => obj is NSString s && s._value == _value;

        public override int GetHashCode() => _value.GetHashCode();
    }

    public class NSNumber : NSObject
    {
        /// <summary>
        /// Every number is held as a double in this stub, so a long beyond 2^53 loses precision and
        /// Int32Value and Int64Value truncate, unlike Foundation's NSNumber, which keeps the
        /// integer type it was made with.
        /// </summary>
        private readonly double _value;

        public NSNumber(double value)
        {
            _value = value;
        }

        public NSNumber(int value) : this((double)value)
        {
        }

        public int Int32Value => (int)_value;

        public long Int64Value => (long)_value;

        public double DoubleValue => _value;

        public bool BoolValue => _value != 0;

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is NSNumber n && n._value == _value;

        public override int GetHashCode() => _value.GetHashCode();
    }

    public class NSUrl : NSObject
    {
        public NSUrl(string urlString)
        {
            AbsoluteString = urlString;
        }

        public static NSUrl FromFilename(string path) => new NSUrl(new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri);

        public string AbsoluteString { get; }

        public string Path => Uri.TryCreate(AbsoluteString, UriKind.Absolute, out var uri) ? (uri.IsFile ? uri.LocalPath : uri.AbsolutePath) : AbsoluteString;

        public override string ToString() => AbsoluteString;

        public override bool Equals(object obj) => obj is NSUrl u && u.AbsoluteString == AbsoluteString;

        public override int GetHashCode() => AbsoluteString.GetHashCode();
    }

    public class NSUrlRequest : NSObject
    {
        public NSUrlRequest(NSUrl url)
        {
            Url = url;
        }

        public NSUrl Url { get; }
    }

    public class NSData : NSObject
    {
        private readonly byte[] _bytes;

        private NSData(byte[] bytes)
        {
            _bytes = bytes;
        }

        public static NSData FromString(string s) => new NSData(Encoding.UTF8.GetBytes(s ?? string.Empty));

        public static implicit operator NSData(string s) => FromString(s);

        /// <summary>
        /// Decodes the bytes as UTF-8 text in this stub, whereas Foundation's description shows the
        /// bytes themselves.
        /// </summary>
        public override string ToString() => Encoding.UTF8.GetString(_bytes);
    }

    public class NSDate : NSObject
    {
        private readonly DateTime _value;

        private NSDate(DateTime value)
        {
            _value = value;
        }

        public static NSDate Now => new NSDate(DateTime.Now);

        public static explicit operator DateTime(NSDate d) => d._value;

        public static explicit operator NSDate(DateTime d) => new NSDate(d);

        /// <summary>
        /// Gives only the date in this stub, unlike Foundation, whose description also includes the
        /// time and time zone.
        /// </summary>
        public override string ToString() => _value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is NSDate d && d._value == _value;

        public override int GetHashCode() => _value.GetHashCode();
    }

    public class NSDictionary : NSObject
    {
        private readonly Dictionary<NSObject, NSObject> _items = new Dictionary<NSObject, NSObject>();

        public NSDictionary()
        {
        }

        internal NSDictionary(params NSObject[] keysAndValues)
        {
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                _items[keysAndValues[i]] = keysAndValues[i + 1];
            }
        }

        public NSObject this[NSObject key] => _items.TryGetValue(key, out var value) ? value : null;

        public nuint Count => (nuint)_items.Count;
    }

    public class NSNotification : NSObject
    {
        internal NSNotification(string name, NSObject obj)
        {
            Name = name;
            Object = obj;
        }

        public string Name { get; }

        public NSObject Object { get; }
    }

    public class NSCoder : NSObject
    {
    }

    /// <summary>Attributed text; from HTML data it keeps the plain text of the markup.</summary>
    public class NSAttributedString : NSObject
    {
        public NSAttributedString(string str)
        {
            Value = str ?? string.Empty;
        }

        public NSAttributedString(NSData data, NSUrl url, out NSDictionary resultDocumentAttributes)
        {
            // The URL is ignored and the document attributes come back empty in this stub, whereas
            // AppKit parses the HTML into styled text; here only the plain text left by HtmlToText
            // survives.
            resultDocumentAttributes = new NSDictionary();
            Value = HtmlToText(data.ToString());
        }

        public string Value { get; }

        internal static string HtmlToText(string html)
        {
            var text = Regex.Replace(html ?? string.Empty, @"<\s*(br|/p|/div|/li|/h\d)\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            text = Regex.Replace(WebUtility.HtmlDecode(text), @"[ \t]+", " ");
            return string.Join("\n", text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
        }

        public override string ToString() => Value;
    }

    public class NSIndexSet : NSObject, IEnumerable<nuint>
    {
        private readonly SortedSet<nuint> _indexes;

        public NSIndexSet()
        {
            _indexes = new SortedSet<nuint>();
        }

        public NSIndexSet(nint index) : this()
        {
            _indexes.Add((nuint)(ulong)(long)index);
        }

        public static NSIndexSet FromArray(int[] items)
        {
            var set = new NSIndexSet();
            foreach (var i in items)
            {
                set._indexes.Add((nuint)i);
            }

            return set;
        }

        public nuint Count => (nuint)_indexes.Count;

        public bool Contains(nuint index) => _indexes.Contains(index);

        public IEnumerator<nuint> GetEnumerator() => _indexes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NSAutoreleasePool : NSObject
    {
    }

    public enum NSRunLoopMode
    {
        Default,
        Common,
        ConnectionReply,
        ModalPanel,
        EventTracking,
        Other
    }

    public class NSRunLoop : NSObject
    {
        private static readonly NSRunLoop _main = new NSRunLoop();

        /// <summary>
        /// Every thread gets the main run loop in this stub, unlike Foundation, where each thread
        /// has its own.
        /// </summary>
        public static NSRunLoop Current => _main;

        public static NSRunLoop Main => _main;

        /// <summary>Runs the main-thread work already queued, then returns.</summary>
        public NSDate LimitDateForMode(NSRunLoopMode mode)
        {
            // The mode is ignored and the result is simply now, unlike Foundation, which returns
            // the fire date of the next timer for that mode.
            WindowServer.RunQueuedWork();
            return NSDate.Now;
        }
    }

    public class NSThread : NSObject
    {
        private readonly Thread _thread;

        private NSThread(Thread thread)
        {
            _thread = thread;
        }

        public static NSThread Current => new NSThread(Thread.CurrentThread);

        public static bool IsMain => WindowServer.IsMainThread;

        public bool IsMainThread => _thread == Thread.CurrentThread ? WindowServer.IsMainThread : _thread == WindowServer.MainThread;
    }

    public class NSBundle : NSObject
    {
        public static NSBundle MainBundle { get; } = new NSBundle();

        /// <summary>
        /// The app's base directory in this stub, not the Contents/Resources folder of a macOS app
        /// bundle.
        /// </summary>
        public string ResourcePath => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>Loads NAME.xib with the given File's Owner: outlets, actions, AwakeFromNib; no WindowDidLoad.</summary>
        public bool LoadNib(string nibName, NSObject owner)
        {
            return NibLoader.Load(nibName, owner, false);
        }
    }
}
