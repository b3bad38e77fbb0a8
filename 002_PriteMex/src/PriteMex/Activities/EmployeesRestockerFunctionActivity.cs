/*
 * Shows a menu screen with two cards that open the markup and the strategy screens, but only once
 * a logged-in user is available. OnCreate first puts any user saved in the instance state back
 * into LoginHelper, then reads the user from LoginHelper; with no user it opens MainActivity and
 * closes itself. OnSaveInstanceState writes the current user back as JSON under the same key, so a
 * recreated activity can restore it.
 */
using System.Text;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Text;
using Android.Util;
using Android.Views.Animations;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.CardView.Widget;

using Newtonsoft.Json;

using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Activities
{
    [Activity(Label = "EmployeesRestockerFunctionActivity")]
    public class EmployeesRestockerFunctionActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_employees_restocker_function);

            loginHelper = new LoginHelper(this);
            // On a recreated activity, the user saved in OnSaveInstanceState is handed to
            // LoginHelper before GetUsuario is called below, so the read sees it.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();
            // The return matters: without it the handlers below would still be wired on a screen
            // that is already finishing.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.close_btn);
            var markupCard = FindViewById<CardView>(Resource.Id.markup_card);
            var strategiesCard = FindViewById<CardView>(Resource.Id.strategies_card);

            closeBtn.Click += delegate
            {
                // Fades the view from full to 0.8 opacity as visual feedback for the tap.
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                OnBackPressed();
            };

            markupCard.Click += delegate
            {
                markupCard.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Intent intent = new Intent(this, typeof(EmployeesRestockerFunctionMarkupsActivity));
                StartActivity(intent);
            };

            strategiesCard.Click += delegate
            {
                strategiesCard.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Intent intent = new Intent(this, typeof(EmployeesRestockerFunctionStrategiesActivity));
                StartActivity(intent);
            };
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saves nothing when there is no user, so a restore then falls through to the redirect
            // to MainActivity.
            if (usuario != null)
            {
                var jsonUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", jsonUsuario);
            }
        }
    }
}
