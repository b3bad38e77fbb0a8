// Stand-in of the parts of Mono.Android and Java.Interop that a Xamarin binding calls (Android.Runtime,
// Java.Interop, Java.Lang.Object, Java.Util, and the few Android types the bound methods take),
// running on the Java VM stand-in of Vm.cs instead of a real Java VM.
using System.Runtime.InteropServices;
using Java.Interop;
using JavaVM;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute(string name, string? signature = null, string? connector = null) : Attribute
    {
        public string Name { get; } = name;
        public string? Signature { get; } = signature;
        public string? Connector { get; } = connector;
        public bool DoNotGenerateAcw { get; set; }
    }

    /// <summary>A JNI argument: one value of the kind its method's signature names.</summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct JValue
    {
        [FieldOffset(0)] internal bool z;
        [FieldOffset(0)] internal int i;
        [FieldOffset(0)] internal long j;
        [FieldOffset(0)] internal float f;
        [FieldOffset(0)] internal double d;
        [FieldOffset(0)] internal IntPtr l;
        public JValue(bool value) { this = default; z = value; }
        public JValue(int value) { this = default; i = value; }
        public JValue(long value) { this = default; j = value; }
        public JValue(float value) { this = default; f = value; }
        public JValue(double value) { this = default; d = value; }
        public JValue(IntPtr value) { this = default; l = value; }
        public JValue(IJavaObject? value) : this(value?.Handle ?? IntPtr.Zero) { }
    }

    public class XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : JniPeerMembers(jniPeerTypeName, managedPeerType);

    /// <summary>
    /// Gives the delegate back unwrapped, unlike Mono.Android, which wraps it so that a managed
    /// exception is passed on to Java.
    /// </summary>
    public static class JNINativeWrapper { public static Delegate CreateDelegate(Delegate dlg) => dlg; }

    /// <summary>java.util.List across JNI.</summary>
    public static class JavaList<T>
    {
        public static IList<T>? FromJniHandle(IntPtr handle, JniHandleOwnership transfer) =>
            Vm.Deref(handle) is Java.Util.ArrayList list ? list.Items.Select(Vm.ToManaged<T>).ToList() : null;
        public static IntPtr ToLocalJniHandle(IList<T>? items) =>
            items == null ? IntPtr.Zero : Vm.Ref(new Java.Util.ArrayList(items.Select(x => x is IJavaObject o ? Vm.Deref(o.Handle) : x)));
    }

    public static unsafe class JNIEnv
    {
        /// <summary>
        /// The signature and arguments are ignored: the Java object is made with no constructor
        /// call, unlike JNI.
        /// </summary>
        public static IntPtr StartCreateInstance(string jniClassName, string signature, params JValue[] args) => Vm.Ref(new PeerObject(jniClassName));
        /// <summary>
        /// Does nothing in this stub, unlike Mono.Android, where this step runs the Java
        /// constructor with the given arguments.
        /// </summary>
        public static void FinishCreateInstance(IntPtr instance, string signature, params JValue[] args) { }
        public static bool IsInstanceOf(IntPtr obj, IntPtr clazz) => Vm.IsInstance(Vm.Deref(obj), clazz);
        public static string GetClassNameFromInstance(IntPtr obj) => Vm.ClassName(Vm.Deref(obj)).Replace('/', '.');
        public static IntPtr GetObjectClass(IntPtr obj) => Vm.Class(Vm.ClassName(Vm.Deref(obj)));
        /// <summary>
        /// Gives back the same handle, and deleting a reference does nothing, unlike JNI, where a
        /// global reference is a new handle and a deleted one is no longer valid.
        /// </summary>
        public static IntPtr NewGlobalRef(IntPtr obj) => obj;
        public static void DeleteGlobalRef(IntPtr obj) { }
        public static void DeleteLocalRef(IntPtr obj) { }
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) => Vm.Method(name, sig);
        public static IntPtr NewString(string? text) => Vm.Ref(text);
        public static string? GetString(IntPtr str, JniHandleOwnership transfer) => (string?)Vm.Deref(str);
        public static IntPtr ToLocalJniHandle(IJavaObject? value) => value?.Handle ?? IntPtr.Zero;

        static object? Call(IntPtr obj, IntPtr method, JValue* args) { var m = (JMethod)Vm.Deref(method)!; return Vm.Call(obj, m.Name, m.Sig, args); }
        public static void CallVoidMethod(IntPtr obj, IntPtr method) => Call(obj, method, null);
        public static void CallVoidMethod(IntPtr obj, IntPtr method, JValue* args) => Call(obj, method, args);
        public static bool CallBooleanMethod(IntPtr obj, IntPtr method) => (bool)Call(obj, method, null)!;
        public static bool CallBooleanMethod(IntPtr obj, IntPtr method, JValue* args) => (bool)Call(obj, method, args)!;
        public static long CallLongMethod(IntPtr obj, IntPtr method) => (long)Call(obj, method, null)!;
        public static float CallFloatMethod(IntPtr obj, IntPtr method) => (float)Call(obj, method, null)!;
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr method) => Vm.Ref(Call(obj, method, null));
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr method, JValue* args) => Vm.Ref(Call(obj, method, args));
    }
}

