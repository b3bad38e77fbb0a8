// Stand-in for Android.Content, Android.OS and Android.Preferences (Mono.Android): contexts, intents with extras,
// bundles, handlers on the host's UI thread, SharedPreferences kept as JSON in the device's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Views;
using Newtonsoft.Json;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000, ClearTask = 0x8000, SingleTop = 0x20000000, ReorderToFront = 0x20000, NoHistory = 0x40000000 }

    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string InputMethodService = "input_method";
        public virtual Context ApplicationContext => Host.Application;
        public virtual LayoutInflater LayoutInflater => new LayoutInflater(this);
        public Android.Content.Res.Resources Resources => new Android.Content.Res.Resources();
        public Android.Content.PM.PackageManager PackageManager => new Android.Content.PM.PackageManager();
        public string PackageName => Android.Content.PM.PackageManager.Manifest().package;
        public Android.Content.Res.AssetManager Assets => new Android.Content.Res.AssetManager();
        public ContentResolver ContentResolver => new ContentResolver();
        public virtual void StartActivity(Intent intent) => Host.Launch(null, intent.Component, intent, -1);
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public string GetString(int resId) => Host.GetString(resId);
        public string GetString(int resId, params object[] args) => string.Format(Host.GetString(resId), args);
        /// <summary>
        /// Any name other than the two constants gives null in this stub, where Android returns the
        /// matching system service for every known name.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) =>
            name == LayoutInflaterService ? new LayoutInflater(this) : name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);
        /// <summary>
        /// The id is ignored and black is always returned, while Android returns the colour defined
        /// by that resource.
        /// </summary>
        public Android.Graphics.Color GetColor(int id) => Android.Graphics.Color.Black;
    }

    public enum FileCreationMode { Private = 0 }

    public class ContextWrapper : Context { }
    public class ContextThemeWrapper : ContextWrapper { }
    public class ContentResolver : Java.Lang.Object { }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraText = "android.intent.extra.TEXT";
        internal readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        public Type Component { get; set; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ActivityFlags Flags { get; set; }
        public Intent() { }
        public Intent(Context context, Type type) { Component = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, long value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, double value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, float value) { extras[name] = value; return this; }
        public Intent PutExtras(Android.OS.Bundle bundle) { foreach (var p in bundle.values) extras[p.Key] = p.Value; return this; }
        public bool HasExtra(string name) => extras.ContainsKey(name);
        /// <summary>
        /// Convert.ChangeType turns a stored value of another type into T here (an int extra read
        /// with GetLongExtra gives that number), whereas Android returns the default value when the
        /// stored type does not match.
        /// </summary>
        T Get<T>(string name, T def) => extras.TryGetValue(name, out var v) && v != null ? (T)Convert.ChangeType(v, typeof(T)) : def;
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v?.ToString() : null;
        public int GetIntExtra(string name, int defaultValue) => Get(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => Get(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => Get(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => Get(name, defaultValue);
        public float GetFloatExtra(string name, float defaultValue) => Get(name, defaultValue);
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        /// <summary>
        /// The MIME type is ignored and nothing is stored, unlike Android, where SetType records
        /// the type and clears Data.
        /// </summary>
        public Intent SetType(string type) => this;
        /// <summary>
        /// The target itself is returned, while Android wraps it in a new ACTION_CHOOSER intent
        /// that carries the title.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => target;
    }

    public interface IDialogInterface { void Dismiss(); void Cancel(); }
    public interface IDialogInterfaceOnClickListener { void OnClick(IDialogInterface dialog, int which); }
    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// Preferences kept in DataDir/NAME.json, written on Commit/Apply.
    sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string file;
        readonly Dictionary<string, object> values;
        SharedPreferences(string file)
        {
            this.file = file;
            values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>();
        }
        public static SharedPreferences Open(string name) => new SharedPreferences(Path.Combine(Host.DataDir, name + ".json"));
        /// <summary>
        /// Whole numbers read back from the JSON file come as long, so Convert.ChangeType is what
        /// lets GetInt work here; Android's SharedPreferences throws ClassCastException for a key
        /// stored with another type.
        /// </summary>
        T Get<T>(string key, T def) => values.TryGetValue(key, out var v) && v != null ? (T)Convert.ChangeType(v, typeof(T)) : def;
        public string GetString(string key, string defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        /// <summary>
        /// Edit hands back the preferences object itself, so Put, Remove and Clear change what the
        /// getters return at once, before Commit; on Android, edits stay invisible until they are
        /// committed or applied.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutString(string key, string value) { values[key] = value; return this; }
        public ISharedPreferencesEditor PutInt(string key, int value) { values[key] = value; return this; }
        public ISharedPreferencesEditor PutBoolean(string key, bool value) { values[key] = value; return this; }
        public ISharedPreferencesEditor Remove(string key) { values.Remove(key); return this; }
        public ISharedPreferencesEditor Clear() { values.Clear(); return this; }
        public bool Commit() { Directory.CreateDirectory(Host.DataDir); File.WriteAllText(file, JsonConvert.SerializeObject(values)); return true; }
        /// <summary>
        /// Apply writes the file at once on the calling thread, while Android applies in memory and
        /// writes to disk in the background.
        /// </summary>
        public void Apply() => Commit();
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) =>
            context.GetSharedPreferences("default", Android.Content.FileCreationMode.Private);
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }
    [Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400, UiMode = 0x200 }
    public enum PackageInfoFlags { MetaData = 0x80 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long LongVersionCode => VersionCode;
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static (string package, string versionName, int versionCode) Manifest()
        {
            var xml = Host.ResourceText("AndroidManifest.xml");
            if (xml == null) return ("", "", 0);
            var root = System.Xml.Linq.XDocument.Parse(xml).Root;
            System.Xml.Linq.XNamespace a = "http://schemas.android.com/apk/res/android";
            return ((string)root.Attribute("package"), (string)root.Attribute(a + "versionName"), (int?)root.Attribute(a + "versionCode") ?? 0);
        }
        /// <summary>
        /// Both arguments are ignored and this app's manifest is always read, whereas Android
        /// throws NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var m = Manifest();
            return new PackageInfo { PackageName = m.package, VersionName = m.versionName, VersionCode = m.versionCode };
        }
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => GetPackageInfo(packageName, (int)flags);
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics => new Android.Util.DisplayMetrics();
        public string GetString(int id) => Host.GetString(id);
        public Android.Graphics.Color GetColor(int id) => Android.Graphics.Color.Black;
        public Android.Graphics.Color GetColor(int id, Theme theme) => GetColor(id);
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable();
        /// <summary>
        /// An empty array is always returned, and GetDimension below always gives 0, where Android
        /// reads the values from the resource.
        /// </summary>
        public string[] GetStringArray(int id) => new string[0];
        public float GetDimension(int id) => 0;
        public class Theme : Java.Lang.Object { }
    }

    public class AssetManager : Java.Lang.Object { }

    public class ColorStateList : Java.Lang.Object
    {
        public int DefaultColor { get; }
        public ColorStateList(int color) { DefaultColor = color; }
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color.ToArgb());
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string value;
        Uri(string value) { this.value = value; }
        public static Uri Parse(string value) => new Uri(value);
        public override string ToString() => value;
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void PutString(string key, string value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public void PutDouble(string key, double value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public string GetString(string key, string def) => GetString(key) ?? def;
        /// <summary>
        /// A value of another type throws InvalidCastException here, as it does in GetBoolean and
        /// GetDouble; Android's Bundle returns the default instead.
        /// </summary>
        public int GetInt(string key) => values.TryGetValue(key, out var v) ? (int)v : 0;
        public int GetInt(string key, int def) => values.TryGetValue(key, out var v) ? (int)v : def;
        public bool GetBoolean(string key) => values.TryGetValue(key, out var v) && (bool)v;
        public double GetDouble(string key) => values.TryGetValue(key, out var v) ? (double)v : 0;
        public bool ContainsKey(string key) => values.ContainsKey(key);
    }

    public static class Build
    {
        public static string Serial => "device";
        public static string Model => "PriteMex.Device";
        public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.R; public static string Release => "11"; }
    }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30 }
}
