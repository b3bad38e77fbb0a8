// Stand-in for the AndroidX libraries the app binds (AppCompat, Fragment, RecyclerView, CardView, Core,
// SwipeRefreshLayout, ViewPager, ConstraintLayout, CoordinatorLayout): fragments attach their views,
// dialog fragments open as a layer above the activity, lists render their adapters into rows.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        public AlertDialog(Context context) : base(context) { }
        public new class Builder : AlertDialogBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(new AlertDialog(context)) { }
            /// <summary>
            /// The theme is ignored in this stub, unlike AppCompat, whose builder applies it to the
            /// dialog.
            /// </summary>
            public Builder(Context context, int theme) : this(context) { }
        }
    }

    public class AppCompatDialog : Dialog { public AppCompatDialog(Context c) : base(c) { } }
    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment { }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatCheckBox : CheckBox { public AppCompatCheckBox() { } public AppCompatCheckBox(Context c) : base(c) { } }
    public class AppCompatSpinner : Spinner { public AppCompatSpinner() { } public AppCompatSpinner(Context c) : base(c) { } }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.GetColor(id);
        /// <summary>
        /// Returns a new Drawable that only records the id, unlike ContextCompat, which loads the
        /// drawable resource.
        /// </summary>
        public static Drawable GetDrawable(Context context, int id) => new Drawable { ResourceId = id };
        public static Android.Content.Res.ColorStateList GetColorStateList(Context context, int id) => new Android.Content.Res.ColorStateList(GetColor(context, id));
    }
}


