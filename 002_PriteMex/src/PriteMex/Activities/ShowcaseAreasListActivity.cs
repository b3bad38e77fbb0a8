/*
 * Lists the company's sales areas and opens ShowcaseAreaProductsActivity for the one tapped.
 * OnCreate restores or reads the logged-in user and redirects to MainActivity when there is none.
 * The fetch is started from OnStart, so the list is requested again each time the screen comes
 * back into view. asyncGetEmpresaAreasVenda runs the API call on a worker thread and posts every
 * UI change to the main thread. An "unauthorized" reply clears the user and starts a relogin whose
 * result OnActivityResult turns into a refetch or a close.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using PriteMex.Adapters;


namespace PriteMex.Activities
{
    [Activity(Label = "ShowcaseAreasListActivity")]
    public class ShowcaseAreasListActivity : Activity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        ListView areasList;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_showcase_areas_list);

            loginHelper = new LoginHelper(this);

            // A recreated screen first pushes the user saved under "savedUsuario" back into
            // LoginHelper, so GetUsuario below can return it.
            if (savedInstanceState != null)
            {
                if (savedInstanceState.GetString("savedUsuario") != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedInstanceState.GetString("savedUsuario")), true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // Calling Finish inside OnCreate makes Android skip OnStart, so the fetch there never
            // runs without a user or views.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            areasList = FindViewById<ListView>(Resource.Id.areas_list);
            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.close_btn);

            closeBtn.Click += delegate (object sender, EventArgs args) {
                closeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                Finish();
            };
        }

        /// <summary>
        /// Runs on first show and again on every return to this screen, so the list is reloaded
        /// each time. The loader is made visible again because a previous successful load hid it.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            loader.Visibility = ViewStates.Visible;
            asyncGetEmpresaAreasVenda(usuario.empresa.id_empresa);
        }

        /// <summary>
        /// Declared async void so lifecycle methods and the retry button can start it without
        /// awaiting. The worker thread blocks on .Result, so the whole reply is in hand before it
        /// is parsed.
        /// </summary>
        public async void asyncGetEmpresaAreasVenda(int id_empresa)
        {
            await Task.Run(() => {
                GameApi gameApi = new GameApi();
                string response = gameApi.GetEmpresaAreasVenda(usuario, loginHelper, id_empresa).Result;
                // A reply that arrives after the screen started finishing is ignored, so nothing
                // is posted to a closing activity.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType, describing a "retorno" status and
                        // an "areas_venda" list of Mostruario.
                        var template = new { retorno = "", areas_venda = new System.Collections.Generic.List<Mostruario>() };
                        var finalResponse = JsonConvert.DeserializeAnonymousType(response, template);

                        if (finalResponse.retorno == "unauthorized")
                        {
                            // Runs on the main thread. The user is cleared so MainActivity starts
                            // logged out, and RESULT_RELOGIN ties its answer to OnActivityResult.
                            Android.App.Application.SynchronizationContext.Post((e) => {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (finalResponse.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post((e) => {
                                loader.Visibility = ViewStates.Gone;
                                areasList.DividerHeight = 0;

                                var adapter = new ShowcaseAreasListAdapter(this, finalResponse.areas_venda);
                                areasList.Adapter = adapter;
                                // The tapped position indexes the list the adapter was built from.
                                // That area is re-serialized to JSON as "showcaseAreaJson", the
                                // extra ShowcaseAreaProductsActivity parses.
                                adapter.OnCardClickListener += delegate (int pos) {
                                    var area = finalResponse.areas_venda[pos];

                                    var next = new Intent(this, typeof(ShowcaseAreaProductsActivity));
                                    next.PutExtra("showcaseAreaJson", JsonConvert.SerializeObject(area));
                                    StartActivity(next);
                                };
                            }, null);
                        }
                        else
                        {
                            // Any status other than "ok" or "unauthorized" becomes an exception,
                            // so it shows the same retry dialog as a parse failure.
                            throw new Exception("Invalid return: " + finalResponse.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be cancelled by tapping outside. "Try Again" repeats
                        // the fetch for the same company and "Cancel" closes the screen, while the
                        // loader stays visible.
                        Android.App.Application.SynchronizationContext.Post((e) => {
                            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);

                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try Again", delegate (object sender, DialogClickEventArgs e) {
                                asyncGetEmpresaAreasVenda(id_empresa);
                            });
                            dialog.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs e) {
                                Finish();
                            });

                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Saves the user as JSON under the key OnCreate restores from.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                String savedUsuario = JsonConvert.SerializeObject(usuario);

                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        /// <summary>
        /// Only relogin results are handled: Ok refetches for the user's company and any other
        /// result code closes the screen.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncGetEmpresaAreasVenda(usuario.empresa.id_empresa);
                return;
            }
            if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }
    }
}
