/*
 * Shows a read-only list of a chain's receivables split into tabs. OnCreate restores or loads the
 * user, wires the close button and starts the load. The API call runs on a pool thread, and
 * parsing, binding and error handling are all posted to the main thread as one callback. On "ok"
 * the received accounts go to a page adapter tied to the tab layout; "unauthorized" sends the user
 * to log in again.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.Tabs;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "ChainFinancesPaymentsViewerActivity")]
    public class ChainFinancesPaymentsViewerActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        TabLayout tabLayout;
        AndroidX.ViewPager.Widget.ViewPager viewPager;
        TextView turnsText, balanceText;

        ChainFinancesPaymentsViewerPageAdapter adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_chain_finances_payment_viewer);

            loginHelper = new LoginHelper(this);

            if (savedInstanceState != null && savedInstanceState.GetString("savedUsuario") != null)
            {
                loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedInstanceState.GetString("savedUsuario")), true);
            }

            usuario = loginHelper.GetUsuario();
            // Without a user the activity opens MainActivity and stops; the return skips the view
            // setup.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);

            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            viewPager = FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.viewPager);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                OnBackPressed();
            };

            asyncGetRedeContasAReceberGerente();
        }

        /// <summary>
        /// The blocking .Result call runs inside Task.Run; async void means the caller in OnCreate
        /// does not wait for it.
        /// </summary>
        public async void asyncGetRedeContasAReceberGerente()
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                //Api call
                GameApi api = new GameApi();
                string response = api.GetRedeEmpresasContasAReceberGerente(usuario, loginHelper, usuario.rede.id_rede).Result;

                // When the activity is finishing, the response is dropped and nothing is posted.
                if (!IsFinishing)
                {
                    // Parsing sits inside the posted callback, so both the success path and the
                    // catch run on the main thread and can use views and dialogs directly.
                    Application.SynchronizationContext.Post(_ =>
                    {
                        try
                        {
                            var definition = new { retorno = "", contas_a_receber = new List<ContasAReceber>(), gerente_pg_atrasado = false, assistentes = new List<bool> { } };
                            var parsedResponse = JsonConvert.DeserializeAnonymousType(response, definition);

                            if (parsedResponse.retorno == "unauthorized")
                            {
                                loginHelper.ClearUsuario();
                                // Clears the stored user and opens the login screen for a result.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }
                            else if (parsedResponse.retorno == "ok")
                            {
                                loader.Visibility = ViewStates.Gone;
                                viewPager.Visibility = ViewStates.Visible;
                                tabLayout.Visibility = ViewStates.Visible;

                                loginHelper.SetUsuario(usuario, true);

                                adapter = new ChainFinancesPaymentsViewerPageAdapter(this, parsedResponse.contas_a_receber);
                                viewPager.Adapter = adapter;

                                tabLayout.SetupWithViewPager(viewPager);
                            }
                            else
                            {
                                // Any retorno other than "ok" or "unauthorized" ends up in the
                                // retry dialog below.
                                throw new System.Exception("Invalid return: " + parsedResponse.retorno);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Logs the message under the "error" tag before showing the dialog.
                            Android.Util.Log.WriteLine(Android.Util.LogPriority.Error, "error", ex.Message);
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // Retrying repeats the whole call; Cancel closes the screen.
                                asyncGetRedeContasAReceberGerente();
                            });
                            alert.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });

                            alert.Show();
                        }
                    }, null);
                }
            });
        }

        /// <summary>
        /// Reports Result.Ok to the caller and closes; the close button uses this same path.
        /// </summary>
        public override void OnBackPressed()
        {
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// Saves the user as JSON under "savedUsuario" for OnCreate to restore.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                var serialized = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", serialized);
            }
        }

        /// <summary>
        /// Binds the header views and fills round, turns and chain balance from usuario on each
        /// start.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView roundText = FindViewById<TextView>(Resource.Id.roundText);
            turnsText = FindViewById<TextView>(Resource.Id.turnsText);
            balanceText = FindViewById<TextView>(Resource.Id.balanceText);
            TextView balanceTitle = FindViewById<TextView>(Resource.Id.balanceTitle);

            roundText.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            balanceText.Text = MaskHelper.ToMoney(usuario.rede.dinheiro);
            balanceTitle.Text = "Chain $";
        }
    }
}
