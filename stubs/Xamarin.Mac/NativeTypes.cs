// Stand-in for AppKit: Xamarin.Mac's native-sized numbers nint, nuint and nfloat (64-bit).
using System.Globalization;

namespace System
{
    public struct nint : IComparable, IComparable<nint>, IEquatable<nint>, IFormattable
    {
        private readonly long _v;

        public nint(long v)
        {
            _v = v;
        }

        public static implicit operator nint(int v) => new nint(v);
        public static implicit operator nint(IntPtr v) => new nint((long)v);
        public static explicit operator nint(long v) => new nint(v);
        public static explicit operator nint(uint v) => new nint(v);
        public static explicit operator nint(ulong v) => new nint((long)v);
        public static explicit operator nint(double v) => new nint((long)v);
        public static explicit operator nint(nuint v) => new nint((long)(ulong)v);
        public static implicit operator long(nint v) => v._v;
        public static implicit operator double(nint v) => v._v;
        public static explicit operator int(nint v) => (int)v._v;
        public static explicit operator uint(nint v) => (uint)v._v;
        public static explicit operator ulong(nint v) => (ulong)v._v;

        public static nint operator +(nint a, nint b) => new nint(a._v + b._v);
        public static nint operator -(nint a, nint b) => new nint(a._v - b._v);
        public static nint operator *(nint a, nint b) => new nint(a._v * b._v);
        public static nint operator /(nint a, nint b) => new nint(a._v / b._v);
        public static nint operator %(nint a, nint b) => new nint(a._v % b._v);
        public static nint operator -(nint a) => new nint(-a._v);
        public static nint operator ++(nint a) => new nint(a._v + 1);
        public static nint operator --(nint a) => new nint(a._v - 1);
        public static bool operator ==(nint a, nint b) => a._v == b._v;
        public static bool operator !=(nint a, nint b) => a._v != b._v;
        public static bool operator <(nint a, nint b) => a._v < b._v;
        public static bool operator >(nint a, nint b) => a._v > b._v;
        public static bool operator <=(nint a, nint b) => a._v <= b._v;
        public static bool operator >=(nint a, nint b) => a._v >= b._v;

        public int CompareTo(nint other) => _v.CompareTo(other._v);
        public int CompareTo(object obj) => obj is nint n ? CompareTo(n) : 1;
        public bool Equals(nint other) => _v == other._v;
        public override bool Equals(object obj) => obj is nint n && n._v == _v;
        public override int GetHashCode() => _v.GetHashCode();
        public override string ToString() => _v.ToString(CultureInfo.CurrentCulture);
        public string ToString(string format, IFormatProvider provider) => _v.ToString(format, provider);
    }

    public struct nuint : IComparable, IComparable<nuint>, IEquatable<nuint>, IFormattable
    {
        private readonly ulong _v;

        public nuint(ulong v)
        {
            _v = v;
        }

        public static implicit operator nuint(uint v) => new nuint(v);
        public static explicit operator nuint(int v) => new nuint((ulong)v);
        public static explicit operator nuint(long v) => new nuint((ulong)v);
        public static explicit operator nuint(ulong v) => new nuint(v);
        public static implicit operator ulong(nuint v) => v._v;
        public static explicit operator int(nuint v) => (int)v._v;
        public static explicit operator uint(nuint v) => (uint)v._v;
        public static explicit operator long(nuint v) => (long)v._v;

        public static bool operator ==(nuint a, nuint b) => a._v == b._v;
        public static bool operator !=(nuint a, nuint b) => a._v != b._v;
        public static bool operator <(nuint a, nuint b) => a._v < b._v;
        public static bool operator >(nuint a, nuint b) => a._v > b._v;
        public static bool operator <=(nuint a, nuint b) => a._v <= b._v;
        public static bool operator >=(nuint a, nuint b) => a._v >= b._v;

        public int CompareTo(nuint other) => _v.CompareTo(other._v);
        public int CompareTo(object obj) => obj is nuint n ? CompareTo(n) : 1;
        public bool Equals(nuint other) => _v == other._v;
        public override bool Equals(object obj) => obj is nuint n && n._v == _v;
        public override int GetHashCode() => _v.GetHashCode();
        public override string ToString() => _v.ToString(CultureInfo.CurrentCulture);
        public string ToString(string format, IFormatProvider provider) => _v.ToString(format, provider);
    }

    public struct nfloat : IComparable, IComparable<nfloat>, IEquatable<nfloat>, IFormattable
    {
        private readonly double _v;

        public nfloat(double v)
        {
            _v = v;
        }

        public static implicit operator nfloat(float v) => new nfloat(v);
        public static implicit operator nfloat(int v) => new nfloat(v);
        public static implicit operator nfloat(long v) => new nfloat(v);
        public static implicit operator nfloat(nint v) => new nfloat((long)v);
        public static explicit operator nfloat(double v) => new nfloat(v);
        public static implicit operator double(nfloat v) => v._v;
        public static explicit operator float(nfloat v) => (float)v._v;
        public static explicit operator int(nfloat v) => (int)v._v;
        public static explicit operator long(nfloat v) => (long)v._v;

        public static nfloat operator +(nfloat a, nfloat b) => new nfloat(a._v + b._v);
        public static nfloat operator -(nfloat a, nfloat b) => new nfloat(a._v - b._v);
        public static nfloat operator *(nfloat a, nfloat b) => new nfloat(a._v * b._v);
        public static nfloat operator /(nfloat a, nfloat b) => new nfloat(a._v / b._v);
        public static bool operator ==(nfloat a, nfloat b) => a._v == b._v;
        public static bool operator !=(nfloat a, nfloat b) => a._v != b._v;
        public static bool operator <(nfloat a, nfloat b) => a._v < b._v;
        public static bool operator >(nfloat a, nfloat b) => a._v > b._v;
        public static bool operator <=(nfloat a, nfloat b) => a._v <= b._v;
        public static bool operator >=(nfloat a, nfloat b) => a._v >= b._v;

        public int CompareTo(nfloat other) => _v.CompareTo(other._v);
        public int CompareTo(object obj) => obj is nfloat n ? CompareTo(n) : 1;
        public bool Equals(nfloat other) => _v == other._v;
        public override bool Equals(object obj) => obj is nfloat n && n._v == _v;
        public override int GetHashCode() => _v.GetHashCode();
        public override string ToString() => _v.ToString(CultureInfo.CurrentCulture);
        public string ToString(string format, IFormatProvider provider) => _v.ToString(format, provider);
    }
}
