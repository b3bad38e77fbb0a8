// Stand-in of a Java VM, as Mono.Android reaches it through JNI: a heap of Java objects behind
// handles, classes and method ids by name and signature, calls dispatched to the Java-side object,
// and calls from Java into C# peers through the binding's marshal methods (its [Register] connectors).
using System.Reflection;
using System.Runtime.ExceptionServices;
using Android.Runtime;

namespace JavaVM;

/// <summary>A Java object; its public methods named as in Java are its Java methods.</summary>
public class JObject(string className, params string[] supertypes)
{
    public string ClassName { get; } = className;
    public virtual IEnumerable<string> Supertypes => supertypes;
    /// <summary>The C# object that wraps this Java object, if any.</summary>
    public Java.Lang.Object? Peer { get; internal set; }
    /// <summary>
    /// Checks only the class itself, java/lang/Object and the supertypes listed directly, unlike
    /// Java's instanceof, which checks the whole class hierarchy.
    /// </summary>
    public bool IsInstanceOf(string name) => name == ClassName || name == "java/lang/Object" || Supertypes.Contains(name);
    public object? Call(string name, string sig, params object?[] args) => Invoke(name, sig, args);
    protected virtual object? Invoke(string name, string sig, object?[] args)
    {
        // Picks the first public C# method with the same name and argument count and ignores the
        // signature, unlike Java, which resolves a method by its name and full descriptor.
        var m = GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length)
            ?? throw new MissingMethodException($"java.lang.NoSuchMethodError: {ClassName}.{name}{sig}");
        return Vm.Unwrap(() => m.Invoke(this, args));
    }
    public virtual string toString() => $"{ClassName.Replace('/', '.')}@{Vm.Ref(this):x}";
}

/// <summary>The Java object made for a C# object (a callable wrapper): Java calls run the C# peer.</summary>
sealed class PeerObject(string className) : JObject(className)
{
    public override IEnumerable<string> Supertypes => Peer == null ? [] : Vm.JavaNames(Peer.GetType());
    protected override object? Invoke(string name, string sig, object?[] args)
    {
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        var type = Peer!.GetType();
        foreach (var t in type.GetInterfaces().Prepend(type))
            foreach (var m in t.GetMethods(all))
                if (m.GetCustomAttribute<RegisterAttribute>() is { Connector: { } c } r && r.Name == name && r.Signature == sig) {
                    var parts = c.Split(':', 2);
                    var host = parts.Length > 1 ? Type.GetType(parts[1], true)! : m.DeclaringType!;
                    var marshal = (Delegate)host.GetMethod(parts[0], all)!.Invoke(null, null)!;
                    var ps = marshal.Method.GetParameters();
                    var a = new object?[ps.Length];
                    a[0] = IntPtr.Zero; a[1] = Vm.Ref(this);
                    for (int i = 0; i < args.Length; i++)
                        a[i + 2] = ps[i + 2].ParameterType == typeof(IntPtr) ? Vm.Ref(args[i]) : args[i];
                    var result = Vm.Unwrap(() => marshal.DynamicInvoke(a));
                    return sig[sig.IndexOf(')') + 1] is 'L' or '[' ? Vm.Deref((IntPtr)result!) : result;
                }
        return base.Invoke(name, sig, args);
    }
}

sealed class JClass(string name) : JObject("java/lang/Class") { public string Name => name; }
sealed record JMethod(string Name, string Sig);

/// <summary>The VM: handles, classes, method calls across JNI.</summary>
public static class Vm
{
    static readonly object gate = new();
    static readonly Dictionary<IntPtr, object> heap = [];
    static readonly Dictionary<object, IntPtr> refs = new(ReferenceEqualityComparer.Instance);
    static readonly Dictionary<string, object> interned = [];
    static long next = 0x1000;
    static ILookup<string, Type>? registry;
    static int scanned;

    /// <summary>The handle (JNI reference) of a Java object; Java strings are .NET strings.</summary>
    public static IntPtr Ref(object? o)
    {
        if (o == null) return IntPtr.Zero;
        lock (gate) {
            // An object keeps one handle for as long as the process runs and the heap never drops
            // entries, unlike JNI, where each reference is a separate handle that stops being
            // valid once deleted.
            if (!refs.TryGetValue(o, out var h)) { h = (IntPtr)(next += 8); heap[h] = o; refs[o] = h; }
            return h;
        }
    }

