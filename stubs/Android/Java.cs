// Stand-in for Java.Lang, Java.Util and Java.Interop as Mono.Android gives them to the app: plain .NET objects, no Java VM.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    /// <summary>
    /// Plain .NET versions of the Java.Lang, Java.Util and Android.Runtime types: each object holds
    /// its value directly, Object converts to and from string and int, and JavaCast is an ordinary
    /// C# cast.
    /// </summary>
    public interface ICharSequence : IEnumerable<char> { int Length(); char CharAt(int index); string ToString(); }

    public class Object : IDisposable, Android.Runtime.IJavaObject
    {
        public Object() { }
        /// <summary>
        /// Always IntPtr.Zero in this stub, unlike Mono.Android, where a peer holds a JNI reference
        /// to its Java object.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
        public static implicit operator Object(string s) => s == null ? null : new String(s);
        public static implicit operator Object(int i) => new Integer(i);
        public static explicit operator string(Object o) => o?.ToString();
        public static explicit operator int(Object o) => o is Integer i ? i.Value : int.Parse(o.ToString());
        public T JavaCast<T>() where T : class => this as T;
    }

    public class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public int Length() => value.Length;
        public char CharAt(int index) => value[index];
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
    }

    public class Integer : Object
    {
        public int Value { get; }
        public Integer(int value) { Value = value; }
        public int IntValue() => Value;
        public override string ToString() => Value.ToString();
        public override bool Equals(object obj) => obj is Integer i && i.Value == Value;
        public override int GetHashCode() => Value;
    }

    public class Float : Object
    {
        public float Value { get; }
        public Float(float value) { Value = value; }
        public Float(double value) { Value = (float)value; }
        public float FloatValue() => Value;
        public int IntValue() => (int)Value;
        public static Float ValueOf(float value) => new Float(value);
        public override string ToString() => Value.ToString();
    }

    public interface IRunnable { void Run(); }

    public class Thread : Object
    {
        public static void Sleep(long ms) => System.Threading.Thread.Sleep((int)ms);
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public string Name { get; }
        public Locale(string language, string country = "") { Name = language + (country == "" ? "" : "-" + country); }
        /// <summary>
        /// Always pt-BR in this stub, unlike Java, which gives the device's current default locale.
        /// </summary>
        public static Locale Default => new Locale("pt", "BR");
    }
}

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; }
        public string Name { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute { public bool AllMembers { get; set; } }

    public static class ResourceIdManager { public static void UpdateIdValues() { } }

    public static class Extensions
    {
        public static T JavaCast<T>(this IJavaObject instance) where T : class => instance as T;
    }
}
