/*
 * Shows a two-column store grid of cosmetic items of one type, picked by the "id_tipo_cosmetico"
 * extra and titled from "dtipo_cosmetico", together with the user's diamond balance. Tapping an
 * item the user does not own opens an overlay with a preview (a colour swatch or a remote image),
 * a buy button and a button that previews the item on the character. Tapping an owned item only
 * shows a toast. The field item carries the latest tapped item to the buy and preview handlers,
 * which are attached only once. Buying checks the balance locally, then asks the server through
 * VerificaCompraCosmetico, and on success reloads the list. Network calls run in Task.Run and post
 * all UI work to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using Google.Android.Material.Slider;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Models;
using PriteMex.Helpers;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "StoreCosmeticsActivity")]
    public class StoreCosmeticsActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        /// <summary>
        /// These views are found once in OnCreate and then reused by the background callbacks and
        /// the card click handlers.
        /// </summary>
        LinearLayout loaderLayout;
        RecyclerView recyclerView;
        FrameLayout paymentMethodLayout;
        ImageView itemPreviewImg;
        CardView buyCosmeticCard;
        TextView cosmeticTypeTitleText;
        TextView cosmeticNameText;
        TextView buyCosmeticValueText;
        LinearLayout buyCosmeticBtn;
        TextView diamondsBalanceText;
        LinearLayout previewCosmeticBtn;
        /// <summary>
        /// The item from the most recent card tap. The buy and preview handlers read this field
        /// when they fire, so they act on the current selection rather than the item that was
        /// tapped when they were attached.
        /// </summary>
        ItemCosmetico item;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_store_cosmetics);

            loginHelper = new LoginHelper(this);
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }
            usuario = loginHelper.GetUsuario();

            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);

            loaderLayout = FindViewById<LinearLayout>(Resource.Id.loaderLayout);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            paymentMethodLayout = FindViewById<FrameLayout>(Resource.Id.paymentMethodLayout);
            itemPreviewImg = FindViewById<ImageView>(Resource.Id.itemPreviewImg);
            cosmeticTypeTitleText = FindViewById<TextView>(Resource.Id.cosmeticTypeTitleText);
            buyCosmeticCard = FindViewById<CardView>(Resource.Id.buyCosmeticCard);
            cosmeticNameText = FindViewById<TextView>(Resource.Id.cosmeticNameText);
            buyCosmeticValueText = FindViewById<TextView>(Resource.Id.buyCosmeticValueText);
            diamondsBalanceText = FindViewById<TextView>(Resource.Id.diamondsBalanceText);
            buyCosmeticBtn = FindViewById<LinearLayout>(Resource.Id.buyCosmeticBtn);
            previewCosmeticBtn = FindViewById<LinearLayout>(Resource.Id.previewCosmeticBtn);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, .8f));
                Finish();
            };

            // The loader stays up until asyncGetCosmeticosItens posts a successful result.
            loaderLayout.Visibility = ViewStates.Visible;
            // Tapping the overlay background dismisses the purchase overlay.
            paymentMethodLayout.Click += delegate
            {
                paymentMethodLayout.Visibility = ViewStates.Gone;
            };

            cosmeticTypeTitleText.Text = Intent.GetStringExtra("dtipo_cosmetico");

            asyncGetCosmeticosItens();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Loads the items and balance for this cosmetic type. "unauthorized" starts a relogin, a
        /// retorno other than "ok" is thrown to the retry dialog, and "ok" builds a new adapter and
        /// grid. Every call therefore fully replaces the list, which is how a purchase refreshes
        /// ownership and balance.
        /// </summary>
        public async void asyncGetCosmeticosItens()
        {
            await Task.Run(() => {
                var gameApi = new GameApi();
                // If the extra is missing, type id 0 is sent.
                var responseRequest = gameApi.GetCosmeticosByType(usuario, loginHelper, Intent.GetIntExtra("id_tipo_cosmetico", 0)).Result;

                if (IsFinishing)
                    return;

                try
                {
                    // The template gives the reply's shape: retorno, a list of ItemCosmetico and
                    // an int saldo.
                    var definition = new { retorno = "", itens = new List<ItemCosmetico>(), saldo = 0 };
                    var response = JsonConvert.DeserializeAnonymousType(responseRequest, definition);
                    if (response.retorno == "unauthorized")
                    {
                        Application.SynchronizationContext.Post((_) => {
                            loginHelper.ClearUsuario();
                            StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                        return;
                    }
                    if (response.retorno != "ok")
                    {
                        throw new Exception("Retorno inválido: " + response.retorno);
                    }
                    Application.SynchronizationContext.Post((_) => {
                        loaderLayout.Visibility = ViewStates.Gone;
                        // "N0" adds group separators and no decimals in the current culture, so
                        // under en-US a saldo of 12500 shows as "12,500 diamonds".
                        diamondsBalanceText.Text = response.saldo.ToString("N0") + " diamonds";

                        var adapter = new StoreCosmeticsAdapter(this, response.itens);
                        recyclerView.SetLayoutManager(new GridLayoutManager(this, 2));
                        recyclerView.SetAdapter(adapter);
                        // pos indexes the response.itens list that was passed to this adapter, so
                        // it matches the card the user sees.
                        adapter.OnCardClick += delegate (int pos)
                        {
                            item = response.itens[pos];
                            // Only items with user_has equal to 0 open the purchase overlay, and
                            // any other value falls through to the "already purchased" toast.
                            if (item.user_has == 0)
                            {
                                paymentMethodLayout.Visibility = ViewStates.Visible;
                                buyCosmeticCard.Visibility = ViewStates.Visible;

                                cosmeticNameText.Text = item.dcosmetico;
                                buyCosmeticValueText.Text = item.preco.ToString("N0") + " diamonds";
                                // Clears the previous item's background and image first, so a
                                // swatch or picture from the last tap does not carry over.
                                itemPreviewImg.SetBackgroundResource(0);
                                itemPreviewImg.SetImageResource(0);
                                // With tipo_efeito "hex", valor_efeito is parsed as a colour
                                // string. With "img", dfoto_preview is loaded with 10-pixel
                                // rounded corners. Any other value leaves the preview empty.
                                if (item.tipo_efeito == "hex")
                                {
                                    itemPreviewImg.SetBackgroundResource(Resource.Drawable.rounded_button);
                                    itemPreviewImg.SetBackgroundColor(Color.ParseColor(item.valor_efeito));
                                }
                                else if (item.tipo_efeito == "img")
                                {
                                    // Covers are stretched to fill the preview, and other types
                                    // keep their aspect ratio inside it.
                                    itemPreviewImg.SetScaleType(item.dtipo_cosmetico == "Covers" ? ImageView.ScaleType.FitXy : ImageView.ScaleType.FitCenter);
                                    Glide
                                        .With(this)
                                        .Load(
                                            "https://uploads.example/cosmeticos/" +
                                            item.dfoto_preview
                                        ).Transform(new RoundedCorners(10))
                                        .Into(itemPreviewImg);
                                }
                                // Without this guard, each card tap would add another Click
                                // handler, and one press would then send several purchase
                                // requests.
                                if (!buyCosmeticBtn.HasOnClickListeners)
                                {
                                    buyCosmeticBtn.Click += delegate
                                    {
                                        // The local balance check avoids a request that cannot
                                        // succeed. The server still rejects a purchase with
                                        // "diamante-insuficiente".
                                        if (response.saldo < item.preco)
                                        {
                                            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                            alert.SetTitle("Warning!");
                                            alert.SetCancelable(false);
                                            alert.SetMessage("You don't have enough diamonds for this purchase.");

                                            alert.SetNegativeButton("Cancel", (sender, e) =>
                                            {
                                                paymentMethodLayout.Visibility = ViewStates.Gone;
                                            });
                                            alert.Show();
                                            return;
                                        }
                                        VerificaCompraCosmetico(item.id_cosmetico);
                                    };
                                }
                                if (!previewCosmeticBtn.HasOnClickListeners)
                                {
                                    previewCosmeticBtn.Click += delegate
                                    {
                                        previewCosmeticBtn.StartAnimation(new AlphaAnimation(1f, .8f));
                                        // Opens the character profile for the signed-in character
                                        // with the selected item, so the cosmetic can be seen
                                        // before buying it.
                                        AndroidX.Fragment.App.DialogFragment fragment = new CharacterProfileFragment(
                                            this,
                                            usuario.personagem.id_personagem,
                                            usuario.personagem.nome + " " + usuario.personagem.sobrenome,
                                            usuario.usuario,
                                            loginHelper,
                                            item
                                        );
                                        fragment.Show(SupportFragmentManager, "characterProfileFragment");
                                    };
                                }

                                return;
                            }
                            Toast.MakeText(this, "Item already purchased.", ToastLength.Short).Show();
                        };
                    }, null);
                }
                catch (Exception)
                {
                    Application.SynchronizationContext.Post((_) => {
                        var alert = new Android.App.AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetCancelable(false);
                        alert.SetMessage("Unable to get data (Cod 01). Please, verify your connection and try again. If persists, contact us.");
                        alert.SetPositiveButton("Try Again", (sender, e) =>
                        {
                            asyncGetCosmeticosItens();
                            return;
                        });
                        alert.SetNegativeButton("Cancel", (sender, e) =>
                        {
                            Finish();
                        });
                        alert.Show();
                        return;
                    }, null);
                }
            });
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // A successful relogin or a result with request code 2 reloads the list. A relogin
            // that ends any other way closes the store.
            if ((requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) || requestCode == 2)
            {
                asyncGetCosmeticosItens();
                return;
            }

            if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        public override void OnBackPressed()
        {
            // Back first closes an open purchase overlay and leaves the store only when no overlay
            // is showing.
            if (paymentMethodLayout.Visibility == ViewStates.Visible)
            {
                paymentMethodLayout.Visibility = ViewStates.Gone;
                return;
            }
            Finish();
        }

        /// <summary>
        /// Buys a cosmetic by id. The overlay is hidden and the loader shown first.
        /// "diamante-insuficiente" shows a warning, "ok" shows a toast and reloads the list, and
        /// any other reply or failure offers a retry with the same id.
        /// </summary>
        public async void VerificaCompraCosmetico(int id_cosmetico)
        {
            Application.SynchronizationContext.Post((_) => {
                loaderLayout.Visibility = ViewStates.Visible;
                paymentMethodLayout.Visibility = ViewStates.Gone;
            }, null);
            await Task.Run(() => {
                var gameApi = new GameApi();
                var responseRequest = gameApi.VerificaPersonagemCompraCosmetico(usuario, loginHelper, id_cosmetico).Result;

                if (IsFinishing)
                    return;

                try
                {
                    var definition = new { retorno = "" };
                    // The template reads only retorno, because this reply carries no balance or
                    // item data.
                    var response = JsonConvert.DeserializeAnonymousType(responseRequest, definition);
                    if (response.retorno == "diamante-insuficiente")
                    {
                        Application.SynchronizationContext.Post((_) => {
                            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("You don't have enough diamonds for this purchase");

                            alert.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                paymentMethodLayout.Visibility = ViewStates.Gone;
                            });
                            alert.Show();
                        }, null);
                        return;
                    }
                    if (response.retorno != "ok")
                    {
                        throw new Exception("Retorno inválido: " + response.retorno);
                    }
                    Application.SynchronizationContext.Post((_) => {
                        Toast.MakeText(this, "Successful purchased!", ToastLength.Long).Show();
                        // The reload hides the loader and updates both ownership flags and the
                        // diamond balance from the server.
                        asyncGetCosmeticosItens();
                    }, null);
                }
                catch (Exception)
                {
                    Application.SynchronizationContext.Post((_) => {
                        var alert = new Android.App.AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetCancelable(false);
                        alert.SetMessage("Unable to get data (Cod 02). Please, verify your connection and try again. If persists, contact us.");
                        alert.SetPositiveButton("Try Again", (sender, e) =>
                        {
                            VerificaCompraCosmetico(id_cosmetico);
                            return;
                        });
                        alert.SetNegativeButton("Cancel", (sender, e) =>
                        {
                            Finish();
                        });
                        alert.Show();
                        return;
                    }, null);
                }
            });
        }
    }
}
