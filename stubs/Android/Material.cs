// Stand-in for Google.Android.Material (Xamarin.Google.Android.Material): bottom sheets open as dialog layers, tabs follow
// their ViewPager, sliders keep their values, Snackbar texts go to Host.Toasts like Toast; the rest stores what it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
    {
        public override Dialog OnCreateDialog(global::Android.OS.Bundle savedInstanceState) => new BottomSheetDialog(Activity);
    }

    public class BottomSheetDialog : AndroidX.AppCompat.App.AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context) { }
        /// <summary>
        /// The theme argument is ignored, while Android styles the dialog with it.
        /// </summary>
        public BottomSheetDialog(Context context, int theme) : base(context) { }
        public BottomSheetBehavior Behavior { get; } = new BottomSheetBehavior { State = BottomSheetBehavior.StateExpanded };
        public bool DismissWithAnimation { get; set; }
        public override string Describe() => Title ?? "sheet";
    }

    public class BottomSheetBehavior : Java.Lang.Object
    {
        public const int StateDragging = 1, StateSettling = 2, StateExpanded = 3, StateCollapsed = 4, StateHidden = 5, StateHalfExpanded = 6;
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<View, BottomSheetBehavior> behaviors = new();
        public static BottomSheetBehavior From(View view) => behaviors.GetValue(view, _ => new BottomSheetBehavior());
        public int State { get; set; } = StateCollapsed;
        public int PeekHeight { get; set; }
        public bool Hideable { get; set; }
        public bool SkipCollapsed { get; set; }
        public bool Draggable { get; set; } = true;
    }
}

namespace Google.Android.Material.Tabs
{
    public class TabItem : TextView { public TabItem() { } public TabItem(Context context) : base(context) { } }

    /// Tabs are TabView children (text = title); with SetupWithViewPager they are the pager's pages and follow it both ways.
    public class TabLayout : HorizontalScrollView
    {
        public TabLayout() { }
        public TabLayout(Context context) : base(context) { }
        readonly List<Tab> tabs = new List<Tab>();
        readonly List<IOnTabSelectedListener> listeners = new List<IOnTabSelectedListener>();
        ViewPager pager;
        PagerAdapter watched;
        public int TabCount => tabs.Count;
        public int SelectedTabPosition { get; private set; } = -1;
        public int TabMode { get; set; }
        public int TabGravity { get; set; }
        public ColorStateList TabTextColors { get; set; }
        public event EventHandler<TabSelectedEventArgs> TabSelected, TabUnselected, TabReselected;
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
        public Tab NewTab() => new Tab(this);
        public void AddTab(Tab tab) => AddTab(tab, tabs.Count == 0);
        public void AddTab(Tab tab, bool setSelected)
        {
            tabs.Add(tab);
            AddView(tab.View);
            if (setSelected) SelectTab(tab);
        }
        /// A TabItem written in the layout becomes a tab.
        public override void AddView(View child, int index) { if (child is TabItem t) AddTab(NewTab().SetText(t.Text)); else base.AddView(child, index); }
        public void RemoveAllTabs() { tabs.Clear(); RemoveAllViews(); SelectedTabPosition = -1; }
        public void AddOnTabSelectedListener(IOnTabSelectedListener l) => listeners.Add(l);
        public void RemoveOnTabSelectedListener(IOnTabSelectedListener l) => listeners.Remove(l);
        /// <summary>
        /// This method and SetTabTextColors do nothing, and TabTextColors is left as it was; on
        /// Android they change the indicator and text colours.
        /// </summary>
        public void SetSelectedTabIndicatorColor(int color) { }
        public void SetTabTextColors(int normal, int selected) { }

        public void SelectTab(Tab tab)
        {
            int pos = tab == null ? -1 : tabs.IndexOf(tab), old = SelectedTabPosition;
            if (pos == old)
            {
                if (tab == null) return;
                foreach (var l in listeners.ToList()) l.OnTabReselected(tab);
                TabReselected?.Invoke(this, new TabSelectedEventArgs(tab));
                return;
            }
            SelectedTabPosition = pos;
            var prev = GetTabAt(old);
            for (int i = 0; i < tabs.Count; i++) tabs[i].View.Selected = i == pos;
            if (prev != null)
            {
                foreach (var l in listeners.ToList()) l.OnTabUnselected(prev);
                TabUnselected?.Invoke(this, new TabSelectedEventArgs(prev));
            }
            if (tab == null) return;
            foreach (var l in listeners.ToList()) l.OnTabSelected(tab);
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            pager?.SetCurrentItem(pos, true);
        }

