/*
 * Hosts two tabs in one fragment container: realtime events and sales reports. Each tab button
 * makes its own label bold, makes the other normal, and puts a new fragment built from the login
 * helper and user in place of the current one. OnCreate first restores the user from the
 * saved-state bundle or sends the user to MainActivity when none is found. A simulated click opens
 * the realtime-events tab at startup.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "RealtimeEventsActivity")]
    public class RealtimeEventsActivity : AppCompatActivity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.RealtimeEvents);

            loginHelper = new LoginHelper(this);
            if (savedInstanceState != null)
            {
                var savedUsuarioJson = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJson != null)
                {
                    // The user saved as JSON under "savedUsuario" is given back to the login
                    // helper before it is read below.
                    var savedUsuario = JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson);
                    loginHelper.SetUsuario(savedUsuario, save: true); // bypass just for sure no new api interaction will be made
                }
            }

            usuario = loginHelper.GetUsuario();
            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            var realtimeEventsBtn = FindViewById<Button>(Resource.Id.realtimeEventsBtn);
            var reportsBtn = FindViewById<Button>(Resource.Id.reportsBtn);

            // Plays a short fade to 0.8 opacity and closes the activity straight away, without
            // waiting for the fade to end.
            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            realtimeEventsBtn.Click += (e, i) =>
            {
                realtimeEventsBtn.SetTypeface(null, TypefaceStyle.Bold);
                reportsBtn.SetTypeface(null, TypefaceStyle.Normal);
                // Replace drops the fragment that was shown, so each tab switch builds a new
                // fragment instance.
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, new RealtimeEventsFragment(loginHelper, usuario)).Commit();
            };

            reportsBtn.Click += (e, i) =>
            {
                realtimeEventsBtn.SetTypeface(null, TypefaceStyle.Normal);
                reportsBtn.SetTypeface(null, TypefaceStyle.Bold);
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, new SalesReportsFragment(loginHelper, usuario)).Commit();
            };

            // Uses the same click handler to choose the first tab, so the bold label and the
            // fragment are set together on every OnCreate.
            realtimeEventsBtn.PerformClick();
        }

        /**
         * Save loginHelper usuario state
         */
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Writes the user under the same key that OnCreate reads.
            base.OnSaveInstanceState(outState);

            // Serialize the Usuario object to JSON and save it in the Bundle
            if (usuario != null)
            {
                var usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }
    }
}
