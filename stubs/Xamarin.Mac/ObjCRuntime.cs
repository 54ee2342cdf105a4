// Stand-in for AppKit: Objective-C messaging emulated by selector over [Export]/[Action] methods.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Foundation;

namespace ObjCRuntime
{
    /// <summary>
    /// Only the name is kept; the real Selector also registers it with the Objective-C runtime and
    /// carries its handle.
    /// </summary>
    public class Selector
    {
        public Selector(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// Sends a selector to an object: the method carrying [Export(selector)] (or [Action]) answers,
    /// the most derived first; the stand-in's own virtual members carry their selectors too.
    /// </summary>
    public static class Messaging
    {
        private static readonly ConcurrentDictionary<Tuple<Type, string>, MethodInfo> _cache =
            new ConcurrentDictionary<Tuple<Type, string>, MethodInfo>();

        /// <summary>True when the project's code (not only the stand-in) answers the selector.</summary>
        public static bool RespondsTo(object target, string selector)
        {
            var method = target == null ? null : Find(target.GetType(), selector);
            // Methods declared in this stub's own assembly are not counted, whereas
            // respondsToSelector: also answers YES for selectors the framework implements.
            return method != null && method.DeclaringType.Assembly != typeof(Messaging).Assembly;
        }

        internal static bool Answers(object target, string selector) => target != null && Find(target.GetType(), selector) != null;

        public static object Send(object target, string selector, params object[] args)
        {
            if (!TrySend(target, selector, out var result, args))
            {
                throw new InvalidOperationException("unrecognized selector " + selector + " sent to " + (target?.GetType().Name ?? "nil"));
            }

            return result;
        }

        public static bool TrySend(object target, string selector, out object result, params object[] args)
        {
            result = null;
            var method = target == null ? null : Find(target.GetType(), selector);
            if (method == null)
            {
                return false;
            }

            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : null;
            }

            try
            {
                result = method.Invoke(target, values);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }

            return true;
        }

        internal static long ToLong(object value) => value == null ? 0 : (long)Convert(value, typeof(long));

        private static MethodInfo Find(Type type, string selector)
        {
            return _cache.GetOrAdd(Tuple.Create(type, selector), key =>
            {
                for (var t = key.Item1; t != null; t = t.BaseType)
                {
                    var flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    var found = t.GetMethods(flags).FirstOrDefault(m => SelectorOf(m) == key.Item2);
                    if (found != null)
                    {
                        return found;
                    }
                }

                return null;
            });
        }

        private static string SelectorOf(MethodInfo method)
        {
            var export = method.GetCustomAttribute<ExportAttribute>(false)
                ?? method.GetBaseDefinition().GetCustomAttribute<ExportAttribute>(false);
            return export?.Selector;
        }

        private static object Convert(object value, Type to)
        {
            if (value == null || to.IsInstanceOfType(value))
            {
                return value;
            }

            if (value is IntPtr p)
            {
                value = (long)p;
            }

            if (value is nint n)
            {
                value = (long)n;
            }
            else if (value is nuint u)
            {
                value = (ulong)u;
            }
            else if (value is nfloat f)
            {
                value = (double)f;
            }

            if (to == typeof(nint))
            {
                return (nint)System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }

            if (to == typeof(nuint))
            {
                return (nuint)System.Convert.ToUInt64(value, CultureInfo.InvariantCulture);
            }

            if (to == typeof(nfloat))
            {
                return (nfloat)System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }

            return value is IConvertible && typeof(IConvertible).IsAssignableFrom(to)
                ? System.Convert.ChangeType(value, to, CultureInfo.InvariantCulture)
                : value;
        }
    }
}
