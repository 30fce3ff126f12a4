// Stand-in for the Java interop layer of Xamarin.Android (Java.Lang, Java.IO, Java.Net,
// Java.Interop, Android.Runtime): plain .NET objects, files on this machine's disk.
using System;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable { }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            // This is a plain cast, so an object that is not already a TResult throws
            // InvalidCastException, whereas Xamarin.Android's JavaCast wraps the object when its
            // Java type fits.
            return (TResult)instance;
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Java.Interop
{
    /// <summary>Marks a method that a layout's android:onClick names.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public virtual void Dispose() { }

        public static implicit operator Object(int value) => new Boxed(value);
        public static implicit operator Object(int? value) => value.HasValue ? new Boxed(value.Value) : null;
        public static implicit operator Object(string value) => value == null ? null : new Boxed(value);
    }

    /// <summary>A .NET value carried where Java expects an object (Integer, String).</summary>
    public sealed class Boxed : Object, IConvertible
    {
        public Boxed(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() => Value.ToString();
        public override bool Equals(object obj) => obj is Boxed b && Equals(Value, b.Value);
        public override int GetHashCode() => Value.GetHashCode();
        IConvertible C => (IConvertible)Value;
        public TypeCode GetTypeCode() => C.GetTypeCode();
        public bool ToBoolean(IFormatProvider p) => C.ToBoolean(p);
        public byte ToByte(IFormatProvider p) => C.ToByte(p);
        public char ToChar(IFormatProvider p) => C.ToChar(p);
        public DateTime ToDateTime(IFormatProvider p) => C.ToDateTime(p);
        public decimal ToDecimal(IFormatProvider p) => C.ToDecimal(p);
        public double ToDouble(IFormatProvider p) => C.ToDouble(p);
        public short ToInt16(IFormatProvider p) => C.ToInt16(p);
        public int ToInt32(IFormatProvider p) => C.ToInt32(p);
        public long ToInt64(IFormatProvider p) => C.ToInt64(p);
        public sbyte ToSByte(IFormatProvider p) => C.ToSByte(p);
        public float ToSingle(IFormatProvider p) => C.ToSingle(p);
        public string ToString(IFormatProvider p) => C.ToString(p);
        public object ToType(Type t, IFormatProvider p) => C.ToType(t, p);
        public ushort ToUInt16(IFormatProvider p) => C.ToUInt16(p);
        public uint ToUInt32(IFormatProvider p) => C.ToUInt32(p);
        public ulong ToUInt64(IFormatProvider p) => C.ToUInt64(p);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public File(Java.Net.URI uri) : this(uri.Path) { }

        public string AbsolutePath { get; }
        public string Path => AbsolutePath;

        public bool Delete()
        {
            if (System.IO.File.Exists(AbsolutePath)) { System.IO.File.Delete(AbsolutePath); return true; }
            // Directory.Delete throws on a non-empty directory, whereas Java's delete returns
            // false.
            if (System.IO.Directory.Exists(AbsolutePath)) { System.IO.Directory.Delete(AbsolutePath); return true; }
            return false;
        }

        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            // The directory is created here. In Java, a missing directory raises IOException and a
            // null directory means the default temp folder, but here null throws. A null suffix
            // stays empty here rather than becoming ".tmp".
            System.IO.Directory.CreateDirectory(directory.AbsolutePath);
            string path;
            do path = System.IO.Path.Combine(directory.AbsolutePath, prefix + Guid.NewGuid().ToString("N").Substring(0, 12) + suffix);
            while (System.IO.File.Exists(path));
            System.IO.File.WriteAllBytes(path, Array.Empty<byte>());
            return new File(path);
        }

        public override string ToString() => AbsolutePath;
    }
}

namespace Java.Net
{
    public class URI : Java.Lang.Object
    {
        readonly System.Uri uri;
        URI(System.Uri uri) { this.uri = uri; }

        public static URI Create(string str) => new URI(new System.Uri(str, UriKind.RelativeOrAbsolute));

        /// <summary>As Java reads it: "file:/a/b" (which .NET leaves relative) has the path "/a/b".</summary>
        public string Path => uri.IsAbsoluteUri ? System.Uri.UnescapeDataString(uri.AbsolutePath)
            : uri.OriginalString.StartsWith("file:/") ? System.Uri.UnescapeDataString(uri.OriginalString.Substring(5)) : uri.OriginalString;

        public override string ToString() => uri.ToString();
    }
}
