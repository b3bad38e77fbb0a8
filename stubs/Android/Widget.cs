// Stand-in for Android.Widget (Mono.Android): widgets keep their state (text, checked, selection, progress)
// and fire their events when the device acts; list adapters are rendered into rows on SetAdapter/NotifyDataSetChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;

namespace Android
{
    public static class Resource
    {
        public static class Layout { public const int SimpleSpinnerItem = 17367048, SimpleSpinnerDropDownItem = 17367049, SimpleListItem1 = 17367043; }
        public static class Id { public const int Text1 = 16908308; }
        public static class Color { public const int White = 17170443, Black = 17170444, Transparent = 17170445; }
        public static class Drawable { }
        public static class Attribute { }
        public static class Style { }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        /// <summary>
        /// Show only records the text in Host.Toasts instead of putting a toast on screen, and
        /// SetGravity below ignores its arguments.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(Host.GetString(resId));
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast(text?.ToString());
        public void Show() => Host.Toasts.Add(text);
        public void SetGravity(GravityFlags gravity, int x, int y) { }
    }

    public class TextView : View
    {
        public TextView() { }
        public TextView(Context context) : base(context) { }
        public TextView(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
        public TextView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context) { }
        string text = "";
        public virtual string Text
        {
            get => text;
            set
            {
                var before = text;
                text = value ?? "";
                if (before != text) OnTextChanged(before);
            }
        }
        public Java.Lang.ICharSequence TextFormatted { get => new Java.Lang.String(Text); set => Text = value?.ToString(); }
        public string Hint { get; set; }
        public Color CurrentTextColor { get; private set; } = Color.Black;
        public float TextSize { get; set; } = 14;
        public Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        public InputTypes InputType { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public IEditable EditableText => new Editable(Text);
        /// <summary>
        /// Counts newline-separated pieces of the text, so wrapping is ignored, unlike Android,
        /// which reports the lines of the laid-out text.
        /// </summary>
        public int LineCount => Text.Split('\n').Length;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        bool changing;

        /// <summary>
        /// Unlike Android, no before-change callback reaches watchers or BeforeTextChanged, and
        /// every change is reported as the whole old text replaced by the whole new text from index
        /// 0.
        /// </summary>
        void OnTextChanged(string before)
        {
            if (changing) return;
            changing = true;
            try
            {
                var cs = new Java.Lang.String(text);
                foreach (var w in watchers.ToList()) w.OnTextChanged(cs, 0, before.Length, text.Length);
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before.Length, text.Length));
                var ed = new Editable(text);
                foreach (var w in watchers.ToList()) w.AfterTextChanged(ed);
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(ed));
                if (ed.ToString() != text) { changing = false; Text = ed.ToString(); }
            }
            finally { changing = false; }
        }

        public void PerformEditorAction(Android.Views.InputMethods.ImeAction action) => EditorAction?.Invoke(this, new EditorActionEventArgs(true, action, null));
        public void SetText(string value, BufferType type) => Text = value;
        public void SetText(Java.Lang.ICharSequence value, BufferType type) => Text = value?.ToString();
        public void SetText(int resId) => Text = Host.GetString(resId);
        public void SetTextColor(Color color) => CurrentTextColor = color;
        /// <summary>
        /// Colour state lists, line limits, compound drawables, input filters, text appearance and
        /// selection below are ignored by this stub, while Android applies each of them.
        /// </summary>
        public void SetTextColor(Android.Content.Res.ColorStateList colors) { }
        public void SetTextSize(Android.Util.ComplexUnitType unit, float size) => TextSize = size;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetHint(string hint) => Hint = hint;
        public void SetHintTextColor(Color color) { }
        public void SetMaxLines(int lines) { }
        public void SetLines(int lines) { }
        public void SetSingleLine(bool single) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(int l, int t, int r, int b) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable l, Drawable t, Drawable r, Drawable b) { }
        public void SetFilters(IInputFilter[] filters) { }
        public void SetTextAppearance(int resId) { }
        public void SetSelection(int index) { }
        public void SetSelection(int start, int stop) { }
        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);
        public void Append(string s) => Text += s;
        public enum BufferType { Normal, Spannable, Editable }
        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText() { }
        public EditText(Context context) : base(context) { }
        public EditText(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
        public EditText(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context) { }
        /// <summary>
        /// Both ends of the selection always sit at the end of the text, and SelectAll does
        /// nothing, unlike Android, which tracks the cursor and selection.
        /// </summary>
        public int SelectionStart => Text.Length;
        public int SelectionEnd => Text.Length;
        public void SelectAll() { }
        protected virtual void OnSelectionChanged(int selStart, int selEnd) { }
        public string Error { get; set; }
    }


    public class Button : TextView
    {
        public Button() { }
        public Button(Context context) : base(context) { }
        public Button(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
    }

    public class CompoundButton : Button
    {
        public CompoundButton() { }
        public CompoundButton(Context context) : base(context) { }
        bool isChecked, broadcasting;
        public bool Checked
        {
            get => isChecked;
            set { if (isChecked == value) return; isChecked = value; if (broadcasting) return; broadcasting = true; try { CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value)); } finally { broadcasting = false; } }
        }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public void Toggle() => Checked = !Checked;
        public override bool PerformClick() { if (!Enabled) return false; Toggle(); return base.PerformClick(); }
        public Android.Content.Res.ColorStateList ButtonTintList { get; set; }
        /// <summary>
        /// Each call adds one more handler, unlike Android, where a new listener replaces the
        /// previous one.
        /// </summary>
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => CheckedChange += (s, e) => l.OnCheckedChanged(this, e.IsChecked);
        public interface IOnCheckedChangeListener { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }
        public class CheckedChangeEventArgs : EventArgs { public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; } public bool IsChecked { get; } }
    }

    public class CheckBox : CompoundButton { public CheckBox() { } public CheckBox(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView() { }
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
        /// The image shown: a resource id, or the URL that Glide was asked to load.
        public string Image { get; set; }
        public Drawable Drawable { get; private set; }
        public Android.Content.Res.ColorStateList ImageTintList { get; set; }
        public void SetImageResource(int resId) => Image = "res:" + resId;
        public void SetImageDrawable(Drawable d) { Drawable = d; Image = d?.ResourceId > 0 ? "res:" + d.ResourceId : Image; }
        public void SetImageBitmap(Bitmap bm) => Image = "bitmap";
        public void SetImageURI(Android.Net.Uri uri) => Image = uri?.ToString();
        public void SetColorFilter(Color color) { }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public void SetColorFilter(ColorFilter filter) { }
        public void ClearColorFilter() { }
        public void SetScaleType(ScaleType type) { }
        public void SetAdjustViewBounds(bool adjust) { }
        public enum ScaleType { CenterCrop, FitCenter, FitXy, Center, CenterInside }
    }

    public class ImageButton : ImageView { public ImageButton() { } public ImageButton(Context context) : base(context) { } }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout() { }
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p.Width, p.Height);
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h) { }
            public LayoutParams(int w, int h, GravityFlags gravity) : base(w, h) { Gravity = gravity; }
            public GravityFlags Gravity;
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout() { }
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
        public Orientation Orientation { get; set; } = Orientation.Vertical;
        public GravityFlags Gravity { get; set; }
        public float WeightSum { get; set; }
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h) { }
            public LayoutParams(int w, int h, float weight) : base(w, h) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public float Weight;
            public GravityFlags Gravity;
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout() { }
        public RelativeLayout(Context context) : base(context) { }
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public void AddRule(LayoutRules verb) { }
            public void AddRule(LayoutRules verb, int subject) { }
        }
    }

    public enum LayoutRules { AlignParentBottom = 12, AlignParentTop = 10, CenterInParent = 13, Below = 3, Above = 2 }

    public class ScrollView : FrameLayout
    {
        public ScrollView() { }
        public ScrollView(Context context) : base(context) { }
        public void FullScroll(FocusSearchDirection direction) { }
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }

    public enum FocusSearchDirection { Down = 130, Up = 33 }
    public class HorizontalScrollView : FrameLayout { public HorizontalScrollView() { } public HorizontalScrollView(Context context) : base(context) { } }

    public class ProgressBar : View
    {
        public ProgressBar() { }
        public ProgressBar(Context context) : base(context) { }
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public int Min { get; set; }
        public bool Indeterminate { get; set; }
        public Android.Content.Res.ColorStateList ProgressTintList { get; set; }
        public Drawable ProgressDrawable { get; set; }
        public void SetProgress(int progress, bool animate) => Progress = progress;
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar() { }
        public SeekBar(Context context) : base(context) { }
        /// <summary>
        /// Every set fires ProgressChanged with fromUser true, even when code sets it or the value
        /// is unchanged, and the value is not clamped to Min and Max. Android clamps the value,
        /// reports false for changes made by code and skips unchanged values. StartTrackingTouch
        /// and StopTrackingTouch are never raised.
        /// </summary>
        public new int Progress { get => base.Progress; set { base.Progress = value; ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, true)); } }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;
        /// <summary>
        /// Adds a handler rather than replacing the previous listener, as Android does. Only
        /// OnProgressChanged is ever called on the listener.
        /// </summary>
        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => ProgressChanged += (s, e) => l.OnProgressChanged(this, e.Progress, e.FromUser);
        public interface IOnSeekBarChangeListener { void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser); void OnStartTrackingTouch(SeekBar seekBar); void OnStopTrackingTouch(SeekBar seekBar); }
        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; } public int Progress { get; } public bool FromUser { get; }
        }
        public class StartTrackingTouchEventArgs : EventArgs { }
        public class StopTrackingTouchEventArgs : EventArgs { }
    }

    public interface IAdapter { int Count { get; } Java.Lang.Object GetItem(int position); long GetItemId(int position); View GetView(int position, View convertView, ViewGroup parent); }
    public interface IListAdapter : IAdapter { }
    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual int ViewTypeCount => 1;
        public virtual int GetItemViewType(int position) => 0;
        public virtual bool HasStableIds => false;
        public virtual bool IsEnabled(int position) => true;
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        internal event Action Changed;
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
        public void NotifyDataSetInvalidated() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => null;
    }

    public class ArrayAdapter : BaseAdapter
    {
        protected readonly Context context;
        protected readonly List<object> items;
        public ArrayAdapter(Context context, int resource, System.Collections.IList objects) { this.context = context; items = objects.Cast<object>().ToList(); }
        public override int Count => items.Count;
        /// <summary>
        /// Returns the item's string form rather than the stored item, and GetView builds a new
        /// TextView each time, ignoring the layout resource and convertView.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => items[position]?.ToString();
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(context) { Text = items[position]?.ToString() };
        public void SetDropDownViewResource(int resource) { }
        public void Clear() { items.Clear(); NotifyDataSetChanged(); }
        public void Add(Java.Lang.Object item) { items.Add(item?.ToString()); NotifyDataSetChanged(); }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, objects) { }
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, objects.ToList()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, objects) { }
        public T this[int position] => (T)items[position];
        public void Add(T item) { items.Add(item); NotifyDataSetChanged(); }
        public void AddAll(ICollection<T> collection) { items.AddRange(collection.Cast<object>()); NotifyDataSetChanged(); }
    }

    /// AdapterView renders its adapter's rows as child views on SetAdapter and on each NotifyDataSetChanged.
    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView() { }
        protected AdapterView(Context context) : base(context) { }
        BaseAdapter adapter;
        public readonly List<View> Rows = new List<View>();
        public BaseAdapter RawAdapter => adapter;
        protected void SetRawAdapter(IAdapter value)
        {
            if (adapter != null) adapter.Changed -= RequestRender;
            adapter = value as BaseAdapter;
            if (adapter != null) adapter.Changed += RequestRender;
            RequestRender();
        }
        bool renderPending;
        /// Rows are laid out in the next layout pass on the UI thread, as on Android.
        void RequestRender()
        {
            if (renderPending) return;
            renderPending = true;
            Host.Ui.Post(_ => { renderPending = false; Render(); }, null);
        }
        protected virtual void Render()
        {
            Rows.Clear();
            if (adapter == null) return;
            for (int i = 0; i < adapter.Count; i++) Rows.Add(RenderRow(i));
        }
        protected virtual View RenderRow(int i) { var v = adapter.GetView(i, null, this); if (v != null) v.Parent = this; return v; }
        public override IEnumerable<View> Children => base.Children.Concat(Rows.Where(r => r != null));
        public int Count => adapter?.Count ?? 0;
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;
        public IOnItemClickListener OnItemClickListener { get; set; }
        public IOnItemSelectedListener OnItemSelectedListener { get; set; }
        public void ClickRow(int position)
        {
            var row = Rows[position];
            // The id passed is the position itself, whereas Android passes the adapter's GetItemId
            // for that position.
            OnItemClickListener?.OnItemClick(this, row, position, position);
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, row, position, position));
        }
        protected void Selected(int position)
        {
            OnItemSelectedListener?.OnItemSelected(this, position < Rows.Count ? Rows[position] : null, position, position);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, position < Rows.Count ? Rows[position] : null, position, position));
        }
        public interface IOnItemClickListener { void OnItemClick(AdapterView parent, View view, int position, long id); }
        public interface IOnItemSelectedListener { void OnItemSelected(AdapterView parent, View view, int position, long id); void OnNothingSelected(AdapterView parent); }
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
        }
        public class ItemSelectedEventArgs : ItemClickEventArgs { public ItemSelectedEventArgs(AdapterView p, View v, int pos, long id) : base(p, v, pos, id) { } }
        public class NothingSelectedEventArgs : EventArgs { }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView() { }
        protected AdapterView(Context context) : base(context) { }
        public virtual T Adapter { get => RawAdapter as T; set => SetRawAdapter(value); }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView() { }
        protected AbsListView(Context context) : base(context) { }
        public bool VerticalScrollBarEnabled { get; set; }
        public bool NestedScrollingEnabled { get; set; }
        public void SetClipToPadding(bool clip) { }
        public event EventHandler<ScrollEventArgs> Scroll;
        public class ScrollEventArgs : EventArgs { }
    }

    public class ListView : AbsListView
    {
        public ListView() { }
        public ListView(Context context) : base(context) { }
        public int DividerHeight { get; set; }
        public Drawable Divider { get; set; }
        public void SetSelection(int position) { }
        public void SmoothScrollToPosition(int position) { }
        public void AddHeaderView(View v) => AddView(v, 0);
        public void AddFooterView(View v) => AddView(v);
    }


    public class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        public AbsSpinner() { }
        public AbsSpinner(Context context) : base(context) { }
        int selected = -1, notified = -1;
        bool laidOut;
        public int SelectedItemPosition => selected;
        public Java.Lang.Object SelectedItem => selected >= 0 && RawAdapter != null && selected < RawAdapter.Count ? RawAdapter.GetItem(selected) : null;
        public override ISpinnerAdapter Adapter { get => base.Adapter; set { selected = notified = -1; laidOut = false; base.Adapter = value; if (Count > 0) selected = 0; } }
        /// The listener hears of a selection once the spinner is laid out, as on Android.
        public void SetSelection(int position) { if (position < 0 || position >= Count) return; selected = position; if (laidOut) Host.Ui.Post(_ => Notify(), null); }
        void Notify() { if (selected >= 0 && selected != notified) { notified = selected; Selected(selected); } }
        protected override void Render() { base.Render(); laidOut = true; if (selected < 0 && Count > 0) selected = 0; Notify(); }
        public void SetSelection(int position, bool animate) => SetSelection(position);
        protected override View RenderRow(int i) => RawAdapter.GetView(i, null, this);
        public override IEnumerable<View> Children => selected >= 0 && selected < Rows.Count ? new[] { Rows[selected] } : Enumerable.Empty<View>();
    }

    public class Spinner : AbsSpinner
    {
        public Spinner() { }
        public Spinner(Context context) : base(context) { }
        public void SetPopupBackgroundResource(int id) { }
    }

}
