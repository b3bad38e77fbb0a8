/*
 * Shows the chain's finances screen for the logged-in user, or sends the user back to MainActivity
 * when there is no user to show. It restores the user from the saved-state bundle if needed, reads
 * it through LoginHelper, and fetches the chain's balance and payable bills from GameApi on a
 * background thread. Every view change that follows is posted back to the main thread. A
 * successful reply updates the cached user's chain balance and fills a RecyclerView through
 * ChainFinancesAdapter. The adapter's button events open the deposit or withdraw screen, the unit
 * transfer screen and the payable bills screen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;

using Newtonsoft.Json;
using AndroidX.RecyclerView.Widget;

namespace PriteMex.Activities
{
    [Activity(Label = "ChainFinancesActivity")]
    public class ChainFinancesActivity : Activity
    {
        LoginHelper loginHelper;
        /// <summary>
        /// Cached user read in OnCreate; the fetch later overwrites its chain balance and persists
        /// it again through loginHelper.
        /// </summary>
        Usuario usuario;
        ProgressBar loader;
        RecyclerView recyclerView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.chain_finances_layout);

            loginHelper = new LoginHelper(this);
            // Puts the user serialized by OnSaveInstanceState back into loginHelper before
            // GetUsuario runs, so a recreated activity reads that user.
            if (savedInstanceState != null)
            {
                string jsonUser = savedInstanceState.GetString("savedUsuario");
                if (jsonUser != null) { loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(jsonUser), true); }
            }

            usuario = loginHelper.GetUsuario();
            // Without a user there is no chain id to query, so the screen hands off to
            // MainActivity; the return stops the rest of OnCreate from running.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }
            else
            {
                var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);

                loader = FindViewById<ProgressBar>(Resource.Id.loader);
                recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

                closeBtn.Click += (object e, EventArgs i) =>
                {
                    closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                    Finish();
                    return;
                };

                asyncGetRedeEmpresasFinanceiro(usuario.rede.id_rede);
            }
        }
        /// <summary>
        /// Runs the blocking GameApi call on the thread pool and reacts to the reply's "retorno"
        /// field; "Try again" in the error dialog re-enters this method with the same chain id.
        /// </summary>
        public async void asyncGetRedeEmpresasFinanceiro(int id_rede)
        {
            await Task.Run(() => {

                GameApi api = new GameApi();
                string response = api.GetRedeEmpresasFinanceiro(usuario, loginHelper, id_rede).Result;

                // If the activity is already finishing when the reply arrives, the reply is
                // dropped and nothing is posted to the UI.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType: only its property names and types
                        // matter, and they decide which JSON fields are read.
                        var jsonModel = new {
                            retorno = "",
                            dinheiro = 0.0,
                            contas_a_pagar = new List<ContaAPagar>()
                        };

                        var apiResponse = JsonConvert.DeserializeAnonymousType(response, jsonModel);

                        // A rejected session clears the stored user and opens MainActivity with
                        // the RESULT_RELOGIN request code.
                        if (apiResponse.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ => {

                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);

                            }, null);
                        }
                        else if (apiResponse.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ => {

                                loader.Visibility = ViewStates.Gone;

                                // Keeps the cached user's chain balance in step with the server,
                                // so the transfer screen's balance checks use this value.
                                usuario.rede.dinheiro = apiResponse.dinheiro;
                                loginHelper.SetUsuario(usuario, true);


                                // Two item keys, in this order, handed to ChainFinancesAdapter
                                // together with the balance and the bills list.
                                List<string> itens = new List<string>();
                                itens.Add("header");
                                itens.Add("contas_a_pagar");

                                var adapter = new ChainFinancesAdapter(this, itens, apiResponse.dinheiro, apiResponse.contas_a_pagar);
                                // Deposit and withdraw open the same screen; the "isDeposit" extra
                                // is what ChainFinancesTransferActivity reads to pick the
                                // direction.
                                adapter.OnDepositBtnClick += () => {

                                    var intent = new Intent(this, typeof(ChainFinancesTransferActivity));
                                    intent.PutExtra("isDeposit", true);
                                    StartActivity(intent);

                                };
                                adapter.OnWithdrawBtnClick += () => {

                                    var intent = new Intent(this, typeof(ChainFinancesTransferActivity));
                                    intent.PutExtra("isDeposit", false);
                                    StartActivity(intent);

                                };
                                adapter.OnUnitTransferBtnClick += () => {

                                    var intent = new Intent(this, typeof(ChainFinancesUnitsTransferActivity));
                                    StartActivity(intent);

                                };
                                adapter.OnPayableBillsCardClick += () => {

                                    var intent = new Intent(this, typeof(ChainFinancesPayableBillsActivity));
                                    StartActivity(intent);

                                };

                                recyclerView.SetLayoutManager(new LinearLayoutManager(this));
                                recyclerView.SetAdapter(adapter);

                            }, null);
                        }
                        else { throw new Exception("Invalid return: " + apiResponse.retorno); }
                    }
                    catch (Exception)
                    {
                        // Reached by the throw for any retorno other than "unauthorized" or "ok",
                        // and by a deserialization failure; the dialog cannot be cancelled, so the
                        // user must retry or leave.
                        Application.SynchronizationContext.Post(_ => {

                            AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                            alertDialog.SetTitle("Warning!");
                            alertDialog.SetCancelable(false);
                            alertDialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alertDialog.SetPositiveButton("Try again", (object sender, DialogClickEventArgs e) => { asyncGetRedeEmpresasFinanceiro(id_rede); });
                            alertDialog.SetNegativeButton("Cancel", (object sender, DialogClickEventArgs e) => { Finish(); });
                            alertDialog.Show();

                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Pairs with the restore in OnCreate under the same "savedUsuario" key.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                string jsonUser = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", jsonUser);
            }
        }
    }
}