        public void SetupWithViewPager(ViewPager viewPager) => SetupWithViewPager(viewPager, true);
        public void SetupWithViewPager(ViewPager viewPager, bool autoRefresh)
        {
            if (pager != null) pager.PageSelected -= OnPageSelected;
            if (watched != null) watched.Changed -= Populate;
            pager = viewPager;
            watched = autoRefresh ? pager?.Adapter : null;
            if (pager == null) { RemoveAllTabs(); return; }
            pager.PageSelected += OnPageSelected;
            if (watched != null) watched.Changed += Populate;
            Populate();
        }

        void OnPageSelected(object sender, ViewPager.PageSelectedEventArgs e) { if (e.Position != SelectedTabPosition) SelectTab(GetTabAt(e.Position)); }

        void Populate()
        {
            RemoveAllTabs();
            var adapter = pager?.Adapter;
            if (adapter == null) return;
            for (int i = 0; i < adapter.Count; i++) AddTab(NewTab().SetText(adapter.GetPageTitleFormatted(i)?.ToString()), false);
            if (tabs.Count > 0) SelectTab(GetTabAt(Math.Min(pager.CurrentItem, tabs.Count - 1)));
        }

        public class Tab : Java.Lang.Object
        {
            internal Tab(TabLayout parent) { Parent = parent; View = new TabView(this) { Context = parent.Context }; }
            public TabLayout Parent { get; }
            public TabView View { get; }
            public string Text { get => View.Text; set => View.Text = value; }
            public Java.Lang.ICharSequence TextFormatted { get => View.TextFormatted; set => View.TextFormatted = value; }
            public Drawable Icon { get; set; }
            public Java.Lang.Object Tag { get; set; }
            public View CustomView { get; set; }
            public int Position => Parent.tabs.IndexOf(this);
            public bool IsSelected => Parent.SelectedTabPosition == Position;
            public Tab SetText(string text) { Text = text; return this; }
            public Tab SetText(int resId) => SetText(Host.GetString(resId));
            public Tab SetIcon(int resId) { Icon = new Drawable { ResourceId = resId }; return this; }
            public Tab SetIcon(Drawable icon) { Icon = icon; return this; }
            public Tab SetTag(Java.Lang.Object tag) { Tag = tag; return this; }
            public Tab SetCustomView(View view) { CustomView = view; return this; }
            public void Select() => Parent.SelectTab(this);
        }

        /// The view of one tab; clicking it selects the tab.
        public class TabView : TextView
        {
            public TabView() { }
            internal TabView(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
            public override bool PerformClick() { if (!base.PerformClick()) return false; Tab?.Select(); return true; }
        }

        public interface IOnTabSelectedListener { void OnTabSelected(Tab tab); void OnTabUnselected(Tab tab); void OnTabReselected(Tab tab); }
        public class TabSelectedEventArgs : EventArgs { public TabSelectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
        public const int ModeScrollable = 0, ModeFixed = 1, ModeAuto = 2, GravityFill = 0, GravityCenter = 1;
    }
}

namespace Google.Android.Material.Slider
{
    public interface ILabelFormatter { string GetFormattedValue(float value); }

    /// Common part of Slider and RangeSlider: range, step, thumb values, label formatter and change listeners.
    public abstract class BaseSlider : View
    {
        protected BaseSlider() { }
        protected BaseSlider(Context context) : base(context) { }
        protected List<float> values = new List<float> { 0 };
        bool valuesSet;
        float valueFrom;
        /// Thumbs that nothing has set stand at valueFrom.
        public float ValueFrom { get => valueFrom; set { valueFrom = value; if (!valuesSet) values = values.Select(_ => value).ToList(); } }
        public float ValueTo { get; set; } = 1;
        public float StepSize { get; set; }
        public ILabelFormatter LabelFormatter { get; set; }
        public int LabelBehavior { get; set; }
        public ColorStateList TrackActiveTintList { get; set; }
        public ColorStateList TrackInactiveTintList { get; set; }
        public ColorStateList ThumbTintList { get; set; }
        public void SetLabelFormatter(ILabelFormatter formatter) => LabelFormatter = formatter;
        public bool HasLabelFormatter => LabelFormatter != null;
        public IList<Java.Lang.Float> Values { get => values.Select(v => new Java.Lang.Float(v)).ToList(); set => SetValues(value?.ToArray()); }
        public void SetValues(params Java.Lang.Float[] values) => Set(false, (values ?? new Java.Lang.Float[0]).Select(v => v.FloatValue()).ToArray());
        /// Text of the value labels, as the label formatter writes them.
        public string Label => string.Join(" - ", values.Select(v => LabelFormatter?.GetFormattedValue(v) ?? v.ToString()));

