/*
 * Lists hiring offers for one position of the user's chain. The position id comes from the
 * "id_cargo" intent extra and is sent with the user's chain id to GameApi on a background thread;
 * an "ok" answer fills a RecyclerView whose cards open ChainHireEmployeeConfirmActivity with the
 * chosen offer as JSON. The user is restored from the saved bundle and the missing-user redirect
 * works as in ChainEmployeesActivity. An "unauthorized" answer clears the user and opens
 * MainActivity for a result, and other answers or parse failures show a retry dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Java.Util;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "ChainHireEmployeeOffersActivity")]
    public class ChainHireEmployeeOffersActivity : Activity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        RecyclerView recyclerView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_chain_hire_employee_offers);

            loginHelper = new LoginHelper(this);
            // On re-creation the user saved as JSON by OnSaveInstanceState is written back into
            // LoginHelper before GetUsuario reads it.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario", null);
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // With no logged-in user the screen goes to MainActivity and returns before any view
            // is wired or request sent.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, .8f));
                Finish();
            };

            // GetIntExtra yields 0 when the caller put no "id_cargo" extra, and that 0 is sent to
            // the server unchanged.
            asyncSearchOfertasRedeFuncionarios(Intent.GetIntExtra("id_cargo", 0));
        }

        /// <summary>
        /// The blocking .Result call runs inside Task.Run, off the UI thread, and each UI change is
        /// posted back through Application.SynchronizationContext.
        /// </summary>
        public async void asyncSearchOfertasRedeFuncionarios(int id_cargo)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                // The query needs both the chain id taken from the logged-in user and the position
                // id passed in.
                string result = api.SearchOfertasRedeFuncionarios(usuario, loginHelper, usuario.rede.id_rede, id_cargo).Result;

                // A reply that arrives while the activity is finishing is ignored.
                if (!IsFinishing)
                {
                    try
                    {
                        // The anonymous template gives the deserializer the expected shape: a
                        // "retorno" string and a list of OfertaFuncionario under "ofertas".
                        var anonType = new { retorno = "", ofertas = new List<OfertaFuncionario>() };
                        var response = JsonConvert.DeserializeAnonymousType(result, anonType);

                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                // This class has no OnActivityResult override, so returning from
                                // the login screen does not start a new search here.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);

                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loader.Visibility = ViewStates.Gone;

                                ChainEmployeesOffersAdapter adapter = new ChainEmployeesOffersAdapter(this, response.ofertas);

                                // The adapter raises its own back event, and this handler closes
                                // the screen in response.
                                adapter.OnBackBtnClick += () =>
                                {
                                    Finish();
                                };

                                // The card position indexes response.ofertas, so it assumes the
                                // adapter keeps that list's order.
                                adapter.OnCardClick += (int postion) =>
                                {
                                    OfertaFuncionario offer = response.ofertas[postion];

                                    Intent intent = new Intent(this, typeof(ChainHireEmployeeConfirmActivity));
                                    // The confirm screen receives the whole offer serialized as
                                    // JSON under "offerJson".
                                    intent.PutExtra("offerJson", JsonConvert.SerializeObject(offer));
                                    this.StartActivity(intent);
                                };

                                recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                recyclerView.SetAdapter(adapter);
                            }, null);
                        }
                        else
                        {
                            // An unexpected "retorno" is thrown so that it reaches the same
                            // warning dialog as a parse failure.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            // AlertDialog here is Android.App.AlertDialog, since
                            // AndroidX.AppCompat.App is not imported; this matches the plain
                            // Activity base class.
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // A retry repeats the search with the same position id.
                                asyncSearchOfertasRedeFuncionarios(id_cargo);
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

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                // The user is saved under "savedUsuario", the key OnCreate restores from.
                string usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }
    }
}
