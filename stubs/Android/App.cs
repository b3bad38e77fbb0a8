// Stand-in for Android.App (Mono.Android): activities with their lifecycle on the host's back stack, dialogs, toasts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    public class Application : ContextWrapper
    {
        public static System.Threading.SynchronizationContext SynchronizationContext => Host.Ui;
        public static Context Context => Host.Application;
        public override Context ApplicationContext => this;
    }

    public class Activity : ContextThemeWrapper
    {
        public Intent Intent { get; set; }
        public Application Application => Host.Application;
        public Window Window { get; } = new Window();
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public string Title { get; set; }
        internal bool NoHistory;
        internal View content;
        internal Activity caller;
        internal int requestCode = -1;
        bool stopped;
        Result resultCode = Result.Canceled;
        Intent resultData;
        internal readonly List<AndroidX.Fragment.App.Fragment> fragments = new List<AndroidX.Fragment.App.Fragment>();

        public View ContentView => content;
        public override LayoutInflater LayoutInflater => new LayoutInflater(this);
        public AndroidX.Fragment.App.FragmentManager SupportFragmentManager => new AndroidX.Fragment.App.FragmentManager(this);
        public AndroidX.Fragment.App.FragmentManager FragmentManager => SupportFragmentManager;
        /// <summary>
        /// CurrentFocus is always null here, whereas Android returns the view that holds focus in
        /// the activity's window.
        /// </summary>
        public View CurrentFocus => null;
        public IWindowManager WindowManager { get; } = new WindowManagerImpl();

        internal void Start(Intent intent, Activity from, int code)
        {
            Intent = intent;
            caller = from;
            requestCode = code;
            var attr = (ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute));
            NoHistory = attr?.NoHistory ?? false;
            Title = attr?.Label;
            Host.Stack.Add(this);
            OnCreate(null);
            if (IsFinishing) return;
            OnStart();
            if (IsFinishing) return;
            OnResume();
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRestart() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
        public virtual void SetContentView(View view) => content = view;

        public T FindViewById<T>(int id) where T : View => content?.FindViewById<T>(id);
        public View FindViewById(int id) => FindViewById<View>(id);

        public override void StartActivity(Intent intent) => Host.Launch(this, intent.Component, intent, -1);
        public override void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public void StartActivityForResult(Intent intent, int requestCode) => Host.Launch(this, intent.Component, intent, requestCode);
        public void StartActivityForResult(Type type, int requestCode) => StartActivityForResult(new Intent(this, type), requestCode);

        public void SetResult(Result resultCode) { this.resultCode = resultCode; }
        public void SetResult(Result resultCode, Intent data) { this.resultCode = resultCode; resultData = data; }

        /// <summary>
        /// The action is always posted to Host.Ui and runs later, even on the UI thread; Android's
        /// runOnUiThread runs it at once there and posts only from other threads.
        /// </summary>
        public void RunOnUiThread(Action action) => Host.Ui.Post(_ => action(), null);

        /// <summary>
        /// Finish tears the activity down at once through Destroy, so OnPause, OnStop and OnDestroy
        /// have run before it returns; Android's finish only requests this, and the callbacks
        /// follow later.
        /// </summary>
        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            var wasTop = Host.Top == this;
            Destroy();
            if (caller != null && requestCode >= 0 && Host.Stack.Contains(caller))
                caller.OnActivityResult(requestCode, resultCode, resultData);
            if (wasTop && Host.Top != null && !Host.Top.IsFinishing) Host.Top.Restart();
        }

        /// Another activity comes on top: this one is paused and stopped until it shows again.
        internal void Stop() { if (stopped || IsFinishing) return; stopped = true; OnPause(); OnStop(); }
        internal void Restart() { stopped = false; OnRestart(); OnStart(); OnResume(); }

        internal void ToFront(Intent intent)
        {
            var wasTop = Host.Top == this;
            Host.Stack.Remove(this); Host.Stack.Add(this);
            OnNewIntent(intent);
            if (!wasTop) Restart();
        }

        internal void Destroy()
        {
            IsFinishing = true;
            Host.Stack.Remove(this);
            foreach (var d in Host.Dialogs.Where(d => d.Owner == this).ToList()) Host.Dialogs.Remove(d);
            if (!stopped) { OnPause(); OnStop(); }
            OnDestroy();
            IsDestroyed = true;
        }

        internal void NewIntent(Intent intent) { OnNewIntent(intent); Restart(); }
        public void FinishAffinity() { foreach (var a in Host.Stack.ToArray()) a.Destroy(); }
        public void FinishAndRemoveTask() => FinishAffinity();
        /// <summary>
        /// OnSaveInstanceState is never called, and the new instance's OnCreate gets a null bundle,
        /// whereas Android's recreate saves instance state and hands it to the new instance.
        /// </summary>
        public void Recreate() { var i = Intent; Finish(); Host.Launch(null, GetType(), i, -1); }
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        public Android.Views.InputMethods.InputMethodManager InputMethodManager => new Android.Views.InputMethods.InputMethodManager();
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Context Context { get; }
        internal Activity Owner => Context as Activity;
        public View ContentView { get; private set; }
        public Window Window { get; } = new Window();
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; set; } = true;
        public string Title { get; set; }
        public event EventHandler DismissEvent;
        /// The dialog fragment this dialog shows, if any.
        public AndroidX.Fragment.App.DialogFragment Fragment { get; internal set; }
        public Dialog(Context context) { Context = context; }
        public Dialog(Context context, int theme) : this(context) { }
        public void SetContentView(int layoutResID) => ContentView = new LayoutInflater(Context).Inflate(layoutResID, null);
        public void SetContentView(View view) => ContentView = view;
        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetTitle(string title) => Title = title;
        public void RequestWindowFeature(int featureId) { }
        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);
        public virtual void Show() { IsShowing = true; if (!Host.Dialogs.Contains(this)) Host.Dialogs.Add(this); }
        /// <summary>
        /// Hide dismisses the dialog, removing it from Host.Dialogs and raising DismissEvent;
        /// Android's hide only makes the window invisible and keeps the dialog for a later show.
        /// </summary>
        public void Hide() => Dismiss();
        public virtual void Dismiss() { IsShowing = false; Host.Dialogs.Remove(this); DismissEvent?.Invoke(this, EventArgs.Empty); }
        public void Cancel() => Dismiss();
        public virtual string Describe() => Title;
    }

    public class AlertDialog : Dialog
    {
        internal string message;
        internal readonly List<(string text, EventHandler<DialogClickEventArgs> handler, DialogButtonType which)> buttons
            = new List<(string, EventHandler<DialogClickEventArgs>, DialogButtonType)>();
        public AlertDialog(Context context) : base(context) { }

        public bool HasButton(string text) => buttons.Any(b => b.text == text);

        /// <summary>
        /// The dialog is dismissed before the button's handler runs; in Android the listener runs
        /// first and the dismiss follows.
        /// </summary>
        public void Press(string text)
        {
            var b = buttons.First(x => x.text == text);
            Dismiss();
            b.handler?.Invoke(this, new DialogClickEventArgs((int)b.which));
        }

        public override string Describe() =>
            string.Join("  ", new[] { Title, message }.Where(s => !string.IsNullOrEmpty(s))) + "  " + string.Join(" ", buttons.Select(b => "[" + b.text + "]"));

        public class Builder : AlertDialogBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(new AlertDialog(context)) { }
            /// <summary>
            /// The theme argument is ignored.
            /// </summary>
            public Builder(Context context, int theme) : this(context) { }
        }
    }

    /// The builder that both Android.App.AlertDialog and AndroidX's AlertDialog hand out.
    public abstract class AlertDialogBuilder<TBuilder, TDialog> where TBuilder : AlertDialogBuilder<TBuilder, TDialog> where TDialog : AlertDialog
    {
        protected readonly TDialog dialog;
        protected AlertDialogBuilder(TDialog dialog) { this.dialog = dialog; }
        TBuilder Me => (TBuilder)this;
        public TBuilder SetTitle(string title) { dialog.Title = title; return Me; }
        public TBuilder SetTitle(int id) { dialog.Title = Host.GetString(id); return Me; }
        public TBuilder SetMessage(string message) { dialog.message = message; return Me; }
        public TBuilder SetMessage(Java.Lang.ICharSequence message) { dialog.message = message?.ToString(); return Me; }
        public TBuilder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return Me; }
        public TBuilder SetView(View view) { dialog.SetContentView(view); return Me; }
        public TBuilder SetView(int layout) { dialog.SetContentView(layout); return Me; }
        public TBuilder SetIcon(int icon) => Me;
        public TBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons.Add((text, handler, DialogButtonType.Positive)); return Me; }
        public TBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons.Add((text, handler, DialogButtonType.Negative)); return Me; }
        public TBuilder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons.Add((text, handler, DialogButtonType.Neutral)); return Me; }
        public TBuilder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => SetPositiveButton(text, (s, e) => listener?.OnClick(dialog, e.Which));
        public TBuilder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => SetNegativeButton(text, (s, e) => listener?.OnClick(dialog, e.Which));
        /// <summary>
        /// Create returns the same dialog on every call, whereas Android's Builder.create builds a
        /// new dialog each time.
        /// </summary>
        public TDialog Create() => dialog;
        public TDialog Show() { dialog.Show(); return dialog; }
    }
}
