/*
 * Lists the company's payment methods and lets the user open one to create or edit it. Loading
 * follows the shared pattern: OnCreate gets a user or redirects to MainActivity, the fetch runs on
 * a worker thread, and results are posted to the main thread. On an ok reply the adapter's card
 * click chooses a screen by row type: an empty row opens the offers screen to create a method, a
 * filled row opens the update screen with its data as JSON. Both are started with ACT_RELOAD, so
 * returning from either makes OnActivityResult fetch the list again.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Views.Animations;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Api;
using PriteMex.Adapters;
using PriteMex.Helpers;
using PriteMex.Models;


namespace PriteMex.Activities {
    [Activity(Label = "PaymentsMethodsActivity")]

    public class PaymentsMethodsActivity : Activity {
        /// <summary>
        /// ACT_LOGIN marks the login screen; ACT_RELOAD is used for the create and edit screens,
        /// whose return always triggers a refetch.
        /// </summary>
        private const int ACT_LOGIN = 1;
        private const int ACT_RELOAD = 2;

        private LoginHelper loginHelper;
        /// <summary>
        /// Signed-in user taken in OnCreate; its empresa.id_empresa keys every request.
        /// </summary>
        Usuario usuario;

        ProgressBar loader;
        RecyclerView recyclerView;
        SwipeRefreshLayout refresher;

        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_payments_methods);

            loginHelper = new LoginHelper(this);

            // Restores a user saved by OnSaveInstanceState into the login helper before reading it
            // back.
            if (savedInstanceState != null && savedInstanceState.GetString("savedUsuario") != null) {
                loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedInstanceState.GetString("savedUsuario")), true);
            }
            usuario = loginHelper.GetUsuario();
            // No user means no company to query, so MainActivity takes over and the return skips
            // the rest of setup.
            if (usuario == null) {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.actionBarClose);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            closeBtn.Click += (e, i) => {
                closeBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                Finish();
            };
            // Swiping reruns the fetch; the spinner clears when an ok reply is applied.
            refresher.Refresh += (s, e) => {
                asyncGetEmpresaFormasPagto(usuario.empresa.id_empresa);
            };
            asyncGetEmpresaFormasPagto(usuario.empresa.id_empresa);
        }

        /// <summary>
        /// async void started by OnCreate, refresh, retry and OnActivityResult; the server call
        /// blocks with .Result only inside the worker task.
        /// </summary>
        public async void asyncGetEmpresaFormasPagto(int id_empresa) {
            await Task.Run(() => {
                GameApi gameApi = new GameApi();
                var taskResult = gameApi.GetEmpresaFormasPagto(usuario, loginHelper, id_empresa).Result;

                // Replies that land after the screen started finishing are discarded.
                if (IsFinishing == false) {
                    try {
                        // Expected reply: a retorno status and a formas_pagto array of TipoPagto,
                        // e.g. {"retorno":"ok","formas_pagto":[...]}.
                        var definition = new { retorno = "", formas_pagto = new System.Collections.Generic.List<TipoPagto>() };
                        var response = JsonConvert.DeserializeAnonymousType(taskResult, definition);
                        if (response.retorno == "unauthorized") {
                            // Posted to the main thread; clears the stored user and asks for a new
                            // login with ACT_LOGIN.
                            Application.SynchronizationContext.Post((object o) => {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), ACT_LOGIN);
                            }, null);
                        } else if (response.retorno == "ok") {
                            Application.SynchronizationContext.Post((object o) => {
                                loader.Visibility = ViewStates.Gone;
                                refresher.Refreshing = false;

                                PaymentsMethodsAdapter adapterCaixas = new PaymentsMethodsAdapter(this, response.formas_pagto);
                                // pos indexes response.formas_pagto directly, so the adapter's
                                // positions must line up one-to-one with that list.
                                adapterCaixas.OnCardClick += (viewType, pos) => {

                                    var tipoPagto = response.formas_pagto[pos];
                                    // An empty row carries only the product type, so the offers
                                    // screen gets its id and description to start a new method.
                                    if (viewType == PaymentsMethodsAdapter.EMPTY_PAYMENT_ROW) {
                                        // go to create payment
                                        Intent intent = new Intent(this, typeof(PaymentsMethodsOffersActivity));
                                        intent.PutExtra("id_tipo_produto", tipoPagto.id_tipo_produto);
                                        intent.PutExtra("dtipo_produto", tipoPagto.dtipo_produto);
                                        StartActivityForResult(intent, ACT_RELOAD);

                                    } else if (viewType == PaymentsMethodsAdapter.PAYMENT_ROW) {
                                        // go to payment edit
                                        var intent = new Intent(this, typeof(PaymentsMethodsUpdateActivity));
                                        // A filled row passes its existing forma_pagto serialized
                                        // as JSON for the update screen to edit.
                                        intent.PutExtra("json", JsonConvert.SerializeObject(tipoPagto.forma_pagto));
                                        StartActivityForResult(intent, ACT_RELOAD);
                                    }
                                };
                                // Each ok reply builds a new adapter with a fresh click handler
                                // bound to that reply's list.
                                recyclerView.SetLayoutManager(new LinearLayoutManager(this));
                                recyclerView.SetAdapter(adapterCaixas);
                            }, null);
                        } else {
                            // Unknown statuses become an exception so they share the retry dialog
                            // with parse failures.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    } catch (Exception) {
                        // Non-cancelable: Try again repeats the fetch with the same id, Cancel
                        // closes the screen.
                        Application.SynchronizationContext.Post((object o) => {
                            // ask again!
                            AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", delegate {
                                asyncGetEmpresaFormasPagto(id_empresa);
                            });
                            dialog.SetNegativeButton("Cancel", delegate {
                                Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }


        /// <summary>
        /// Covers returns from login and from the create and edit screens: a login with Ok or any
        /// ACT_RELOAD return shows the spinner and refetches, while a login without Ok closes the
        /// screen.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
            if ((requestCode == ACT_LOGIN && resultCode == Result.Ok) ||
                (requestCode == ACT_RELOAD)) {
                refresher.Refreshing = true;
                asyncGetEmpresaFormasPagto(usuario.empresa.id_empresa);
            } else if (requestCode == ACT_LOGIN) {
                Finish();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);

            // Save the user's current usuario state
            if (usuario != null) {
                // Stored as JSON under "savedUsuario", the key OnCreate looks for.
                outState.PutString("savedUsuario", JsonConvert.SerializeObject(usuario));
            }
        }
    }
}
