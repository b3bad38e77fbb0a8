// Stand-in for the Android host: one UI thread (a queue the device runs), the activity back stack,
// resources read from the app assembly. No real Android; the device (examples/PriteMex.Device) drives it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;

namespace Android.App
{
    public sealed class UiContext : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;
        /// async void methods started on the UI thread and not yet finished: background work the device waits for.
        public int Running;
        internal long LastWork;
        public override void OperationStarted() => Interlocked.Increment(ref Running);
        public override void OperationCompleted() => Interlocked.Decrement(ref Running);
        public bool RunOne(int timeoutMs)
        {
            if (!queue.TryTake(out var item, timeoutMs)) return false;
            LastWork = Environment.TickCount64;
            Host.Run(() => item.Item1(item.Item2));
            return true;
        }
    }

    public static class Host
    {
        public static readonly UiContext Ui = new UiContext();
        public static Assembly AppAssembly;
        public static string DataDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pritemex-device");
        public static readonly List<Activity> Stack = new List<Activity>();
        public static readonly List<string> Toasts = new List<string>();
        /// What implicit intents asked of other apps (a browser for ACTION_VIEW), as "action uri".
        public static readonly List<string> Outside = new List<string>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        /// The dialogs on screen: a dialog shows in its activity's window, so only while that activity is on top.
        public static IEnumerable<Dialog> Shown => Dialogs.Where(d => d.Owner == null || d.Owner == Top).ToList();
        public static int Pending, Asked, Animating;
        static long answered;
        public static Action<System.Exception> OnError = e => Console.Error.WriteLine(e);
        static Application application;

        public static Application Application => application ??= new Application();
        public static Activity Top => Stack.LastOrDefault();

        public static void Run(Action action)
        {
            var old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Ui);
            try { action(); }
            catch (System.Exception e) { OnError(e); }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
        }

        /// A request to the server starts (+1) or is answered (-1).
        public static void Request(int d)
        {
            if (d > 0) Interlocked.Increment(ref Asked);
            Interlocked.Add(ref Pending, d);
            Interlocked.Exchange(ref answered, Environment.TickCount64);
        }

        /// Runs the UI queue until it is empty and no background request is left. An async method that only waits, or an
        /// animation that repeats until cancelled, counts as work for two seconds after the UI thread last ran something;
        /// once all has been quiet for a while (a screen that polls on a timer), the next request answered and its work run
        /// settle the screen.
        public static void RunUntilIdle(int quietMs = 150, int maxMs = 20000)
        {
            var start = Ui.LastWork = Environment.TickCount64; int poll = -1;
            while (Environment.TickCount64 - start < maxMs)
            {
                if (Ui.RunOne(quietMs)) continue;
                if (Volatile.Read(ref Pending) > 0) continue;
                long now = Environment.TickCount64, quiet = now - Math.Max(Ui.LastWork, Interlocked.Read(ref answered));
                if ((Volatile.Read(ref Ui.Running) > 0 || Volatile.Read(ref Animating) > 0) && now - Ui.LastWork < 2000)
                {
                    if (poll < 0 && quiet >= 400) poll = Volatile.Read(ref Asked);
                    if (poll < 0 || Volatile.Read(ref Asked) == poll || quiet < 300) continue;
                }
                if (Ui.RunOne(quietMs)) continue;
                break;
            }
        }

        /// A fresh device: no activity, dialog, toast or queued work left from before.
        public static void Reset()
        {
            foreach (var a in Stack.ToArray()) Run(a.Destroy);
            Dialogs.Clear();
            Toasts.Clear();
            Outside.Clear();
            while (Ui.RunOne(0)) { }
            strings = null; Animating = 0;
        }

        public static void Start(Type activity, Intent intent = null)
        {
            Run(() => Launch(null, activity, intent ?? new Intent(Application, activity), -1));
            RunUntilIdle();
        }

        internal static void Launch(Activity from, Type type, Intent intent, int requestCode)
        {
            if (type == null) { Outside.Add(intent.Action + " " + intent.Data); return; }
            if ((intent.Flags & ActivityFlags.ClearTask) != 0)
                foreach (var a in Stack.ToArray()) a.Destroy();
            else if (from != null && from.NoHistory && Stack.Contains(from) && requestCode < 0)
                from.Finish();
            var open = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            if (open != null && (intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                foreach (var a in Stack.Skip(Stack.IndexOf(open) + 1).Reverse().ToArray()) a.Destroy();
                if ((intent.Flags & ActivityFlags.SingleTop) != 0) { open.NewIntent(intent); return; }
                open.Destroy();
            }
            else if (open != null && (intent.Flags & ActivityFlags.ReorderToFront) != 0) { open.ToFront(intent); return; }
            Top?.Stop();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Start(intent, from, requestCode);
        }

        public static Type Launcher(Assembly app) =>
            app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        static Dictionary<string, int> ids;
        static Dictionary<int, string> layouts, idNames, strings;

        static Dictionary<string, int> Constants(string kind) =>
            AppAssembly?.GetType("PriteMex.Resource+" + kind)?.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(int)).GroupBy(f => f.Name).ToDictionary(g => g.Key, g => (int)g.First().GetValue(null))
            ?? new Dictionary<string, int>();

        public static int IdOf(string name)
        {
            ids ??= Constants("Id");
            if (!ids.TryGetValue(name, out var id)) { id = 0x7f300000 + ids.Count; ids[name] = id; idNames = null; }
            return id;
        }

        public static string IdName(int id)
        {
            ids ??= Constants("Id");
            idNames ??= ids.GroupBy(p => p.Value).ToDictionary(g => g.Key, g => g.First().Key);
            return idNames.TryGetValue(id, out var n) ? n : null;
        }

        public static string LayoutName(int id)
        {
            layouts ??= Constants("Layout").GroupBy(p => p.Value).ToDictionary(g => g.Key, g => g.First().Key);
            return layouts.TryGetValue(id, out var n) ? n : null;
        }

        public static string ResourceText(string file) 
        {
            using var s = AppAssembly?.GetManifestResourceStream(file);
            return s == null ? null : new System.IO.StreamReader(s).ReadToEnd();
        }

        public static string GetString(int id)
        {
            if (strings == null)
            {
                strings = new Dictionary<int, string>();
                var names = Constants("String");
                var xml = ResourceText("values/strings.xml");
                if (xml != null)
                    foreach (var e in System.Xml.Linq.XDocument.Parse(xml).Root.Elements("string"))
                        if (names.TryGetValue((string)e.Attribute("name"), out var v)) strings[v] = e.Value;
            }
            return strings.TryGetValue(id, out var s) ? s : "";
        }
    }
}
