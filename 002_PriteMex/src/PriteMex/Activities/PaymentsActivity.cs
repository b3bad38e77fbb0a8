/*
 * Shows a payments summary for the user's company as two cards built from the qtde_formas_pagto
 * and qtde_caixas counts. OnCreate restores or reads the logged-in user, wires the close button
 * and pull-to-refresh, and starts the fetch. asyncGetEmpresaFormasPagtoResumo calls GameApi on a
 * pool thread, parses the reply and posts view work to the UI thread. That work either builds the
 * cards, sends the user to log in again, or offers a retry dialog. The cards open
 * PaymentsMethodsActivity or PaymentsCheckoutsActivity with request code 2, and OnActivityResult
 * reloads when they return or a login succeeds.
 */
using Android.OS;
using Android.Content;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Android.Views.Animations;
using Android.Views;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Runtime;
using Android.Widget;
using Android.App;
using PriteMex.Helpers;
using PriteMex.Models;
using System.Threading.Tasks;
using PriteMex.Api;
using Newtonsoft.Json;
using System;
using PriteMex.Adapters;

namespace PriteMex.Activities
{
    [Activity(Label = "PaymentsActivity")]
    public class PaymentsActivity : Activity
    {
        private LoginHelper loginHelper;
        /// <summary>
        /// Read from LoginHelper in OnCreate and sent, with its empresa.id_empresa, on every
        /// request.
        /// </summary>
        private Usuario usuario;
        /// <summary>
        /// Shown while the first load runs and hidden on the first "ok" reply.
        /// </summary>
        private ProgressBar loader;
        private SwipeRefreshLayout refresher;
        private RecyclerView recyclerView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_payments);

            loginHelper = new LoginHelper(this);

            // Puts back the user that OnSaveInstanceState stored, so a recreated activity reads it
            // from LoginHelper below.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            this.usuario = this.loginHelper.GetUsuario();
            // Without a user nothing can be fetched; MainActivity is opened and OnCreate returns
            // before touching any view.
            if (this.usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.activity_payments_close_btn_img);
            this.loader = FindViewById<ProgressBar>(Resource.Id.activity_payments_loader);
            this.refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.activity_payments_refresher);
            this.recyclerView = FindViewById<RecyclerView>(Resource.Id.activity_payments_recyclerview);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // Pull-to-refresh calls the same fetch; only the "ok" branch turns the spinner off.
            this.refresher.Refresh += (s, e) =>
            {
                asyncGetEmpresaFormasPagtoResumo(this.usuario.empresa.id_empresa);
            };

            this.asyncGetEmpresaFormasPagtoResumo(this.usuario.empresa.id_empresa);
        }

        /// <summary>
        /// Async void so handlers can call it and move on; Task.Run moves the request and parsing
        /// onto a pool thread.
        /// </summary>
        public async void asyncGetEmpresaFormasPagtoResumo(int id_empresa)
        {
            await Task.Run(() =>
            {
                var api = new GameApi();
                // GameApi is called directly here, and .Result blocks the pool thread until the
                // reply string arrives.
                string response = api.GetEmpresaFormasPagtoResumo(this.usuario, this.loginHelper, id_empresa).Result;
                // A finishing activity ignores the reply, so no adapter or dialog is posted to it.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // Shape template for DeserializeAnonymousType: the status string plus the
                        // two counts handed to PaymentsAdapter.
                        var definition = new { retorno = "", qtde_formas_pagto = 0, qtde_caixas= 0 };
                        var _response = (JsonConvert.DeserializeAnonymousType(response, definition));

                        if(_response.retorno == "unauthorized")
                        {
                            // Activity and view calls must run on the main thread, so the relogin
                            // is posted there.
                            Application.SynchronizationContext.Post((e) =>
                            {
                                this.loginHelper.ClearUsuario();
                                // RESULT_RELOGIN separates a finished login from the card screens
                                // in OnActivityResult.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (_response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post((e) =>
                            {
                                this.loader.Visibility = ViewStates.Gone;
                                this.refresher.Refreshing = false;

                                // A new adapter is made on each successful load, so a refresh
                                // rebuilds both cards from the fresh counts.
                                var adapter = new PaymentsAdapter(this, _response.qtde_formas_pagto, _response.qtde_caixas);
                                // viewType tells which card was tapped; both destinations use
                                // request code 2, so returning from either of them reloads the
                                // summary.
                                adapter.OnCardClick += (int viewType) =>
                                {
                                    if (viewType == PaymentsAdapter.METHODS_CARD_VIEW)
                                    {
                                        var intentMethods = new Intent(this, typeof(PaymentsMethodsActivity));
                                        StartActivityForResult(intentMethods, 2);
                                    }
                                    else if (viewType == PaymentsAdapter.CHECKOUTS_CARD_VIEW)
                                    {
                                        var intentCheckouts = new Intent(this, typeof(PaymentsCheckoutsActivity));
                                        StartActivityForResult(intentCheckouts, 2);
                                    }
                                };

                                this.recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                this.recyclerView.SetAdapter(adapter);
                            }, null);
                        }
                        else
                        {
                            // Any other status is raised so it reaches the retry dialog, just like
                            // a reply that fails to parse.
                            throw new Exception("Invalid return: " + _response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be dismissed by tapping outside it: "Try again"
                        // refetches for the same company, "Cancel" closes the screen.
                        Application.SynchronizationContext.Post((_) =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                asyncGetEmpresaFormasPagtoResumo(id_empresa);
                            });
                            alert.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Parsed as (relogin and Ok) or code 2, since && binds before ||: a card screen
            // returning with any result reloads, a successful login reloads, and a failed login
            // reaches Finish below.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok || requestCode == 2)
            {
                // Shows the refresh spinner during the reload; the "ok" path clears it.
                this.refresher.Refreshing = true;
                this.asyncGetEmpresaFormasPagtoResumo(this.usuario.empresa.id_empresa);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // When OnCreate redirected to login the user is null and nothing is written; otherwise
            // its JSON is stored under "savedUsuario" for OnCreate.
            if (this.usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
