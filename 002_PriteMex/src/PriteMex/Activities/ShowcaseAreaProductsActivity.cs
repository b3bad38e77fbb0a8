/*
 * Shows the products assigned to one sales area, which arrives as JSON in the "showcaseAreaJson"
 * intent extra. OnCreate restores or reads the logged-in user and sends the user to MainActivity
 * when there is none. Otherwise it wires the close and add buttons and starts the single fetch.
 * asyncGetEmpresaAreaVendaProdutos calls the API on a worker thread and posts each UI change back
 * to the main thread. An "unauthorized" reply clears the user and starts a relogin, and
 * OnActivityResult uses that result to refetch or close. The raw area JSON string is passed on
 * unchanged to the storage and product-set screens this one opens.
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
    [Activity(Label = "ShowcaseAreaProductsActivity")]
    public class ShowcaseAreaProductsActivity : Activity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        ListView productsList;

        /// <summary>
        /// Deserialized once in OnCreate and read again in OnActivityResult to rebuild the request
        /// after a relogin.
        /// </summary>
        Mostruario showcaseArea;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_show_case_area_products);

            loginHelper = new LoginHelper(this);

            // On recreation, the user written by OnSaveInstanceState is pushed back into
            // LoginHelper before GetUsuario reads it, so the screen can keep its user.
            if (savedInstanceState != null)
            {
                if (savedInstanceState.GetString("savedUsuario") != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedInstanceState.GetString("savedUsuario")), true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // Without a user no request can be built, so the screen hands over to MainActivity and
            // returns before any view lookup or fetch.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            productsList = FindViewById<ListView>(Resource.Id.products_list);
            
            TextView headerTitle = FindViewById<TextView>(Resource.Id.header_title);
            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.close_btn);
            LinearLayout addBtn = FindViewById<LinearLayout>(Resource.Id.add_btn);

            // Only the parsed copy is used here; the raw extra stays in the Intent and is
            // forwarded verbatim by both click handlers below.
            showcaseArea = JsonConvert.DeserializeObject<Mostruario>(Intent.GetStringExtra("showcaseAreaJson"));

            headerTitle.Text = showcaseArea.dtipo_area_venda + " (Products)";

            closeBtn.Click += delegate (object sender, EventArgs args) {
                closeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                Finish();
            };

            // Opens the storage category list in adding mode, carrying this area's JSON so the
            // screens reached from there know which area the product is for.
            addBtn.Click += delegate (object sender, EventArgs args) {
                addBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                var next = new Intent(this, typeof(StorageCategoriesListActivity));
                next.PutExtra("isAddingToShowcase", true);
                next.PutExtra("showcaseAreaJson", Intent.GetStringExtra("showcaseAreaJson"));
                StartActivity(next);
            };

            // id_tipo_area_venda is nullable, and .Value throws InvalidOperationException if the
            // area JSON had no id.
            asyncGetEmpresaAreaVendaProdutos(usuario.empresa.id_empresa, showcaseArea.id_tipo_area_venda.Value);
        }

        /// <summary>
        /// Declared async void so OnCreate, OnActivityResult and the retry button can fire it
        /// without awaiting. The body blocks its worker thread on .Result, so the reply is complete
        /// before anything below runs.
        /// </summary>
        public async void asyncGetEmpresaAreaVendaProdutos(int id_empresa, int id_tipo_area_venda)
        {
            await Task.Run(() => {
                GameApi gameApi = new GameApi();
                string response = gameApi.GetEmpresaAreaVendaProdutos(usuario, loginHelper, id_empresa, id_tipo_area_venda).Result;
                // If the screen was closed while the request was in flight, the reply is dropped
                // and no adapter or dialog is attached to a finishing activity.
                if (!IsFinishing)
                {
                    try
                    {
                        // The anonymous object only gives DeserializeAnonymousType the expected
                        // shape: a "retorno" status plus a "produtos" list.
                        var template = new { retorno = "", produtos = new System.Collections.Generic.List<Produto>() };
                        var finalResponse = JsonConvert.DeserializeAnonymousType(response, template);

                        // View and activity calls must run on the main thread, hence the Post. The
                        // user is cleared first so MainActivity starts logged out, and
                        // RESULT_RELOGIN routes its answer to OnActivityResult.
                        if (finalResponse.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post((e) => {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (finalResponse.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post((e) => {
                                loader.Visibility = ViewStates.Gone;
                                productsList.DividerHeight = 0;

                                // The click handler indexes the same list that was given to the
                                // adapter, so a card position maps straight to its product.
                                var adapter = new ShowcaseAreaProductsAdapter(this, finalResponse.produtos);
                                productsList.Adapter = adapter;
                                adapter.OnCardClickListener += delegate (int pos) {
                                    var produto = finalResponse.produtos[pos];

                                    var next = new Intent(this, typeof(ShowcaseAreaProductSetActivity));
                                    next.PutExtra("showcaseAreaJson", Intent.GetStringExtra("showcaseAreaJson"));
                                    next.PutExtra("productJson", JsonConvert.SerializeObject(produto));
                                    StartActivity(next);
                                };
                            }, null);
                        }
                        else
                        {
                            // Any status other than "ok" or "unauthorized" is turned into an
                            // exception so it ends in the same retry dialog as a parse failure.
                            throw new Exception("Invalid return: " + finalResponse.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // The loader is still visible here. The dialog cannot be dismissed by
                        // tapping outside, so the user must either retry with the same ids or
                        // close the screen.
                        Android.App.Application.SynchronizationContext.Post((e) => {
                            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);

                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try Again", delegate (object sender, DialogClickEventArgs e) {
                                asyncGetEmpresaAreaVendaProdutos(id_empresa, id_tipo_area_venda);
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
        /// Stores the user as JSON under "savedUsuario", the key OnCreate reads back.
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
        /// Only RESULT_RELOGIN is handled. Ok refetches with the usuario and showcaseArea fields,
        /// and any other result code closes the screen.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncGetEmpresaAreaVendaProdutos(usuario.empresa.id_empresa, showcaseArea.id_tipo_area_venda.Value);
                return;
            }
            if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }
    }
}
