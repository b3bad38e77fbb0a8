/*
 * Shows the regions a business can be created in, fetched from the game API, and hands the region
 * the user picks back to the screen that started it. OnCreate restores the current user and then
 * starts asyncGetRegioes, which runs the request on a background thread and posts all view work
 * back to the main thread. Tapping a card opens RegionDetailActivity with request code 2; when
 * that returns Ok, its "regionJson" extra is passed back as this activity's own result. An
 * "unauthorized" reply clears the user and opens a relogin, after which OnActivityResult fetches
 * again; any other failure shows a retry dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Views.Animations;
using AndroidX.RecyclerView.Widget;
using PriteMex.Helpers;
using PriteMex.Api;
using PriteMex.Models;
using PriteMex.Adapters;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "CreateBusinessSelRegionActivity")]
    public class CreateBusinessSelRegionActivity : Activity
    {
        LoginHelper loginHelper;
        Usuario usuario;
        ProgressBar loader;
        RecyclerView recyclerView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_create_business_select_region);

            loginHelper = new LoginHelper(this);

            // recurar usuario caso necessario
            if (savedInstanceState != null)
            {
                // Reads the user that OnSaveInstanceState stored under this same key and gives it
                // to loginHelper, so the GetUsuario call below can return it after Android
                // recreates the activity.
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            usuario = loginHelper.GetUsuario(); // recupera o usuario atual

            // caso nao exista um usuario atual, levar para reinicio e base
            if (usuario == null)
            {
                // The API request needs a user, so without one the screen is left at once; the
                // return also skips the view lookups and the fetch below.
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.createBusinessSelRegionCloseBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.createBusinessSelRegionLoader);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.createBusinessSelRegionRecyclerView);

            // close by touch
            closeBtn.Click += (e, i) => {
                AlphaAnimation alphaAnimation = new AlphaAnimation(1, 0.8f);
                closeBtn.StartAnimation(alphaAnimation);
                this.Finish();
            };

            // iniciar consulta
            asyncGetRegioes();
        }

        /// <summary>
        /// The caller does not wait for this. The request blocks on .Result inside Task.Run, so
        /// only the worker thread waits. The retry button and a successful relogin call it again,
        /// and each call makes a new request.
        /// </summary>
        public async void asyncGetRegioes()
        {
            await Task.Run(()=>{
                GameApi api = new GameApi();
                String regioesJson = api.GetRegioes(usuario, loginHelper).Result;
                // When the activity is closing, nothing is posted, so no adapter or dialog is
                // built for a screen that is going away.
                if (!this.IsFinishing) // as vezes o usuario fecha a activity antes da operacao terminar
                {
                    try
                    {
                        // This template sets the expected shape, a retorno string and a region
                        // list. A malformed body throws here and is handled by the catch below,
                        // the same as a retorno other than "ok" or "unauthorized".
                        var response = new { retorno = "", regioes = new List<Regiao>() };
                        response = JsonConvert.DeserializeAnonymousType(regioesJson, response);

                        if (response.retorno == "unauthorized")
                        {
                            // Views and activity calls must run on the main thread, so this work
                            // is posted there from the worker thread.
                            Application.SynchronizationContext.Post(_ => {
                                loginHelper.ClearUsuario();
                                // The login result comes back in OnActivityResult under
                                // RESULT_RELOGIN.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if(response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ => {
                                loader.Visibility = ViewStates.Gone;
                                RegionListAdapter adapter = new RegionListAdapter(this, response.regioes);

                                recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                recyclerView.SetAdapter(adapter);

                                // pos indexes response.regioes, the same list given to the
                                // adapter, so a card position always maps to its region.
                                adapter.OnCardClick += (pos) => {
                                    // visualizar regiao em detalhe
                                    Regiao regiao = response.regioes[pos];
                                    Intent intentRegion = new Intent(this, typeof(RegionDetailActivity));
                                    intentRegion.PutExtra("json", JsonConvert.SerializeObject(regiao));
                                    intentRegion.PutExtra("selectRegion", true);
                                    // Request code 2 is matched in OnActivityResult to pass the
                                    // confirmed region back.
                                    StartActivityForResult(intentRegion, 2);
                                };
                            }, null);
                        }
                        else
                            throw new System.Exception("Invalid return: "+response.retorno);
                    }
                    catch (Exception)
                    {
                        // no caso de algum erro nos dados ou retorno inalido da api
                        Application.SynchronizationContext.Post(_ => {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            // The dialog cannot be dismissed, so the user must either retry the
                            // fetch or close the screen.
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, s) => {
                                asyncGetRegioes();
                            });
                            alert.SetNegativeButton("Cancel", (sender, x) => {
                                this.Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Any relogin result other than Ok falls to the next branch and closes the screen.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) // retorno de login bem sucedido na recuperacao de usuario
                asyncGetRegioes();
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                // login nao aconteceu com sucesso, fechar tela por falha de recuperar usuario
                this.Finish();
            }
            else if(requestCode == 2 && resultCode == Result.Ok)
            {
                // retornar regiao selecionada para a tela anterior
                Intent resultadoRegion = new Intent();
                // data is read only when the detail screen returned Ok. Its "regionJson" is passed
                // on unchanged under the same key.
                resultadoRegion.PutExtra("regionJson", data.GetStringExtra("regionJson"));
                SetResult(Result.Ok, resultadoRegion);
                this.Finish();
            }
        }

        /// <summary>
        /// Stores the user as JSON under "savedUsuario" so that OnCreate can restore it when the
        /// activity is rebuilt.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState) // caso android fechar, right em bundle para salvar atual usuario
        {
            base.OnSaveInstanceState(outState);

            // serializar para colocar no bundle
            if (usuario != null)
            {
                string usuarioSerialized = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioSerialized);
            }
        }
    }
}