namespace AndroidX.Core.Widget
{
    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView() { }
        public NestedScrollView(Context c) : base(c) { }
        /// <summary>
        /// Jumps at once through ScrollTo, unlike NestedScrollView, which animates the scroll.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        /// <summary>
        /// Does nothing in this stub, unlike NestedScrollView, which scrolls to the top or bottom.
        /// </summary>
        public void FullScroll(FocusSearchDirection d) { }
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;
        public class ScrollChangeEventArgs : EventArgs { public int ScrollY { get; set; } }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView() { }
        public CardView(Context c) : base(c) { }
        public float Radius { get; set; }
        public float CardElevation { get; set; }
        public Android.Content.Res.ColorStateList CardBackgroundColor { get; set; }
        public void SetCardBackgroundColor(Color color) => CardBackgroundColor = new Android.Content.Res.ColorStateList(color);
        public void SetCardBackgroundColor(int color) => CardBackgroundColor = new Android.Content.Res.ColorStateList(color);
        public void SetCardBackgroundColor(Android.Content.Res.ColorStateList color) => CardBackgroundColor = color;
    }
}
namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup { public ConstraintLayout() { } public ConstraintLayout(Context c) : base(c) { } }
    public class ConstraintSet : Java.Lang.Object { }
}
namespace AndroidX.CoordinatorLayout.Widget { public class CoordinatorLayout : ViewGroup { public CoordinatorLayout() { } public CoordinatorLayout(Context c) : base(c) { } } }

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout() { }
        public SwipeRefreshLayout(Context c) : base(c) { }
        public bool Refreshing { get; set; }
        public event EventHandler Refresh;
        public void SetColorSchemeColors(params int[] colors) { }
        public void SetColorSchemeResources(params int[] ids) { }
        public void SetProgressBackgroundColorSchemeColor(int color) { }
        /// <summary>
        /// Has no counterpart in SwipeRefreshLayout; it sets Refreshing and raises Refresh, as a
        /// user's swipe does.
        /// </summary>
        public void DoRefresh() { Refreshing = true; Refresh?.Invoke(this, EventArgs.Empty); }
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity { }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; internal set; }
        public Bundle Arguments { get; set; }
        public bool IsAdded => Activity != null;
        public bool IsRemoving { get; internal set; }
        public bool IsVisible => View != null && !IsRemoving && View.IsShown;
        public string Tag { get; internal set; }
        public FragmentManager FragmentManager => Activity == null ? null : new FragmentManager(Activity);
        /// <summary>
        /// The child manager is the activity's manager in this stub, unlike AndroidX, where it
        /// manages the fragments nested in this one.
        /// </summary>
        public FragmentManager ChildFragmentManager => FragmentManager;
        public FragmentManager ParentFragmentManager => FragmentManager;
        public Android.Content.Res.Resources Resources => new Android.Content.Res.Resources();
        public LayoutInflater LayoutInflater => new LayoutInflater(Activity);
        public bool RetainInstance { get; set; }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnAttach(Context context) { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        /// <summary>
        /// Returns null when the fragment is not attached, unlike AndroidX, which throws
        /// IllegalStateException.
        /// </summary>
        public Activity RequireActivity() => Activity;
        public Context RequireContext() => Activity;
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        public void StartActivityForResult(Intent intent, int code) => Activity.StartActivityForResult(intent, code);
        public string GetString(int id) => Host.GetString(id);

        internal View Attach(Activity activity, ViewGroup container)
        {
            Activity = activity;
            OnAttach(activity);
            OnCreate(null);
            View = OnCreateView(new LayoutInflater(activity), container, null);
            if (View != null) OnViewCreated(View, null);
            OnActivityCreated(null);
            OnStart();
            OnResume();
            return View;
        }

        /// <summary>
        /// Activity is never cleared here, so IsAdded stays true after removal, unlike AndroidX,
        /// where it becomes false.
        /// </summary>
        internal void Detach()
        {
            IsRemoving = true;
            OnPause(); OnStop(); OnDestroyView(); OnDestroy(); OnDetach();
        }
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        /// <summary>
        /// Shows the dialog and runs the whole creation lifecycle at once, without adding the
        /// fragment to the activity's list, so FindFragmentByTag does not find it. In AndroidX,
        /// show commits a transaction that adds the fragment under its tag.
        /// </summary>
        public virtual void Show(FragmentManager manager, string tag)
        {
            Tag = tag;
            Activity = manager.activity;
            Dialog = OnCreateDialog(null);
            Dialog.Fragment = this;
            Dialog.Show();
            var view = Attach(manager.activity, null);
            if (view != null) Dialog.SetContentView(view);
        }
        public virtual void Dismiss()
        {
            if (Dialog == null) return;
            var d = Dialog;
            Dialog = null;
            d.Dismiss();
            Detach();
            OnDismiss(d);
        }
        public void DismissAllowingStateLoss() => Dismiss();
        public virtual void OnDismiss(IDialogInterface dialog) { }
        public virtual void OnCancel(IDialogInterface dialog) { }
        public void SetStyle(int style, int theme) { }
        public const int StyleNormal = 0, StyleNoTitle = 1;
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Activity activity;
        internal FragmentManager(Activity activity) { this.activity = activity; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(activity);
        public Fragment FindFragmentByTag(string tag) => activity.fragments.FirstOrDefault(f => f.Tag == tag);
        public IList<Fragment> Fragments => activity.fragments;
        public void ExecutePendingTransactions() { }
        /// <summary>
        /// Always false, and AddToBackStack is ignored, unlike AndroidX, which keeps a back stack
        /// and pops it here.
        /// </summary>
        public bool PopBackStackImmediate() => false;
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<Action> ops = new List<Action>();
        internal FragmentTransaction(Activity activity) { this.activity = activity; }
        ViewGroup Container(int id) => activity.FindViewById<ViewGroup>(id);
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            // When no container has that id, the fragment still attaches and its view is dropped,
            // unlike AndroidX, which throws IllegalArgumentException.
            ops.Add(() => { fragment.Tag = tag; activity.fragments.Add(fragment); var v = fragment.Attach(activity, Container(containerViewId)); if (v != null) Container(containerViewId)?.AddView(v); });
            return this;
        }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            ops.Add(() =>
            {
                var c = Container(containerViewId);
                foreach (var f in activity.fragments.Where(f => f.View != null && f.View.Parent == c).ToList()) { f.Detach(); activity.fragments.Remove(f); }
                c?.RemoveAllViews();
            });
            return Add(containerViewId, fragment, tag);
        }
        public FragmentTransaction Remove(Fragment fragment)
        {
            ops.Add(() => { (fragment.View?.Parent as ViewGroup)?.RemoveView(fragment.View); fragment.Detach(); activity.fragments.Remove(fragment); });
            return this;
        }
        public FragmentTransaction AddToBackStack(string name) => this;
        public FragmentTransaction SetTransition(int transit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        /// <summary>
        /// Runs the queued operations at once and again on each later Commit, and returns 0.
        /// AndroidX commits asynchronously, throws on a second commit, and returns a negative
        /// number unless AddToBackStack was called.
        /// </summary>
        public int Commit() { foreach (var op in ops) op(); return 0; }
        public int CommitAllowingStateLoss() => Commit();
        public void CommitNow() => Commit();
    }

    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager manager;
        protected FragmentPagerAdapter(FragmentManager fm) { manager = fm; }
        protected FragmentPagerAdapter(FragmentManager fm, int behavior) { manager = fm; }
        public abstract Fragment GetItem(int position);
        /// <summary>
        /// Calls GetItem and attaches a new fragment on every call, unlike FragmentPagerAdapter,
        /// which first reuses a fragment it finds by its tag.
        /// </summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var f = GetItem(position);
            var v = f.Attach(manager.activity, container);
            if (v != null) container.AddView(v);
            return f;
        }
        public override bool IsViewFromObject(View view, Java.Lang.Object obj) => (obj as Fragment)?.View == view;
        public const int BehaviorResumeOnlyCurrentFragment = 1;
    }

    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm) { }
        protected FragmentStatePagerAdapter(FragmentManager fm, int behavior) : base(fm) { }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;
        public virtual Java.Lang.Object InstantiateItem(View container, int position) => InstantiateItem((ViewGroup)container, position);
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj) { }
        public virtual void DestroyItem(View container, int position, Java.Lang.Object obj) => DestroyItem((ViewGroup)container, position, obj);
        public abstract bool IsViewFromObject(View view, Java.Lang.Object obj);
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual int GetItemPosition(Java.Lang.Object obj) => -1;
        internal event Action Changed;
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    /// Shows the current page only; the device picks pages.
    public class ViewPager : ViewGroup
    {
        public ViewPager() { }
        public ViewPager(Context c) : base(c) { }
        PagerAdapter adapter;
        int current;
        public PagerAdapter Adapter
        {
            get => adapter;
            set { if (adapter != null) adapter.Changed -= Render; adapter = value; if (adapter != null) adapter.Changed += Render; current = 0; Render(); }
        }
        public int OffscreenPageLimit { get; set; }
        public int CurrentItem { get => current; set => SetCurrentItem(value, false); }
        public void SetCurrentItem(int item) => SetCurrentItem(item, false);
        public void SetCurrentItem(int item, bool smooth)
        {
            // An out-of-range item is ignored, unlike ViewPager, which clamps it to the first or
            // last page.
            if (adapter == null || item < 0 || item >= adapter.Count) return;
            var changed = item != current;
            current = item;
            Render();
            if (changed) { PageSelected?.Invoke(this, new PageSelectedEventArgs(item)); foreach (var l in listeners) l.OnPageSelected(item); }
        }
        void Render()
        {
            RemoveAllViews();
            if (adapter != null && adapter.Count > 0) adapter.InstantiateItem(this, Math.Min(current, adapter.Count - 1));
        }
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        public void AddOnPageChangeListener(IOnPageChangeListener l) => listeners.Add(l);
        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public class PageSelectedEventArgs : EventArgs { public PageSelectedEventArgs(int position) { Position = position; } public int Position { get; } }
        public class PageScrolledEventArgs : EventArgs { }
        public interface IOnPageChangeListener { void OnPageScrollStateChanged(int state); void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels); void OnPageSelected(int position); }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int Vertical = 1, Horizontal = 0;
        public RecyclerView() { }
        public RecyclerView(Context c) : base(c) { }
        Adapter adapter;
        public readonly List<ViewHolder> Holders = new List<ViewHolder>();
        public Adapter GetAdapter() => adapter;
        public LayoutManager GetLayoutManager() => layoutManager;
        LayoutManager layoutManager;
        public bool NestedScrollingEnabled { get; set; }
        public bool HasFixedSize { get; set; }
        public void SetLayoutManager(LayoutManager manager) => layoutManager = manager;
        public void SetAdapter(Adapter value)
        {
            if (adapter != null) adapter.Changed -= RequestRender;
            adapter = value;
            if (adapter != null) adapter.Changed += RequestRender;
            RequestRender();
        }
        bool renderPending;
        /// View holders are made and bound in the next layout pass on the UI thread, as on Android.
        void RequestRender()
        {
            if (renderPending) return;
            renderPending = true;
            Host.Ui.Post(_ => { renderPending = false; Render(); }, null);
        }
        public void SwapAdapter(Adapter value, bool remove) => SetAdapter(value);
        public void SetHasFixedSize(bool b) => HasFixedSize = b;
        public void SetItemAnimator(ItemAnimator a) { }
        public void AddItemDecoration(ItemDecoration d) { }
        public void ScrollToPosition(int position) { }
        public void SmoothScrollToPosition(int position) { }
        public void SmoothScrollBy(int dx, int dy) { }
        /// <summary>
        /// Listeners are dropped and OnScrolled never runs in this stub, unlike RecyclerView.
        /// </summary>
        public void AddOnScrollListener(OnScrollListener l) { }
        public void ClearOnScrollListeners() { }
        public event EventHandler<ScrollEventArgs> ScrollChange;
        public class ScrollEventArgs : EventArgs { }

        /// A change of the same adapter binds the holders it made again (recycled by view type), as on Android.
        void Render()
        {
            var old = Holders.Where(h => h.owner == adapter).ToList();
            foreach (var h in Holders) h.ItemView.Parent = null;
            Holders.Clear();
            if (adapter == null) return;
            // Binds every item, not only the visible ones. It calls the two-argument bind directly
            // and then the payload overload with an empty list, whereas RecyclerView calls only
            // the payload overload, whose default forwards to the other.
            for (int i = 0; i < adapter.ItemCount; i++)
            {
                var type = adapter.GetItemViewType(i);
                var vh = old.FirstOrDefault(h => h.type == type) ?? adapter.OnCreateViewHolder(this, type);
                // The public ItemViewType is never set, so it stays 0, unlike RecyclerView, where
                // it reports the holder's view type.
                old.Remove(vh); vh.owner = adapter; vh.type = type;
                vh.position = i;
                vh.ItemView.Parent = this;
                Holders.Add(vh);
                adapter.OnBindViewHolder(vh, i);
                adapter.OnBindViewHolder(vh, i, new List<Java.Lang.Object>());
            }
        }
        public override IEnumerable<View> Children => base.Children.Concat(Holders.Select(h => h.ItemView));
        public ViewHolder FindViewHolderForAdapterPosition(int position) => Holders.FirstOrDefault(h => h.position == position);

        public abstract class Adapter : Java.Lang.Object
        {
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) { }
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;
            public bool HasStableIds { get; set; }
            internal event Action Changed;
            public void NotifyDataSetChanged() => Changed?.Invoke();
            public void NotifyItemChanged(int position) => Changed?.Invoke();
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => Changed?.Invoke();
            public void NotifyItemInserted(int position) => Changed?.Invoke();
            public void NotifyItemRemoved(int position) => Changed?.Invoke();
            public void NotifyItemRangeChanged(int start, int count) => Changed?.Invoke();
            public void NotifyItemRangeInserted(int start, int count) => Changed?.Invoke();
            public void NotifyItemRangeRemoved(int start, int count) => Changed?.Invoke();
            public void NotifyItemMoved(int from, int to) => Changed?.Invoke();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int position = -1, type;
            internal Adapter owner;
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
            public int AdapterPosition => position;
            public int LayoutPosition => position;
            public int Position => position;
            public int BindingAdapterPosition => position;
            public int AbsoluteAdapterPosition => position;
            public int ItemViewType { get; internal set; }
            public bool IsRecyclable { get; set; } = true;
            public void SetIsRecyclable(bool b) => IsRecyclable = b;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            public virtual bool SupportsPredictiveItemAnimations() => false;
            public virtual bool CanScrollVertically() => true;
        }
        public class ItemAnimator : Java.Lang.Object { }
        public class ItemDecoration : Java.Lang.Object { }
        public abstract class OnScrollListener : Java.Lang.Object { public virtual void OnScrolled(RecyclerView rv, int dx, int dy) { } }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1, Horizontal = 0;
        public LinearLayoutManager(Context context) { }
        /// <summary>
        /// reverseLayout is ignored in this stub, unlike LinearLayoutManager, which sets
        /// ReverseLayout from it.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }
        public int Orientation { get; set; } = Vertical;
        public bool StackFromEnd { get; set; }
        public bool ReverseLayout { get; set; }
        /// <summary>
        /// Always 0 in this stub, unlike LinearLayoutManager, which returns the real position or -1
        /// when no item is visible.
        /// </summary>
        public int FindFirstVisibleItemPosition() => 0;
        public int FindLastVisibleItemPosition() => 0;
        public int FindLastCompletelyVisibleItemPosition() => 0;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverse) : base(context, orientation, reverse) { SpanCount = spanCount; }
        public int SpanCount { get; set; }
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration { public DividerItemDecoration(Context c, int orientation) { } }
}

namespace AndroidX.RecyclerView.Widget.Helper { public class ItemTouchHelper : Java.Lang.Object { } }
