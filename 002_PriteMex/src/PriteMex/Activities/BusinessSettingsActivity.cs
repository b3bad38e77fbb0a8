/*
 * Shows a settings screen for the logged-in user's business, with a back button, a button that
 * opens the close-business screen and a button that shows the business profile dialog. OnCreate
 * places the inner_business_settings layout inside the shared activity_loader layout and gets the
 * user from LoginHelper, first restoring it from saved state if there is one. If no user is found,
 * it sends the user to MainActivity instead. OnSaveInstanceState writes the user as JSON under
 * "savedUsuario", which is the key OnCreate reads back after the activity is recreated. OnStart
 * fills the header counters from the same user each time the screen becomes visible.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;

using PriteMex.Helpers;
using PriteMex.Models;
using PriteMex.Api;
using Newtonsoft.Json;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Java.Lang;
using Color = Android.Graphics.Color;
using Android.Views;
using Android.Content.Res;
using Android.Graphics;
using Android.Views.Animations;
using PriteMex.Fragments;
using Android.Provider;
using Java.Security;

namespace PriteMex.Activities
{
    [Activity(Label = "BusinessSettingsActivity")]
    public class BusinessSettingsActivity : AppCompatActivity
    {
        /// <summary>
        /// Current user, set in OnCreate and read later by OnStart and OnSaveInstanceState.
        /// </summary>
        Usuario usuario;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_loader);
            NestedScrollView bodyContainer = FindViewById<NestedScrollView>(Resource.Id.bodyContainer);
            // The inner layout is inflated without a parent and then added to the scroll
            // container, so the views found below come from this combined tree.
            View innerView = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.inner_business_settings, null);
            bodyContainer.AddView(innerView);

            // === SUPPORT FUNCTIONS

            LoginHelper loginHelper = new LoginHelper(this);
            // When the activity is recreated, the saved JSON is pushed back into LoginHelper
            // before GetUsuario reads it.
            if (savedInstanceState != null)
            {
                string usuarioJson = savedInstanceState.GetString("savedUsuario");
                if (usuarioJson != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(usuarioJson), true);
            }

            usuario = loginHelper.GetUsuario();
            // Without a user every later step would dereference null, so the screen hands off to
            // MainActivity and stops here.
            if(usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }
            // === OBJECTS

            ImageView backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
            TextView tvTitulo = FindViewById<TextView>(Resource.Id.tvTitulo);
            TextView tvSubTitleSobre = FindViewById<TextView>(Resource.Id.tvSubTitleSobre);
            Button businessInventoryBtn = FindViewById<Button>(Resource.Id.btnInventory);
            Button closeBusinessBtn = FindViewById<Button>(Resource.Id.btnCloseBusiness);


            // === LISTENERS

            backBtn.Click += delegate
            {
                backBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // === DATA INSERTION

            tvTitulo.Text = usuario.empresa.nome_fantasia;
            // Subtitle joins segment and activity branch, for example "Retail / Food".
            tvSubTitleSobre.Text = usuario.empresa.dsegmento + " / " + usuario.empresa.dramo_atividade;


            // === BUTTON ACTIONS

            closeBusinessBtn.Click += delegate
            {
                closeBusinessBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Intent intent = new Intent(this, typeof(CloseBusinessActivity));
                StartActivity(intent);
            };

            businessInventoryBtn.Click += delegate
            {
                businessInventoryBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                // The dialog gets this activity, the business object and the same LoginHelper
                // instance.
                BusinessProfileFragment businessProfileFragment = new BusinessProfileFragment(this, usuario.empresa, loginHelper, null);
                businessProfileFragment.Show(this.SupportFragmentManager, "businessProfileFragment");
            };
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                string usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }

        /// <summary>
        /// Runs on every start, so the header is rewritten from the usuario field each time the
        /// screen returns to the foreground.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            TextView tvRound = FindViewById<TextView>(Resource.Id.tvRound);
            TextView tvTurns = FindViewById<TextView>(Resource.Id.tvTurns);
            TextView tvMoneyInHand = FindViewById<TextView>(Resource.Id.tvMoneyInHand);
            TextView tvMoneyLegend = FindViewById<TextView>(Resource.Id.tvMoneyLegend);

            tvRound.Text = usuario.rodada.ToString();
            tvTurns.Text = usuario.personagem.turnos.ToString();
            tvMoneyInHand.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999d, false, "$ ");
            tvMoneyLegend.Text = "Business $";
        }
    }
}