        /// The user drags the thumbs to these values (clamped to the range, snapped to the step); change listeners hear fromUser.
        public void Slide(params float[] to)
        {
            var t = to.Select(v =>
            {
                v = Math.Clamp(v, ValueFrom, Math.Max(ValueFrom, ValueTo));
                return StepSize > 0 ? ValueFrom + (float)Math.Round((v - ValueFrom) / StepSize) * StepSize : v;
            }).ToArray();
            // One value on a slider of more thumbs moves the thumb nearest to it.
            if (t.Length == 1 && values.Count > 1) { var n = values.IndexOf(values.OrderBy(x => Math.Abs(x - t[0])).First()); t = values.Select((x, i) => i == n ? t[0] : x).ToArray(); }
            Set(true, t);
        }

        protected void Set(bool fromUser, float[] to)
        {
            // A value that the app sets outside the range stops the slider, as the first draw does on Android.
            if (!fromUser && to.Any(v => v < ValueFrom || v > ValueTo)) throw new InvalidOperationException("slider value out of range " + ValueFrom + ".." + ValueTo + ": " + string.Join(", ", to));
            var old = values; valuesSet = true;
            values = to.OrderBy(v => v).ToList();
            for (int i = 0; i < values.Count; i++)
                if (i >= old.Count || old[i] != values[i]) Changed(values[i], fromUser);
        }
        protected abstract void Changed(float value, bool fromUser);
    }

    public class Slider : BaseSlider
    {
        public Slider() { }
        public Slider(Context context) : base(context) { }
        public float Value { get => values[0]; set => Set(false, new[] { value }); }
        readonly List<IOnChangeListener> listeners = new List<IOnChangeListener>();
        public void AddOnChangeListener(IOnChangeListener l) => listeners.Add(l);
        public void RemoveOnChangeListener(IOnChangeListener l) => listeners.Remove(l);
        public void ClearOnChangeListeners() => listeners.Clear();
        public event EventHandler<ChangeEventArgs> Change;
        protected override void Changed(float value, bool fromUser)
        {
            foreach (var l in listeners.ToList()) l.OnValueChange(this, value, fromUser);
            Change?.Invoke(this, new ChangeEventArgs(this, value, fromUser));
        }
        public interface IOnChangeListener { void OnValueChange(Slider slider, float value, bool fromUser); }
        public class ChangeEventArgs : EventArgs
        {
            public ChangeEventArgs(Slider slider, float value, bool fromUser) { Slider = slider; Value = value; FromUser = fromUser; }
            public Slider Slider { get; } public float Value { get; } public bool FromUser { get; }
        }
    }