namespace Java.Interop
{
    public class JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
    {
        public JniType JniPeerType { get; } = new(jniPeerTypeName);
        public Type ManagedPeerType { get; } = managedPeerType;
        public JniInstanceMethods InstanceMethods { get; } = new();
    }

    public sealed class JniType(string name)
    {
        public string Name => name;
        public JniObjectReference PeerReference => new(Vm.Class(name));
    }

    public readonly struct JniObjectReference(IntPtr handle) { public IntPtr Handle => handle; }

    /// <summary>A JNI argument, laid out as JValue.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct JniArgumentValue
    {
        Android.Runtime.JValue v;
        public JniArgumentValue(bool value) => v = new(value);
        public JniArgumentValue(int value) => v = new(value);
        public JniArgumentValue(long value) => v = new(value);
        public JniArgumentValue(float value) => v = new(value);
        public JniArgumentValue(IntPtr value) => v = new(value);
    }

    /// <summary>Calls by "name.signature" on the Java object of a peer.</summary>
    public sealed unsafe class JniInstanceMethods
    {
        static object? Call(string id, Java.Lang.Object self, JniArgumentValue* args)
        {
            int dot = id.IndexOf('.');
            return Vm.Call(self.Handle, id[..dot], id[(dot + 1)..], (Android.Runtime.JValue*)args);
        }
        public void InvokeVirtualVoidMethod(string encodedMember, Java.Lang.Object self, JniArgumentValue* args) => Call(encodedMember, self, args);
        public bool InvokeVirtualBooleanMethod(string encodedMember, Java.Lang.Object self, JniArgumentValue* args) => (bool)Call(encodedMember, self, args)!;
        public long InvokeVirtualInt64Method(string encodedMember, Java.Lang.Object self, JniArgumentValue* args) => (long)Call(encodedMember, self, args)!;
        public float InvokeVirtualSingleMethod(string encodedMember, Java.Lang.Object self, JniArgumentValue* args) => (float)Call(encodedMember, self, args)!;
        public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, Java.Lang.Object self, JniArgumentValue* args) => new(Vm.Ref(Call(encodedMember, self, args)));
    }
}

namespace Java.Lang
{
    using Android.Runtime;

    /// <summary>A C# peer of a Java object. new() makes a Java object for it (its callable wrapper).</summary>
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public class Object : IJavaObject
    {
        static readonly JniPeerMembers members = new XAPeerMembers("java/lang/Object", typeof(Object));
        public Object() { Handle = Vm.NewPeer(GetType()); Vm.Bind(Handle, this); }
        /// <summary>
        /// The transfer argument is ignored here, unlike Mono.Android, which uses it to decide
        /// whether to release the incoming reference.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; Vm.Bind(handle, this); }
        public IntPtr Handle { get; }
        public virtual JniPeerMembers JniPeerMembers => members;
        protected virtual IntPtr ThresholdClass => members.JniPeerType.PeerReference.Handle;
        protected virtual Type ThresholdType => typeof(Object);
        public static T? GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => (T?)Vm.PeerFor(typeof(T), handle);
        public static T? GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => GetObject<T>(handle, transfer);
        public override unsafe string? ToString() => (string?)Vm.Call(Handle, "toString", "()Ljava/lang/String;", null);
        /// <summary>
        /// Disposing releases nothing and Handle keeps its value, unlike Mono.Android, which drops
        /// the JNI reference and sets Handle to IntPtr.Zero.
        /// </summary>
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }
}

namespace Java.Util
{
    /// <summary>java.util.ArrayList, the Java side of a list passed across JNI.</summary>
    public sealed class ArrayList(IEnumerable<object?> items) : JObject("java/util/ArrayList", "java/util/List")
    {
        public List<object?> Items { get; } = [.. items];
        public int size() => Items.Count;
        public object? get(int index) => Items[index];
    }
}

namespace Android.Content
{
    [Android.Runtime.Register("android/content/Context", DoNotGenerateAcw = true)]
    public class Context : Java.Lang.Object
    {
        public Context() { }
        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace Android.Graphics
{
    [Android.Runtime.Register("android/graphics/PointF", DoNotGenerateAcw = true)]
    public class PointF(float x, float y) : Java.Lang.Object
    {
        public float X { get; set; } = x;
        public float Y { get; set; } = y;
        public override string ToString() => $"PointF({X}, {Y})";
    }
}

namespace Android.Util
{
    [Android.Runtime.Register("android/util/AttributeSet", "", "")]
    public interface IAttributeSet : Android.Runtime.IJavaObject { }
}
