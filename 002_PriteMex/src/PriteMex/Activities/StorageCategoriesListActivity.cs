/*
 * Lists the company's stock categories and opens StorageCategoriesProductsActivity for the one
 * tapped. The boolean extra "isAddingToShowcase" switches between two modes. In normal mode a
 * purchase button leads to product offers. In adding mode that button is hidden, an empty result
 * shows a message instead of a list, and the flag plus the "showcaseAreaJson" string are forwarded
 * to the next screen. As in the other list screens, OnCreate checks for a user, OnStart starts the
 * fetch, and the fetch runs off the main thread. UI work is posted back to the main thread, and an
 * "unauthorized" reply triggers a relogin handled in OnActivityResult.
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
using System.Collections.Generic;

namespace PriteMex.Activities
{
    [Activity(Label = "StorageCategoriesListActivity")]
    public class StorageCategoriesListActivity : Activity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        /// <summary>
        /// Made visible only in adding mode when the reply holds zero categories.
        /// </summary>
        TextView emptyListText;
        ListView categoriesList;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_storage_categories_list);

            loginHelper = new LoginHelper(this);

            // The user saved by OnSaveInstanceState is put back into LoginHelper before it is
            // read, so a recreated screen keeps its user.
            if (savedInstanceState != null)
            {
                if (savedInstanceState.GetString("savedUsuario") != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedInstanceState.GetString("savedUsuario")), true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // Finish here makes Android skip OnStart, so the fetch is never started without a user
            // or views.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.close_btn);
            LinearLayout purchaseBtn = FindViewById<LinearLayout>(Resource.Id.purchase_btn);

            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            emptyListText = FindViewById<TextView>(Resource.Id.empty_list_text);
            categoriesList = FindViewById<ListView>(Resource.Id.categories_list);

            closeBtn.Click += delegate (object sender, EventArgs args) {
                closeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                
                Finish();
            };

            purchaseBtn.Click += delegate (object sender, EventArgs args) {
                purchaseBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                var next = new Intent(this, typeof(PurchaseProductOffersActivity));
                StartActivity(next);
            };

            // In adding mode the purchase entry is hidden; without the extra, GetBooleanExtra
            // returns false and the button stays visible.
            if (Intent.GetBooleanExtra("isAddingToShowcase", false))
            {
                purchaseBtn.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Runs on every return to this screen, so categories are fetched again and the loader
        /// hidden by a previous success is shown again.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            loader.Visibility = ViewStates.Visible;
            asyncGetEmpresaCategoriasEstoque(usuario.empresa.id_empresa);
        }

        /// <summary>
        /// Declared async void so it can be fired from lifecycle methods and the retry button. Its
        /// worker thread blocks on .Result, so the reply is complete before it is checked against
        /// IsFinishing and parsed.
        /// </summary>
        public async void asyncGetEmpresaCategoriasEstoque(int id_empresa)
        {
            await Task.Run(() => {
                GameApi gameApi = new GameApi();
                string response = gameApi.GetEmpresaCategoriasEstoque(usuario, loginHelper, id_empresa).Result;
                if (!IsFinishing)
                {
                    try
                    {
                        // Template telling DeserializeAnonymousType to expect a "retorno" status
                        // and a "categorias" list of Estoque.
                        var template = new { retorno = "", categorias = new System.Collections.Generic.List<Estoque>() };
                        var finalResponse = JsonConvert.DeserializeAnonymousType(response, template);

                        if (finalResponse.retorno == "unauthorized")
                        {
                            // Posted to the main thread. The user is cleared before MainActivity
                            // starts, and RESULT_RELOGIN links its answer to OnActivityResult.
                            Android.App.Application.SynchronizationContext.Post((e) => {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (finalResponse.retorno == "ok")
                        {
                            // The empty message needs both conditions. For example, zero
                            // categories in normal mode falls to the else branch and binds an
                            // adapter over an empty list, so only the cleared loader changes. Zero
                            // categories in adding mode shows the message and binds no adapter.
                            if (finalResponse.categorias.Count == 0 && Intent.GetBooleanExtra("isAddingToShowcase", false))
                            {
                                Android.App.Application.SynchronizationContext.Post((e) => {
                                    loader.Visibility = ViewStates.Gone;
                                    emptyListText.Visibility = ViewStates.Visible;
                                }, null);
                            }
                            else
                            {
                                Android.App.Application.SynchronizationContext.Post((e) => {
                                    loader.Visibility = ViewStates.Gone;
                                    categoriesList.DividerHeight = 0;

                                    var adapter = new StorageCategoriesListAdapter(this, finalResponse.categorias);
                                    categoriesList.Adapter = adapter;
                                    // Positions index the same list the adapter was built from.
                                    // The category is passed on as its id and name rather than as
                                    // JSON.
                                    adapter.OnCardClickListener += delegate (int pos) {
                                        var categoria = finalResponse.categorias[pos];

                                        var next = new Intent(this, typeof(StorageCategoriesProductsActivity));
                                        // id_tipo_produto is nullable, and .Value throws
                                        // InvalidOperationException for a category without an id.
                                        next.PutExtra("id_tipo_produto", categoria.id_tipo_produto.Value);
                                        next.PutExtra("dtipo_produto", categoria.dtipo_produto);
                                        // The showcase extras are forwarded only in adding mode,
                                        // so a product screen opened in normal mode receives
                                        // neither the flag nor the area JSON.
                                        if (Intent.GetBooleanExtra("isAddingToShowcase", false))
                                        {
                                            next.PutExtra("isAddingToShowcase", Intent.GetBooleanExtra("isAddingToShowcase", false));
                                            next.PutExtra("showcaseAreaJson", Intent.GetStringExtra("showcaseAreaJson"));
                                        }
                                        
                                        StartActivity(next);
                                    };
                                }, null);
                            }
                        }
                        else
                        {
                            // Any status other than "ok" or "unauthorized" is thrown so it reaches
                            // the same retry dialog as a parse failure.
                            throw new Exception("Invalid return: " + finalResponse.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // The dialog is not cancelable, so the user must retry the fetch for the
                        // same company or close the screen. The loader stays visible meanwhile.
                        Android.App.Application.SynchronizationContext.Post((e) => {
                            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);

                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try Again", delegate (object sender, DialogClickEventArgs e) {
                                asyncGetEmpresaCategoriasEstoque(id_empresa);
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
        /// Writes the user as JSON under "savedUsuario" for OnCreate to restore.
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
        /// Handles only the relogin request: Ok reloads the categories for the user's company, and
        /// any other result code closes the screen.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncGetEmpresaCategoriasEstoque(usuario.empresa.id_empresa);
                return;
            }
            if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }
    }
}
