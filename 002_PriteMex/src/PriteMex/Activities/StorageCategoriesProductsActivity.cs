/*
 * Lists the stored products of one product type, chosen by the id_tipo_produto and dtipo_produto
 * extras. It follows the same pattern as the offers screen: restore the user or redirect to
 * MainActivity, fetch on a worker thread, then post view updates to the main thread. When the
 * isAddingToShowcase extra is set, the fetch also sends the showcase area's id_tipo_area_venda and
 * the purchase button is hidden. In that mode, tapping a product opens
 * ShowcaseAreaProductSetActivity instead of StorageProductDetailActivity. Coming back from the
 * offers screen, or from a successful relogin, reloads the list into the existing adapter.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriteMex.Activities
{
    [Activity(Label = "StorageCategoriesProductsActivity")]
    public class StorageCategoriesProductsActivity : Activity
    {
        LoginHelper loginHelper;

        Usuario usuario;

        ProgressBar loader;
        ListView productsList;
        StorageCategoryProductsAdapter adapter;
        /// <summary>
        /// Latest product list from the server. The card click handler indexes into it, and reloads
        /// pass it to the adapter, so both use the same positions.
        /// </summary>
        List<Produto> produtos;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_storage_categories_products);

            loginHelper = new LoginHelper(this);

            // The saved user is restored into LoginHelper before GetUsuario so that a recreated
            // activity still has its session.
            if (savedInstanceState != null)
            {
                string savedUsuarioJson = savedInstanceState.GetString("savedUsuario");

                if (savedUsuarioJson != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson));
            }

            usuario = loginHelper.GetUsuario();

            // Without a user the screen cannot load anything, so it hands off to MainActivity and
            // stops here.
            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));

                this.Finish();
                return;
            }

            var tvTitle = FindViewById<TextView>(Resource.Id.title);
            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            var purchaseBtn = FindViewById<LinearLayout>(Resource.Id.purchaseBtn);

            this.loader = FindViewById<ProgressBar>(Resource.Id.progress_bar);
            this.productsList = FindViewById<ListView>(Resource.Id.products_list);

            // Builds the title from the type name passed by the caller. A missing extra leaves the
            // parentheses empty.
            tvTitle.Text = "Storage (" + this.Intent.GetStringExtra("dtipo_produto") + ")";

            closeBtn.Click += delegate (object e, EventArgs i)
            {
                closeBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));

                this.Finish();
            };

            purchaseBtn.Click += delegate (object e, EventArgs i)
            {
                purchaseBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));

                // The offers screen is opened without the showcase extras, so it always runs in
                // normal purchase mode.
                var intent = new Intent(this, typeof(PurchaseProductOffersActivity));

                // Request code 2 makes OnActivityResult reload this storage list when the offers
                // screen closes.
                this.StartActivityForResult(intent, 2);
            };

            // In showcase mode the user only picks from existing stock, so buying is hidden.
            if (this.Intent.GetBooleanExtra("isAddingToShowcase", false))
            {
                purchaseBtn.Visibility = ViewStates.Gone;
            }

            // A missing id_tipo_produto extra is sent as 0.
            asyncGetEmpresaCategoriaEstoqueProdutos(this.usuario.empresa.id_empresa, this.Intent.GetIntExtra("id_tipo_produto", 0));
        }

        public async void asyncGetEmpresaCategoriaEstoqueProdutos(int id_empresa, int id_tipo_produto)
        {
            await Task.Run(() =>
            {
                var api = new GameApi();

                string result;

                // In showcase mode the area is deserialized from showcaseAreaJson, and its
                // id_tipo_area_venda is passed as an extra query argument.
                if (this.Intent.GetBooleanExtra("isAddingToShowcase", false))
                {
                    var area = JsonConvert.DeserializeObject<Mostruario>(this.Intent.GetStringExtra("showcaseAreaJson"));
                    result = api.GetEmpresaCategoriaEstoqueProdutos(usuario, loginHelper, id_empresa, id_tipo_produto, area.id_tipo_area_venda).Result;
                }
                else
                {
                    result = api.GetEmpresaCategoriaEstoqueProdutos(usuario, loginHelper, id_empresa, id_tipo_produto).Result;
                }

                // A response that arrives after the screen started closing is ignored.
                if (IsFinishing)
                    return;

                try
                {
                    var responseTemplate = new
                    {
                        retorno = "",
                        produtos = new List<Produto>()
                    };

                    var response =
                        JsonConvert.DeserializeAnonymousType(result, responseTemplate);

                    // An unauthorized session clears the stored user and opens login for a result,
                    // which OnActivityResult handles.
                    if (response.retorno == "unauthorized")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            loginHelper.ClearUsuario();

                            this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                        return;
                    }
                    else if (response.retorno != "ok")
                        throw new Exception("Invalid return: " + response.retorno);

                    Application.SynchronizationContext.Post(_ =>
                    {
                        this.loader.Visibility = ViewStates.Gone;

                        this.produtos = response.produtos;

                        // Only the first successful load creates the adapter, passing the showcase
                        // flag; later loads reuse it.
                        if (adapter == null)
                        {
                            adapter = new StorageCategoryProductsAdapter(this, response.produtos, this.Intent.GetBooleanExtra("isAddingToShowcase", false));

                            productsList.DividerHeight = 0;
                            productsList.Adapter = adapter;
                            adapter.OnCardClickListener += (pos) =>
                            {
                                // Tapping a row serializes that product to JSON for the next
                                // screen. The target screen depends on the showcase flag.
                                var prod = produtos[pos];
                                if (this.Intent.GetBooleanExtra("isAddingToShowcase", false))
                                {
                                    var intent = new Intent(this, typeof(ShowcaseAreaProductSetActivity));
                                    intent.PutExtra("showcaseAreaJson", this.Intent.GetStringExtra("showcaseAreaJson"));
                                    intent.PutExtra("productJson", JsonConvert.SerializeObject(prod));
                                    this.StartActivity(intent);
                                }
                                else
                                {
                                    var intent = new Intent(this, typeof(StorageProductDetailActivity));
                                    intent.PutExtra("productJson", JsonConvert.SerializeObject(prod));
                                    this.StartActivity(intent);
                                }
                            };
                        }
                        else
                        {
                            // Reloads hand the new list to the existing adapter, with no filtering
                            // on this screen.
                            adapter.UpdateItems(produtos);

                            adapter.NotifyDataSetChanged();
                        }
                    }, null);

                }
                catch (Exception)
                {
                    // The dialog cannot be dismissed. Retry calls the same method with the same
                    // arguments, and Cancel closes the screen.
                    Application.SynchronizationContext.Post(_ =>
                    {
                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetCancelable(false);
                        alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                        alert.SetPositiveButton("Try Again", delegate (object sender, DialogClickEventArgs e)
                        {
                            asyncGetEmpresaCategoriaEstoqueProdutos(id_empresa, id_tipo_produto);
                        });
                        alert.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs e)
                        {
                            this.Finish();
                        });

                        alert.Show();
                    }, null);
                }
            });
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Stores the user under "savedUsuario", the key OnCreate restores from.
            if (usuario != null)
            {
                string serializedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", serializedUsuario);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Returning from the offers screen (code 2) reloads whatever its result was. A relogin
            // reloads only on Ok, and a cancelled relogin closes this screen.
            if ((requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) || requestCode == 2)
            {
                asyncGetEmpresaCategoriaEstoqueProdutos(this.usuario.empresa.id_empresa, this.Intent.GetIntExtra("id_tipo_produto", 0));
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                this.Finish();
            }
        }
    }
}
