/*
 * Shows a company's real-estate offer counts as cards, with one card each for captation,
 * brokerage, buy, sell and disputing offers. It uses the same restore-or-redirect start as the
 * assets screen. The fetch can be started from OnCreate, from the swipe gesture, from the retry
 * dialog or from OnActivityResult. Each run creates a fresh ImobApi and replaces the adapter.
 * Child screens are opened with request code 2, so coming back from any of them reloads the
 * counts. A relogin that returns Ok reloads as well, and any other relogin outcome closes the
 * screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using AndroidX.SwipeRefreshLayout.Widget;
using Android.Views.Animations;
using Android.Views;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "RealestateOffersActivity")]
    public class RealestateOffersActivity : Activity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;

        private ProgressBar loader;
        private SwipeRefreshLayout refresher;
        private RecyclerView recyclerView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.realestate_list_card);

            loginHelper = new LoginHelper(this);
            // Restores the user saved by OnSaveInstanceState into LoginHelper before it is read
            // below.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }
            usuario = loginHelper.GetUsuario();
            // With no user, hand over to MainActivity and stop. The return stops the rest of
            // OnCreate, which dereferences usuario.empresa.
            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.close_analytics_btn);
            this.loader = FindViewById<ProgressBar>(Resource.Id.loader);
            this.refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            this.recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerview);

            // The close button fades and finishes the screen. The swipe handler attached on the
            // same line as its closing brace reruns the whole fetch, and the success path below
            // turns the spinner off.
            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1F, 0.8F));
                Finish();
            }; refresher.Refresh += delegate (object s, EventArgs e)
            {
                asyncGetImobOfertas(usuario.empresa.id_empresa);
            };

            // get all data
            asyncGetImobOfertas(usuario.empresa.id_empresa);
        }

        /// <summary>
        /// Runs the blocking API call on a pool thread and marshals each view change back to the UI
        /// thread. The same method serves the first load, swipe refresh, retry and returns from
        /// child screens.
        /// </summary>
        public async void asyncGetImobOfertas(int id_empresa)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                var imobApi = new ImobApi(new GameApi());

                var responseContent = imobApi.GetImobOfertas(usuario, loginHelper, id_empresa).Result;

                // If the activity is already finishing when the response arrives, nothing further
                // is done with it.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // Template for the envelope: a string "retorno" plus an
                        // OfertasImobiliarias under "ofertas", which holds the five counts passed
                        // to the adapter.
                        var definition = new { retorno = "", ofertas = new OfertasImobiliarias() };
                        var response = JsonConvert.DeserializeAnonymousType(responseContent, definition);

                        // The stored user is cleared and MainActivity is opened with
                        // RESULT_RELOGIN. OnActivityResult then decides between reloading and
                        // closing.
                        if (response.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);

                            return;
                        }
                        else if (response.retorno != "ok")
                        {
                            // Any "retorno" other than "ok", including a missing one, is routed
                            // into the catch so the retry dialog appears.
                            throw new Exception("Invalid return: " + response.retorno);
                        }

                        // Both the first-load loader and the swipe spinner are reset here because
                        // this one path ends every kind of load. Each successful load swaps in a
                        // new adapter and layout manager.
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            loader.Visibility = ViewStates.Gone;
                            refresher.Refreshing = false;
                            var adapter = new RealestateOffersAdapter(this, response.ofertas.qtde_captacao, response.ofertas.qtde_corretagem, response.ofertas.qtde_compra, response.ofertas.qtde_venda, response.ofertas.qtde_disputando);

                            // The card's view type picks the child screen. All five use request
                            // code 2, which OnActivityResult treats as "reload on return". A view
                            // type matching none of the constants does nothing.
                            adapter.OnCardClick += delegate (int viewType)
                            {
                                if (viewType == RealestateOffersAdapter.DISPUTING_CARD_VIEW)
                                {
                                    var intent = new Intent(this, typeof(RealestateDisputingOffersActivity));
                                    StartActivityForResult(intent, 2);
                                }
                                else if (viewType == RealestateOffersAdapter.CAPTATION_CARD_VIEW)
                                {
                                    var intent = new Intent(this, typeof(RealestateCaptationOffersActivity));
                                    StartActivityForResult(intent, 2);
                                }
                                else if (viewType == RealestateOffersAdapter.BROKERAGE_CARD_VIEW)
                                {
                                    var intent = new Intent(this, typeof(RealestateBrokerageOffersActivity));
                                    StartActivityForResult(intent, 2);
                                }
                                else if (viewType == RealestateOffersAdapter.BUY_CARD_VIEW)
                                {
                                    var intent = new Intent(this, typeof(RealestateBuyOffersActivity));
                                    StartActivityForResult(intent, 2);
                                }
                                else if (viewType == RealestateOffersAdapter.SELL_CARD_VIEW)
                                {
                                    var intent = new Intent(this, typeof(RealestateSellOffersActivity));
                                    StartActivityForResult(intent, 2);
                                }
                            };

                            this.recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                            this.recyclerView.SetAdapter(adapter);
                        }, null);
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be dismissed without a choice. Retry reruns the fetch
                        // with the same id_empresa, and Cancel closes the screen.
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", delegate (object sender, DialogClickEventArgs e)
                            {
                                asyncGetImobOfertas(id_empresa);
                            });
                            dialog.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs e)
                            {
                                Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Request code 2 reloads for any result code, including a back press from the child
        /// screen. RESULT_RELOGIN reloads only when the result is Ok and otherwise closes the
        /// screen. Other request codes are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if ((requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) || requestCode == 2)
            {
                // The spinner is shown so the reload is visible, and the success callback turns it
                // off again.
                refresher.Refreshing = true;
                asyncGetImobOfertas(usuario.empresa.id_empresa);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        /// <summary>
        /// Saves the current user as JSON under the key that OnCreate restores from.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                var savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
