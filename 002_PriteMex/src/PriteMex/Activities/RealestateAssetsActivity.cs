/*
 * Shows a company's real-estate asset summary as a single card list. OnCreate puts any user saved
 * with the activity state back into LoginHelper. If no user is then available, it sends the user
 * to MainActivity; otherwise it starts the fetch for the user's company. The fetch runs on a pool
 * thread and reads the JSON envelope's "retorno" field, which leads to relogin, the retry dialog
 * or the list. Every view change is posted back through the application's synchronization context.
 * OnSaveInstanceState writes the user as JSON under the same key that OnCreate reads.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Android.Views.Animations;
using Android.Views;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "RealestateAssetsActivity")]
    public class RealestateAssetsActivity : Activity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;

        private ProgressBar loader;
        private RecyclerView recyclerView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.realestate_list);

            loginHelper = new LoginHelper(this);
            // The user JSON written by OnSaveInstanceState is pushed back into LoginHelper before
            // GetUsuario runs, so the lookup below sees the restored user.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }
            usuario = loginHelper.GetUsuario();
            // With no user, the screen hands over to MainActivity and closes. The return keeps the
            // view setup and the fetch from running, since both dereference usuario.
            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.close_analytics_btn);
            this.loader = FindViewById<ProgressBar>(Resource.Id.loader);
            this.recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerview);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1F, 0.8F));
                Finish();
            };

            // get all data
            asyncGetImobAtivos(usuario.empresa.id_empresa);
        }

        /// <summary>
        /// Callers get control back at once because this is async void. The blocking .Result runs
        /// inside Task.Run, so the wait happens on a pool thread instead of the UI thread.
        /// </summary>
        public async void asyncGetImobAtivos(int id_empresa)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                var imobApi = new ImobApi(new GameApi());

                var responseContent = imobApi.GetImobAtivos(usuario, loginHelper, id_empresa).Result;

                // A response that arrives after the activity began finishing is dropped without
                // touching any view.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // The anonymous template only fixes the expected shape: a string "retorno"
                        // and an AtivosImobiliarios under "ativos". Its initial values just supply
                        // the types.
                        var definition = new { retorno = "", ativos = new AtivosImobiliarios() };
                        var response = JsonConvert.DeserializeAnonymousType(responseContent, definition);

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
                            // Any "retorno" other than "ok" is thrown into the catch below,
                            // including null when the field is absent. A null response also fails
                            // when "retorno" is read. Either way the retry dialog is shown.
                            throw new Exception("Invalid return: " + response.retorno);
                        }


                        // Views may only be touched on the main thread, hence the Post. The
                        // adapter gets only qtde_imoveis, and a click on any card opens
                        // RealestateBuildingsActivity with no extras.
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            loader.Visibility = ViewStates.Gone;
                            var adapter = new RealestateAssetsAdapter(this, response.ativos.qtde_imoveis);

                            adapter.OnCardClick += delegate
                            {
                                var intent = new Intent(this, typeof(RealestateBuildingsActivity));
                                this.StartActivity(intent);
                            };

                            this.recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                            this.recyclerView.SetAdapter(adapter);

                        }, null);
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be dismissed by tapping outside it, so the user must
                        // choose. Retry reruns the fetch with the same id_empresa, and Cancel
                        // closes the screen.
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", delegate (object sender, DialogClickEventArgs e)
                            {
                                asyncGetImobAtivos(id_empresa);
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
