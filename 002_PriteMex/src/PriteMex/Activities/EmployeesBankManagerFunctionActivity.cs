/*
 * Serves as a bank-manager menu screen. After it confirms that a logged-in user exists, it wires a
 * close button that acts like the back key and a loans card that opens the credit-lines list. The
 * user is round-tripped through saved instance state as JSON, so a recreated activity puts it back
 * into the login helper before reading it.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text.Method;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "EmployeesBankManagerFunctionActivity")]
    public class EmployeesBankManagerFunctionActivity : AppCompatActivity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.employees_bank_manager_function_activity);
            // Create your application here
            this.loginHelper = new Helpers.LoginHelper(this);
            if (savedInstanceState != null)
            {
                string json = savedInstanceState.GetString("savedUsuario");

                if (json != null)
                {
                    this.loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(json), save: true);
                }
            }
            this.usuario = this.loginHelper.GetUsuario();
            // With no user, the screen redirects to MainActivity and stops before looking up any
            // views, so the click handlers are never attached.
            if (this.usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            var closeBtn = this.FindViewById<ImageView>(Resource.Id.CloseBtn);

            var loansCard = this.FindViewById<CardView>(Resource.Id.loansCard);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                // Calls OnBackPressed rather than Finish, so the usual back-navigation handling
                // applies.
                this.OnBackPressed();
            };

            loansCard.Click += (e, i) =>
            {
                loansCard.StartAnimation(new AlphaAnimation(1f, 0.8f));

                Intent intent = new Intent(this, typeof(EmployeesBankManagerLoansCreditLinesActivity));

                // Started without requesting a result, so nothing here reacts when the
                // credit-lines screen closes.
                this.StartActivity(intent);
            };
        }


        /// <summary>
        /// Stores the user under the key that OnCreate reads back when the activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Save any data here
            if (this.usuario != null)
            {
                string json = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", json);
            }
        }
    }
}
