/*
 * Shows the chain's management modules in a RecyclerView and routes card taps to the employees or
 * finances screens. OnCreate restores the cached user and shows the loader. OnStart fills the
 * header from cached values and requests the modules; it runs each time the activity becomes
 * visible, so returning from a child screen reloads them. The load builds ManageChainAdapter once,
 * reuses it afterwards, and stores the returned round, turns and money in the cached user.
 * OnActivityResult retries the load after a successful relogin.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.CardView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriteMex.Activities
{
    [Activity(Label = "ManageChainActivity")]
    public class ManageChainActivity : Android.App.Activity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        Android.Widget.LinearLayout loaderLayout;
        AndroidX.RecyclerView.Widget.RecyclerView recyclerView;
        Android.Widget.TextView roundText;
        Android.Widget.TextView turnsText;
        Android.Widget.TextView balanceText;

        /// <summary>
        /// Created by the first successful load. Later loads only replace its items, so its event
        /// handlers are attached once.
        /// </summary>
        ManageChainAdapter adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.manage_chain_activity);

            loginHelper = new LoginHelper(this);

            // A user saved by OnSaveInstanceState is put back into LoginHelper before the cache is
            // read, so a recreated activity keeps the same data.
            if (savedInstanceState != null)
            {
                var usuarioData = savedInstanceState.GetString("savedUsuario");
                if (usuarioData != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(usuarioData));
                }
            }

            usuario = loginHelper.GetUsuario();

            // Without a cached user nothing can be loaded, so the app returns to MainActivity and
            // the rest of OnCreate is skipped.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            loaderLayout = FindViewById<Android.Widget.LinearLayout>(Resource.Id.loaderLayout);
            recyclerView = FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recyclerView);

            // Stays visible until the first successful response hides it.
            loaderLayout.Visibility = Android.Views.ViewStates.Visible;
        }

        protected override void OnStart()
        {
            base.OnStart();

            // The result is applied by a callback posted to the main thread, which cannot run
            // before this method returns, so the header fields assigned below are set by then.
            asyncGetRedeModulos(usuario.rede.id_rede);

            roundText = FindViewById<Android.Widget.TextView>(Resource.Id.roundText);
            turnsText = FindViewById<Android.Widget.TextView>(Resource.Id.turnsText);
            balanceText = FindViewById<Android.Widget.TextView>(Resource.Id.balanceText);
            Android.Widget.TextView chainCost = FindViewById<Android.Widget.TextView>(Resource.Id.chainCost);

            roundText.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            balanceText.Text = PriteMex.Helpers.MaskHelper.ToMoney(usuario.rede.dinheiro, 99999, false, "$ ");
            chainCost.Text = "Chain $";
        }

        /// <summary>
        /// Fire-and-forget loader: the blocking .Result runs on a pool thread, and a response that
        /// arrives while the activity is finishing is ignored.
        /// </summary>
        public async void asyncGetRedeModulos(int id_rede)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string data = gameApi.GetRedeModulos(usuario, loginHelper, id_rede).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType; fields missing from the JSON keep
                        // these defaults.
                        var definition = new { retorno = "", modulos = new List<ModuloRede>(), dinheiro = 0.0, rodada = 0, turnos = 0, acesso_antecipado = 0 };
                        var response = JsonConvert.DeserializeAnonymousType(data, definition);

                        if (response.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                loaderLayout.Visibility = Android.Views.ViewStates.Gone;

                                // On reloads the existing adapter gets the new list and a full
                                // refresh, which keeps its handlers and the RecyclerView setup in
                                // place.
                                if (adapter != null)
                                {
                                    adapter.UpdateItems(response.modulos);
                                    adapter.NotifyDataSetChanged();
                                }
                                else
                                {
                                    // The flag is true only when the server's acesso_antecipado is
                                    // greater than the user's, e.g. user 0 and server 1 give true,
                                    // while equal values give false.
                                    adapter = new ManageChainAdapter(this, response.modulos, usuario.acesso_antecipado < response.acesso_antecipado);
                                    adapter.OnBackBtnClick += () => {
                                        OnBackPressed();
                                    };
                                    adapter.OnSettingsBtnClick += () => {
                                       
                                    };
                                    adapter.OnRealtimeEventsBtnClick += () => {
                                        
                                    };
                                    adapter.OnEarlyAccessBtnClick += () => {
                                        Analytics.TrackEvent("VIP Activity Open - manage chain");
                                        var intent = new Intent(this, typeof(BecomeVipActivity));
                                        StartActivity(intent);
                                    };
                                    // The tapped position's view type decides the target screen.
                                    // Types other than employees and finances open nothing.
                                    adapter.OnCardClick += (pos) => {
                                        int viewType = adapter.GetItemViewType(pos);

                                        if (viewType == ManageChainAdapter.EMPLOYEES_VIEW)
                                        {
                                            var intent = new Intent(this, typeof(ChainEmployeesActivity));
                                            StartActivity(intent);
                                        }
                                        else if (viewType == ManageChainAdapter.FINANCES_VIEW)
                                        {
                                            var intent = new Intent(this, typeof(ChainFinancesActivity));
                                            StartActivity(intent);
                                        }
                                    };

                                    // A vertical, non-reversed linear layout is set once, together
                                    // with the adapter.
                                    recyclerView.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(this, AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical, false));
                                    recyclerView.SetAdapter(adapter);
                                }

                                // Server values replace the cached round, turns and money, which
                                // are saved through LoginHelper before the header shows them.
                                usuario.rodada = response.rodada;
                                usuario.personagem.turnos = response.turnos;
                                usuario.rede.dinheiro = response.dinheiro;

                                loginHelper.SetUsuario(usuario);

                                roundText.Text = usuario.rodada.ToString();
                                turnsText.Text = usuario.personagem.turnos.ToString();
                                balanceText.Text = PriteMex.Helpers.MaskHelper.ToMoney(usuario.rede.dinheiro, 99999, false, "$ ");
                            }, null);
                        }
                        else
                        {
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Try again repeats the load for the same id_rede; Cancel closes the
                        // activity.
                        Android.App.Application.SynchronizationContext.Post(_ => {
                            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", (sender, e) => {
                                asyncGetRedeModulos(id_rede);
                            });
                            dialog.SetNegativeButton("Cancel", (sender, e) => {
                                Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                var usuarioData = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioData);
            }
        }

        /// <summary>
        /// After a relogin that returns Ok, the modules are reloaded for the cached user's chain. A
        /// relogin with any other result closes this screen, and other request codes are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncGetRedeModulos(usuario.rede.id_rede);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }
    }
}