    public static object? Deref(IntPtr h)
    {
        if (h == IntPtr.Zero) return null;
        lock (gate) return heap.TryGetValue(h, out var o) ? o : throw new ArgumentException($"JNI ERROR: invalid reference 0x{h:x}");
    }

    internal static object Intern(string key, Func<object> make)
    {
        lock (gate) return interned.TryGetValue(key, out var o) ? o : interned[key] = make();
    }

    internal static IntPtr Class(string name) => Ref(Intern("class " + name, () => new JClass(name)));
    internal static IntPtr Method(string name, string sig) => Ref(Intern(name + sig, () => new JMethod(name, sig)));
    internal static string ClassName(object? o) => o switch { JObject j => j.ClassName, string => "java/lang/String", _ => "java/lang/Object" };
    internal static bool IsInstance(object? o, IntPtr cls) => Deref(cls) is JClass c && (o is JObject j ? j.IsInstanceOf(c.Name) : c.Name is "java/lang/String" or "java/lang/Object");

    internal static void Bind(IntPtr h, Java.Lang.Object peer) { if (Deref(h) is JObject j) j.Peer = peer; }
    internal static IntPtr NewPeer(Type type) => Ref(new PeerObject(JavaName(type)));
    static string JavaName(Type t) => t.GetCustomAttribute<RegisterAttribute>(false)?.Name ?? "crc64/" + t.Name;
    internal static IEnumerable<string> JavaNames(Type t) =>
        t.GetInterfaces().Concat(Enumerable.Repeat(t, 1)).Concat(Bases(t)).Select(x => x.GetCustomAttribute<RegisterAttribute>(false)?.Name).OfType<string>();
    static IEnumerable<Type> Bases(Type t) { for (var b = t.BaseType; b != null; b = b.BaseType) yield return b; }

    /// <summary>Calls a Java method with JNI arguments, read by the method's signature.</summary>
    internal static unsafe object? Call(IntPtr self, string name, string sig, JValue* args)
    {
        var a = new List<object?>();
        for (int i = 1, n = 0; sig[i] != ')'; i++, n++) {
            var k = sig[i];
            while (sig[i] == '[') i++;
            if (sig[i] == 'L') i = sig.IndexOf(';', i);
            a.Add(k switch { 'Z' => args[n].z, 'I' => args[n].i, 'J' => args[n].j, 'F' => args[n].f, 'D' => args[n].d, _ => Deref(args[n].l) });
        }
        // A .NET string stands in for java.lang.String but answers only toString here; any other
        // method on it throws NoSuchMethodError, unlike a real java.lang.String.
        return Deref(self) switch {
            JObject j => j.Call(name, sig, [.. a]),
            string s when name == "toString" => s,
            null => throw new NullReferenceException($"java.lang.NullPointerException: {name}{sig} on null"),
            var o => throw new MissingMethodException($"java.lang.NoSuchMethodError: {ClassName(o)}.{name}{sig}"),
        };
    }

    /// <summary>The C# object for a Java object: its peer, else a new one of the type registered for its class.</summary>
    internal static object? PeerFor(Type want, IntPtr h)
    {
        var o = Deref(h);
        if (o == null || want.IsInstanceOfType(o)) return o;
        if (o is not JObject j) throw new InvalidCastException($"{ClassName(o)} is not {want}");
        if (want.IsInstanceOfType(j.Peer)) return j.Peer;
        var type = j.Supertypes.Prepend(j.ClassName).SelectMany(Registered)
            .FirstOrDefault(t => !t.IsInterface && !t.IsAbstract && want.IsAssignableFrom(t))
            ?? throw new InvalidCastException($"No C# type for Java class {j.ClassName} as {want}");
        return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, [h, JniHandleOwnership.DoNotTransfer], null);
    }

    internal static T ToManaged<T>(object? java) => (T)PeerFor(typeof(T), Ref(java))!;

    static IEnumerable<Type> Registered(string javaName)
    {
        var asms = AppDomain.CurrentDomain.GetAssemblies();
        lock (gate) {
            if (registry == null || scanned != asms.Length) {
                registry = asms.Where(a => !a.IsDynamic && (a == typeof(Vm).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == "JavaVM")))
                    .SelectMany(a => a.GetTypes())
                    .SelectMany(t => t.GetCustomAttributes<RegisterAttribute>(false).Select(r => (r.Name, t)))
                    .ToLookup(p => p.Name, p => p.t);
                scanned = asms.Length;
            }
            return registry[javaName];
        }
    }

    internal static object? Unwrap(Func<object?> call)
    {
        try { return call(); }
        catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Throw(e.InnerException); throw; }
    }
}