    public class RangeSlider : BaseSlider
    {
        public RangeSlider() { }
        public RangeSlider(Context context) : base(context) { }
        /// <summary>
        /// MinSeparation is only stored; Slide and SetValues let thumbs come as close as they like,
        /// whereas Android keeps the thumbs at least this far apart.
        /// </summary>
        public float MinSeparation { get; set; }
        readonly List<IOnChangeListener> listeners = new List<IOnChangeListener>();
        public void AddOnChangeListener(IOnChangeListener l) => listeners.Add(l);
        public void RemoveOnChangeListener(IOnChangeListener l) => listeners.Remove(l);
        public event EventHandler<ChangeEventArgs> Change;
        protected override void Changed(float value, bool fromUser)
        {
            foreach (var l in listeners.ToList()) l.OnValueChange(this, value, fromUser);
            Change?.Invoke(this, new ChangeEventArgs(this, value, fromUser));
        }
        public interface IOnChangeListener { void OnValueChange(RangeSlider slider, float value, bool fromUser); }
        public class ChangeEventArgs : EventArgs
        {
            public ChangeEventArgs(RangeSlider slider, float value, bool fromUser) { Slider = slider; Value = value; FromUser = fromUser; }
            public RangeSlider Slider { get; } public float Value { get; } public bool FromUser { get; }
        }
    }
}

namespace Google.Android.Material.Card
{
    public class MaterialCardView : AndroidX.CardView.Widget.CardView
    {
        public MaterialCardView() { }
        public MaterialCardView(Context context) : base(context) { }
        public int StrokeColor { get; set; }
        public int StrokeWidth { get; set; }
        public bool Checkable { get; set; }
        public bool Checked { get; set; }
        public void SetStrokeColor(ColorStateList color) => StrokeColor = color?.DefaultColor ?? 0;
    }
}

namespace Google.Android.Material.Button
{
    public class MaterialButton : global::Android.Widget.Button
    {
        public MaterialButton() { }
        public MaterialButton(Context context) : base(context) { }
        public Drawable Icon { get; set; }
        public ColorStateList IconTint { get; set; }
        public ColorStateList StrokeColor { get; set; }
        public int StrokeWidth { get; set; }
        public int CornerRadius { get; set; }
        public void SetIconResource(int id) => Icon = new Drawable { ResourceId = id };
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout() { }
        public TextInputLayout(Context context) : base(context) { }
        /// <summary>
        /// Setting Error leaves ErrorEnabled unchanged here, while Android turns error display on
        /// when a non-empty error is set.
        /// </summary>
        public string Hint { get; set; }
        public string Error { get; set; }
        public bool ErrorEnabled { get; set; }
        public string HelperText { get; set; }
        public bool HintEnabled { get; set; } = true;
        public int EndIconMode { get; set; }
        public EditText EditText => Children.OfType<EditText>().FirstOrDefault();
    }
}

namespace Google.Android.Material.Snackbar
{
    /// Shown text is recorded in Host.Toasts, as Toast does; the action runs on PerformAction.
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;
        Snackbar(View view, string text, int duration) { View = view; Text = text; Duration = duration; }
        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text, duration);
        public static Snackbar Make(View view, Java.Lang.ICharSequence text, int duration) => new Snackbar(view, text?.ToString(), duration);
        public static Snackbar Make(View view, int resId, int duration) => new Snackbar(view, Host.GetString(resId), duration);
        public View View { get; }
        public string Text { get; private set; }
        public string ActionText { get; private set; }
        public int Duration { get; set; }
        public bool IsShown { get; private set; }
        Action<View> action;
        public Snackbar SetText(string text) { Text = text; return this; }
        public Snackbar SetAction(string text, Action<View> click) { ActionText = text; action = click; return this; }
        public Snackbar SetAction(int resId, Action<View> click) => SetAction(Host.GetString(resId), click);
        /// <summary>
        /// The colour is ignored and the snackbar is returned unchanged.
        /// </summary>
        public Snackbar SetActionTextColor(global::Android.Graphics.Color color) => this;
        public Snackbar SetDuration(int duration) { Duration = duration; return this; }
        public void PerformAction() { action?.Invoke(View); Dismiss(); }
        /// <summary>
        /// Duration plays no part: IsShown stays true until Dismiss or PerformAction, whereas
        /// Android hides a snackbar itself after its short or long time.
        /// </summary>
        public void Show() { IsShown = true; Host.Toasts.Add(ActionText == null ? Text : Text + " [" + ActionText + "]"); }
        public void Dismiss() => IsShown = false;
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : FrameLayout
    {
        public BottomNavigationView() { }
        public BottomNavigationView(Context context) : base(context) { }
        /// <summary>
        /// Setting the id only stores it; Android also selects that menu item and calls the
        /// item-selected listener.
        /// </summary>
        public int SelectedItemId { get; set; }
        public int LabelVisibilityMode { get; set; }
        public ColorStateList ItemIconTintList { get; set; }
        public ColorStateList ItemTextColor { get; set; }
    }
}

namespace Google.Android.Material.AppBar
{
    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout() { }
        public AppBarLayout(Context context) : base(context) { }
        public void SetExpanded(bool expanded) => Expanded = expanded;
        public bool Expanded { get; private set; } = true;
    }
}
