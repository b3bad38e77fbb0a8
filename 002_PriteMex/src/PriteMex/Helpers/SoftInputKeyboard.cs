/*
 * Wraps InputMethodManager calls for one Activity. Toggle and ShowForced sleep on a pool thread
 * (50 and 150 ms), then act on the UI thread. They return at once, and the keyboard changes a
 * moment later. HideForced acts immediately on the calling thread and ignores any exception.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace PriteMex.Helpers
{
    class SoftInputKeyboard
    {
        readonly Activity activity;

        public SoftInputKeyboard(Activity activity) => this.activity = activity;

        public void Toggle(EditText edt, bool selectAll)
        {
            ThreadPool.QueueUserWorkItem(s =>
            {
                // The sleep runs on a pool thread, so the UI thread is not blocked while waiting.
                Java.Lang.Thread.Sleep(50);

                activity.RunOnUiThread(() =>
                {
                    InputMethodManager imm = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                    // Toggling shows the keyboard when hidden and hides it when shown; the text is
                    // selected only after this call.
                    imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);

                    if (selectAll)
                    {
                        edt.SelectAll();
                    }
                });
            });

        }

        public void ShowForced(EditText edt, bool selectAll)
        {
            ThreadPool.QueueUserWorkItem(s =>
            {
                Java.Lang.Thread.Sleep(150);

                activity.RunOnUiThread(() =>
                {
                    InputMethodManager imm = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                    // The keyboard is requested for edt, which must be able to take input focus.
                    imm.ShowSoftInput(edt, ShowFlags.Forced);
                });
            });


        }

        public void HideForced(EditText edt)
        {
            try
            {
                InputMethodManager imm = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                // Flag 0 places no condition on how the keyboard was opened.
                imm.HideSoftInputFromWindow(edt.WindowToken, 0);
            }
            catch (Exception) { }
        }

        

    }
}
