// Stand-in for Android.Views (Mono.Android): views that keep their state in a tree, events fired by the device,
// and a LayoutInflater that builds views from layout/<name>.xml embedded in the app assembly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    [Flags] public enum GravityFlags { Left = 3, Right = 5, Top = 48, Bottom = 80, Center = 17, CenterVertical = 16, CenterHorizontal = 1, Start = 8388611, End = 8388613 }
    [Flags] public enum WindowManagerFlags { DrawsSystemBarBackgrounds = -2147483648, Fullscreen = 1024, TranslucentStatus = 67108864, KeepScreenOn = 128 }
    [Flags] public enum SoftInput { AdjustResize = 16, AdjustPan = 32, StateHidden = 2, StateAlwaysHidden = 3 }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public interface IMenuItem { int ItemId { get; } }
    public enum WindowFeatures { NoTitle = 1 }
    public interface IMenu { }

    public class View : Java.Lang.Object
    {
        public View() { }
        public View(Context context) { Context = context; }
        public View(Context context, Android.Util.IAttributeSet attrs) : this(context) { }
        public View(Context context, Android.Util.IAttributeSet attrs, int defStyle) : this(context) { }

        public Context Context { get; internal set; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; } = true;
        public bool Focusable { get; set; } = true;
        public bool FocusableInTouchMode { get; set; } = true;
        public bool Selected { get; set; }
        public bool Activated { get; set; }
        public bool Pressed { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(-1, -2);
        public IViewParent Parent { get; internal set; }
        public float Alpha { get; set; } = 1;
        public float Elevation { get; set; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float Rotation { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        /// <summary>
        /// Every view measures 1080 by 100 at position 0,0, whatever its layout params or content.
        /// </summary>
        public int Width => 1080;
        public int Height => 100;
        public int MeasuredWidth => Width;
        public int MeasuredHeight => Height;
        public int Left => 0;
        public int Top => 0;
        public int Bottom => Height;
        public int Right => Width;
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public int ScrollY { get; set; }
        public Drawable Background { get; set; }
        public Android.Content.Res.ColorStateList BackgroundTintList { get; set; }
        public ViewOutlineProvider OutlineProvider { get; set; }
        public bool ClipToOutline { get; set; }
        public Android.Content.Res.Resources Resources => new Android.Content.Res.Resources();
        public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
        internal Animations.Animation animation;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<KeyEventArgs> KeyPress;

        public bool HasFocus { get; internal set; }
        public bool HasOnClickListeners => clickListener != null || Click != null;
        public bool IsShown { get { View v = this; while (v != null) { if (v.Visibility != ViewStates.Visible) return false; v = v.Parent as View; } return true; } }

        /// <summary>
        /// Returns false for a disabled view without calling the listener, and true for any enabled
        /// view even with no listener. Android calls an attached listener regardless of Enabled and
        /// returns whether one was set.
        /// </summary>
        public virtual bool PerformClick()
        {
            if (!Enabled) return false;
            clickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// The device's touch: the listener and the Touch event see it; returns whether it was handled.
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            var handled = touchListener?.OnTouch(this, e) ?? false;
            var args = new TouchEventArgs(handled, e);
            Touch?.Invoke(this, args);
            return args.Handled;
        }

        IOnClickListener clickListener;
        IOnTouchListener touchListener;
        public void SetOnClickListener(IOnClickListener l) => clickListener = l;
        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;
        /// <summary>
        /// The listener is dropped, so LongClick handlers set this way never run.
        /// </summary>
        public void SetOnLongClickListener(IOnLongClickListener l) { }
        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundResource(int resid) => Background = new Drawable { ResourceId = resid };
        public void SetBackgroundDrawable(Drawable d) => Background = d;
        public void SetBackground(Drawable d) => Background = d;
        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public void SetPaddingRelative(int left, int top, int right, int bottom) => SetPadding(left, top, right, bottom);
        public void SetMinimumHeight(int h) { }
        public void SetMinimumWidth(int w) { }
        public void SetLayerType(LayerType type, Paint paint) { }
        /// <summary>
        /// Fires the animation at once, instead of on the next frames.
        /// </summary>
        public void StartAnimation(Animations.Animation a) { animation = a; a?.Fire(); }
        public void ClearAnimation() => animation = null;
        public void Invalidate() { }
        public void RequestLayout() { }
        /// <summary>
        /// Reports success but leaves HasFocus unchanged.
        /// </summary>
        public bool RequestFocus() => true;
        public void ClearFocus() { }
        public Android.Views.InputMethods.IBinder WindowToken => null;
        public void Measure(int w, int h) { }
        public bool Post(Action action) { Host.Ui.Post(_ => action(), null); return true; }
        /// <summary>
        /// The delay is ignored; the action is posted to the UI queue like Post.
        /// </summary>
        public bool PostDelayed(Action action, long delay) => Post(action);
        public void ScrollTo(int x, int y) { ScrollY = y; }
        public void SetX(float x) => X = x;
        public void SetY(float y) => Y = y;
        /// <summary>
        /// Leaves the array unchanged, so callers read whatever it held.
        /// </summary>
        public void GetLocationOnScreen(int[] location) { }
        public static View Inflate(Context context, int resource, ViewGroup root) => new LayoutInflater(context).Inflate(resource, root);

        public T FindViewById<T>(int id) where T : View => Find(id) as T;
        public View FindViewById(int id) => Find(id);
        internal virtual View Find(int id) => Id == id ? this : null;
        public View FindViewWithTag(Java.Lang.Object tag) => Equals(Tag, tag) ? this : Children.Select(c => c?.FindViewWithTag(tag)).FirstOrDefault(v => v != null);

        /// Views that the device walks when it prints and looks up ids.
        public virtual IEnumerable<View> Children => Enumerable.Empty<View>();

        /// <summary>
        /// Returns the size alone, where Android packs the mode into the top two bits.
        /// </summary>
        public class MeasureSpec { public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => size; }
        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
        public interface IOnLongClickListener { bool OnLongClick(View v); }
        public class LongClickEventArgs : EventArgs { public bool Handled { get; set; } }
        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
        public class FocusChangeEventArgs : EventArgs { public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; } public bool HasFocus { get; } }
        public class KeyEventArgs : EventArgs { public bool Handled { get; set; } public Keycode KeyCode { get; set; } public KeyEvent Event { get; set; } }
    }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }
    public enum LayerType { None, Software, Hardware }
    public enum Keycode { Back = 4, Enter = 66 }
    public class KeyEvent : Java.Lang.Object { public KeyEventActions Action { get; set; } }
    public enum KeyEventActions { Down = 0, Up = 1 }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }
        /// <summary>
        /// All coordinates are always 0.
        /// </summary>
        public float GetX() => 0;
        public float GetY() => 0;
        public float RawX => 0;
        public float RawY => 0;
    }

    public interface IViewParent { }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();
        public ViewGroup() { }
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public virtual void AddView(View child) => AddView(child, children.Count);
        /// <summary>
        /// A child that already has a parent is silently moved, and an out-of-range index is
        /// clamped. Android throws IllegalStateException and IndexOutOfBoundsException for these.
        /// </summary>
        public virtual void AddView(View child, int index)
        {
            (child.Parent as ViewGroup)?.children.Remove(child);
            children.Insert(Math.Min(Math.Max(index, 0), children.Count), child);
            child.Parent = this;
            child.Context ??= Context;
            var lp = child.LayoutParameters;
            if (lp == null || lp.GetType() == typeof(LayoutParams) || lp.GetType() == typeof(MarginLayoutParams))
                child.LayoutParameters = GenerateLayoutParams(lp ?? new LayoutParams(-1, -2));
        }
        /// The layout params a child of this group carries, as Android makes them.
        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) => new MarginLayoutParams(p);
        public void AddView(View child, LayoutParams lp) { child.LayoutParameters = lp; AddView(child); }
        public void AddView(View child, int index, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, index); }
        public void RemoveView(View child) { if (children.Remove(child)) child.Parent = null; }
        public void RemoveViewAt(int index) => RemoveView(GetChildAt(index));
        public virtual void RemoveAllViews() { foreach (var c in children) c.Parent = null; children.Clear(); }
        public int IndexOfChild(View child) => children.IndexOf(child);
        public override IEnumerable<View> Children => children;
        internal override View Find(int id)
        {
            if (Id == id) return this;
            foreach (var c in Children) { var v = c.Find(id); if (v != null) return v; }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2, FillParent = -1;
            public int Width, Height;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public int LeftMargin, TopMargin, RightMargin, BottomMargin;
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    public abstract class ViewOutlineProvider : Java.Lang.Object
    {
        public abstract void GetOutline(View view, Outline outline);
        /// <summary>
        /// Null here, while Android's Background is a working provider instance.
        /// </summary>
        public static ViewOutlineProvider Background => null;
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        internal ViewPropertyAnimator(View view) { this.view = view; }
        public ViewPropertyAnimator Alpha(float v) { view.Alpha = v; return this; }
        public ViewPropertyAnimator TranslationY(float v) { view.TranslationY = v; return this; }
        public ViewPropertyAnimator TranslationX(float v) { view.TranslationX = v; return this; }
        public ViewPropertyAnimator ScaleX(float v) { view.ScaleX = v; return this; }
        public ViewPropertyAnimator ScaleY(float v) { view.ScaleY = v; return this; }
        public ViewPropertyAnimator Rotation(float v) { view.Rotation = v; return this; }
        /// <summary>
        /// Durations, delays, interpolators and listeners are ignored, and each property takes its
        /// final value as soon as it is set.
        /// </summary>
        public ViewPropertyAnimator SetDuration(long ms) => this;
        public ViewPropertyAnimator SetStartDelay(long ms) => this;
        public ViewPropertyAnimator SetInterpolator(Java.Lang.Object i) => this;
        public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener l) => this;
        /// <summary>
        /// Runs the action immediately, while Android runs it after the animation ends.
        /// </summary>
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable r) { r?.Run(); return this; }
        public void Start() { }
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public View DecorView { get; } = new FrameLayoutRoot();
        public Color StatusBarColor { get; set; }
        public Color NavigationBarColor { get; set; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        /// <summary>
        /// The mask is ignored and every flag is replaced. Android changes only the bits in the
        /// mask.
        /// </summary>
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = flags;
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
        public void SetNavigationBarColor(Color color) => NavigationBarColor = color;
        public void SetBackgroundDrawable(Drawable d) { }
        public void SetBackgroundDrawableResource(int id) { }
        public void SetLayout(int width, int height) { }
        public void SetSoftInputMode(SoftInput mode) { }
        public void SetGravity(GravityFlags gravity) { }
        class FrameLayoutRoot : ViewGroup { }
    }

    public interface IWindowManager { Display DefaultDisplay { get; } }
    class WindowManagerImpl : Java.Lang.Object, IWindowManager { public Display DefaultDisplay { get; } = new Display(); }
    public class Display : Java.Lang.Object { public void GetMetrics(Android.Util.DisplayMetrics outMetrics) { } }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(-1, -1) { }
        public GravityFlags Gravity;
        public int WindowAnimations;
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        public LayoutInflater(Context context) { this.context = context; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = Host.LayoutName(resource);
            var xml = name == null ? null : Host.ResourceText("layout/" + name + ".xml");
            if (xml == null) throw new InvalidOperationException("layout not found: " + (name ?? resource.ToString()));
            var view = Build(XDocument.Parse(xml).Root);
            if (attachToRoot && root != null) { root.AddView(view); return root; }
            return view;
        }

        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly XNamespace App = "http://schemas.android.com/apk/res-auto";
        static Dictionary<string, Type> types;

        static Type TypeOf(string element)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                foreach (var asm in new[] { typeof(View).Assembly, Host.AppAssembly }.Where(a => a != null))
                    foreach (var t in asm.GetTypes().Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && t.IsPublic || t.IsNestedPublic && typeof(View).IsAssignableFrom(t) && !t.IsAbstract))
                        types.TryAdd(t.FullName, t);
                foreach (var t in types.Values.ToList()) types.TryAdd(t.Name, t);
            }
            // An include or merge tag becomes an empty LinearLayout. Android inserts the
            // referenced layout for include and puts merge's children straight into the parent.
            if (element == "include" || element == "merge") return typeof(Android.Widget.LinearLayout);
            // An unknown tag becomes a FrameLayout, where Android's inflater throws
            // InflateException.
            return types.TryGetValue(element, out var ty) ? ty : types.TryGetValue(element.Split('.').Last(), out ty) ? ty : typeof(Android.Widget.FrameLayout);
        }

        View Build(XElement e)
        {
            var type = TypeOf(e.Name.LocalName);
            var ctor = type.GetConstructor(new[] { typeof(Context) });
            var view = (View)(ctor != null ? ctor.Invoke(new object[] { context }) : Activator.CreateInstance(type));
            view.Context = context;
            var id = (string)e.Attribute(AndroidNs + "id");
            if (id != null) view.Id = Host.IdOf(id.Substring(id.IndexOf('/') + 1));
            var vis = (string)e.Attribute(AndroidNs + "visibility");
            if (vis != null) view.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if ((string)e.Attribute(AndroidNs + "enabled") == "false") view.Enabled = false;
            if (view is Android.Widget.TextView tv)
            {
                tv.Text = Resolve((string)e.Attribute(AndroidNs + "text")) ?? "";
                tv.Hint = Resolve((string)e.Attribute(AndroidNs + "hint"));
            }
            if ((string)e.Attribute(AndroidNs + "checked") == "true" && view is Android.Widget.CompoundButton cb) cb.Checked = true;
            if (view is Google.Android.Material.Slider.BaseSlider sl && e.Attribute(App + "valueTo") is XAttribute to)
            { sl.ValueFrom = float.Parse((string)e.Attribute(App + "valueFrom") ?? "0", System.Globalization.CultureInfo.InvariantCulture); sl.ValueTo = float.Parse(to.Value, System.Globalization.CultureInfo.InvariantCulture); sl.StepSize = float.Parse((string)e.Attribute(App + "stepSize") ?? "0", System.Globalization.CultureInfo.InvariantCulture); }
            if (view is Google.Android.Material.Slider.BaseSlider th && e.Attribute(App + "values") is XAttribute vs)
                th.Values = ArrayOf(vs.Value).Select(v => new Java.Lang.Float(float.Parse(v, System.Globalization.CultureInfo.InvariantCulture))).ToList();
            if (view is ViewGroup g)
                foreach (var child in e.Elements()) g.AddView(Build(child));
            return view;
        }

        /// The items of `@array/name` in the app's values/*.xml.
        static IEnumerable<string> ArrayOf(string reference) => Host.AppAssembly.GetManifestResourceNames().Where(n => n.StartsWith("values/"))
            .SelectMany(n => XDocument.Parse(Host.ResourceText(n)).Root.Elements()).First(a => (string)a.Attribute("name") == reference.Substring(reference.IndexOf('/') + 1)).Elements("item").Select(i => i.Value);

        static string Resolve(string text)
        {
            // An unknown string name leaves the raw reference text in place instead of failing.
            if (text == null || !text.StartsWith("@string/")) return text;
            var f = Host.AppAssembly?.GetType("PriteMex.Resource+String")?.GetField(text.Substring(8));
            return f == null ? text : Host.GetString((int)f.GetValue(null));
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    public enum ShowFlags { Implicit = 1, Forced = 2 }
    public enum ShowSoftInputFlags { None = 0, Implicit = 1 }
    public enum ImeAction { Done = 6, Go = 2, Search = 3, Next = 5 }
    public class EditorInfo { public const int ImeNull = 0; }
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Always reports success and does nothing.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder token, HideSoftInputFlags flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
        public bool ShowSoftInput(View view, ShowSoftInputFlags flags) => true;
        public void ToggleSoftInput(ShowFlags show, HideSoftInputFlags hide) { }
    }
    public interface IBinder { }
}
