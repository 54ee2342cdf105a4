// Stand-in for AppKit: Xamarin.Mac's native-sized numbers nint, nuint and nfloat (64-bit).
using System.Globalization;

namespace System
{
    public struct nint : IComparable, IComparable<nint>, IEquatable<nint>, IFormattable
    {
        // Mono treats System.nint, nuint and nfloat of the Xamarin.Mac assembly as native types and needs the field named v.
        private readonly long v;

        public nint(long v)
        {
            this.v = v;
        }

        public static implicit operator nint(int v) => new nint(v);
        public static implicit operator nint(IntPtr v) => new nint((long)v);
        public static explicit operator nint(long v) => new nint(v);
        public static explicit operator nint(uint v) => new nint(v);
        public static explicit operator nint(ulong v) => new nint((long)v);
        public static explicit operator nint(double v) => new nint((long)v);
        public static explicit operator nint(nuint v) => new nint((long)(ulong)v);
        public static implicit operator long(nint v) => v.v;
        public static implicit operator double(nint v) => v.v;
        public static explicit operator int(nint v) => (int)v.v;
        public static explicit operator uint(nint v) => (uint)v.v;
        public static explicit operator ulong(nint v) => (ulong)v.v;

        /// <summary>
        /// Unlike Xamarin.Mac's nint, no bitwise or shift operators are declared, so such
        /// expressions go through the implicit conversion to long and yield a long.
        /// </summary>
        public static nint operator +(nint a, nint b) => new nint(a.v + b.v);
        public static nint operator -(nint a, nint b) => new nint(a.v - b.v);
        public static nint operator *(nint a, nint b) => new nint(a.v * b.v);
        public static nint operator /(nint a, nint b) => new nint(a.v / b.v);
        public static nint operator %(nint a, nint b) => new nint(a.v % b.v);
        public static nint operator -(nint a) => new nint(-a.v);
        public static nint operator ++(nint a) => new nint(a.v + 1);
        public static nint operator --(nint a) => new nint(a.v - 1);
        public static bool operator ==(nint a, nint b) => a.v == b.v;
        public static bool operator !=(nint a, nint b) => a.v != b.v;
        public static bool operator <(nint a, nint b) => a.v < b.v;
        public static bool operator >(nint a, nint b) => a.v > b.v;
        public static bool operator <=(nint a, nint b) => a.v <= b.v;
        public static bool operator >=(nint a, nint b) => a.v >= b.v;

        public int CompareTo(nint other) => v.CompareTo(other.v);
        public int CompareTo(object obj) => obj is nint n ? CompareTo(n) : 1;
        public bool Equals(nint other) => v == other.v;
        public override bool Equals(object obj) => obj is nint n && n.v == v;
        public override int GetHashCode() => v.GetHashCode();
        public override string ToString() => v.ToString(CultureInfo.CurrentCulture);
        public string ToString(string format, IFormatProvider provider) => v.ToString(format, provider);
    }

    public struct nuint : IComparable, IComparable<nuint>, IEquatable<nuint>, IFormattable
    {
        private readonly ulong v;

        public nuint(ulong v)
        {
            this.v = v;
        }

        public static implicit operator nuint(uint v) => new nuint(v);
        public static explicit operator nuint(int v) => new nuint((ulong)v);
        public static explicit operator nuint(long v) => new nuint((ulong)v);
        public static explicit operator nuint(ulong v) => new nuint(v);
        public static implicit operator ulong(nuint v) => v.v;
        public static explicit operator int(nuint v) => (int)v.v;
        public static explicit operator uint(nuint v) => (uint)v.v;
        public static explicit operator long(nuint v) => (long)v.v;

        /// <summary>
        /// Only comparisons are declared; without arithmetic operators, the sum of two nuint values
        /// goes through the implicit conversion to ulong and yields a ulong, unlike Xamarin.Mac's
        /// nuint.
        /// </summary>
        public static bool operator ==(nuint a, nuint b) => a.v == b.v;
        public static bool operator !=(nuint a, nuint b) => a.v != b.v;
        public static bool operator <(nuint a, nuint b) => a.v < b.v;
        public static bool operator >(nuint a, nuint b) => a.v > b.v;
        public static bool operator <=(nuint a, nuint b) => a.v <= b.v;
        public static bool operator >=(nuint a, nuint b) => a.v >= b.v;

        public int CompareTo(nuint other) => v.CompareTo(other.v);
        public int CompareTo(object obj) => obj is nuint n ? CompareTo(n) : 1;
        public bool Equals(nuint other) => v == other.v;
        public override bool Equals(object obj) => obj is nuint n && n.v == v;
        public override int GetHashCode() => v.GetHashCode();
        public override string ToString() => v.ToString(CultureInfo.CurrentCulture);
        public string ToString(string format, IFormatProvider provider) => v.ToString(format, provider);
    }

    public struct nfloat : IComparable, IComparable<nfloat>, IEquatable<nfloat>, IFormattable
    {
        private readonly double v;

        public nfloat(double v)
        {
            this.v = v;
        }

        public static implicit operator nfloat(float v) => new nfloat(v);
        public static implicit operator nfloat(int v) => new nfloat(v);
        public static implicit operator nfloat(long v) => new nfloat(v);
        public static implicit operator nfloat(nint v) => new nfloat((long)v);
        public static explicit operator nfloat(double v) => new nfloat(v);
        public static implicit operator double(nfloat v) => v.v;
        public static explicit operator float(nfloat v) => (float)v.v;
        public static explicit operator int(nfloat v) => (int)v.v;
        public static explicit operator long(nfloat v) => (long)v.v;

        /// <summary>
        /// Unlike Xamarin.Mac's nfloat, there is no remainder, unary minus or increment operator,
        /// so -x converts to double and gives a double.
        /// </summary>
        public static nfloat operator +(nfloat a, nfloat b) => new nfloat(a.v + b.v);
        public static nfloat operator -(nfloat a, nfloat b) => new nfloat(a.v - b.v);
        public static nfloat operator *(nfloat a, nfloat b) => new nfloat(a.v * b.v);
        public static nfloat operator /(nfloat a, nfloat b) => new nfloat(a.v / b.v);
        public static bool operator ==(nfloat a, nfloat b) => a.v == b.v;
        public static bool operator !=(nfloat a, nfloat b) => a.v != b.v;
        public static bool operator <(nfloat a, nfloat b) => a.v < b.v;
        public static bool operator >(nfloat a, nfloat b) => a.v > b.v;
        public static bool operator <=(nfloat a, nfloat b) => a.v <= b.v;
        public static bool operator >=(nfloat a, nfloat b) => a.v >= b.v;

        public int CompareTo(nfloat other) => v.CompareTo(other.v);
        public int CompareTo(object obj) => obj is nfloat n ? CompareTo(n) : 1;
        public bool Equals(nfloat other) => v == other.v;
        public override bool Equals(object obj) => obj is nfloat n && n.v == v;
        public override int GetHashCode() => v.GetHashCode();
        public override string ToString() => v.ToString(CultureInfo.CurrentCulture);
        public string ToString(string format, IFormatProvider provider) => v.ToString(format, provider);
    }
}
