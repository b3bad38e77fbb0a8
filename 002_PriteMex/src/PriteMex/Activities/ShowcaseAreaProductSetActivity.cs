/*
 * Lets a signed-in player choose how many units of one product to place in a sales area and at
 * what unit sell price. OnCreate restores the user, reads the sales area and the product from JSON
 * intent extras, shows the product's figures, and links a markup slider to the sell-price field so
 * that each one updates the other. The shared isEditing flag keeps the two from endlessly
 * re-triggering each other. Confirm checks the price and the area's capacity, asks for
 * confirmation in a fragment, and then calls asyncAlterarAreaVendaProduto, which posts the
 * server's answer back to the UI thread. An unauthorized answer sends the player to log in again,
 * and OnActivityResult then repeats the same request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using Bumptech.Glide;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Listeners;
using PriteMex.Models;
using Google.Android.Material.Slider;
using Java.Lang;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "ShowcaseAreaProductSetActivity", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ShowcaseAreaProductSetActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        /// <summary>
        /// Sales area read from the "showcaseAreaJson" extra. After a successful update its counts
        /// are refreshed and it is passed back to the products list.
        /// </summary>
        Mostruario showcaseArea;
        AppCompatSpinner quantitySpinner;
        Slider markupSlider;

        #region Product
        Produto produto;
        /// <summary>
        /// Kept in a field so the slider handler can detach it while writing the price field and
        /// attach it again afterwards.
        /// </summary>
        MaskCurrencyReverse maskListener;
        #endregion
        #region Cost
        /// <summary>
        /// Set by the confirm handler's parse. OnActivityResult reuses it when it retries after a
        /// relogin.
        /// </summary>
        float sellPrice;
        /// <summary>
        /// Read and flipped by SellPriceEdt_TextChanged. A change event that arrives while it is
        /// true is skipped and clears it. An event that arrives while it is false is handled and
        /// sets it, so the next event is skipped. The slider handler sets it before writing the
        /// field so the slider is not recomputed from its own output.
        /// </summary>
        bool isEditing = false;
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The shared base layout supplies a scroll container and the header views. This
            // screen's own layout is inflated into that container.
            SetContentView(Resource.Layout.activity_base);
            var nsv = FindViewById<NestedScrollView>(Resource.Id.nsvContainer);
            var view = ((LayoutInflater)GetSystemService(LayoutInflaterService)).Inflate(Resource.Layout.action_showcase_product_set, null, false);
            nsv.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            nsv.AddView(view);

            loginHelper = new LoginHelper(this);

            // When the process was recreated, the user saved by OnSaveInstanceState is put back
            // into LoginHelper before GetUsuario reads it.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // Without a user there is nothing to act for, so it opens MainActivity instead. The
            // return is needed because everything below dereferences usuario.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            var productImage = FindViewById<ImageView>(Resource.Id.productImage);
            var productName = FindViewById<TextView>(Resource.Id.productName);
            var productQualidade = FindViewById<TextView>(Resource.Id.productQuality);
            var productCost = FindViewById<TextView>(Resource.Id.productCost);
            var productSell = FindViewById<TextView>(Resource.Id.productSell);
            var productStock = FindViewById<TextView>(Resource.Id.productStock);
            var productShowcase = FindViewById<TextView>(Resource.Id.productShowcase);
            quantitySpinner = FindViewById<AppCompatSpinner>(Resource.Id.quantitySp);
            var sellPriceEdt = FindViewById<EditText>(Resource.Id.sellPriceEdt);
            var productMarkup = FindViewById<TextView>(Resource.Id.productMarkup);
            markupSlider = FindViewById<Slider>(Resource.Id.sliderMarkup);
            var productMargin = FindViewById<TextView>(Resource.Id.productMargin);

            var confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            var loader = FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // Both extras must hold valid JSON. The rest of OnCreate dereferences these objects
            // without checks.
            showcaseArea = JsonConvert.DeserializeObject<Mostruario>(Intent.GetStringExtra("showcaseAreaJson"));
            produto = JsonConvert.DeserializeObject<Produto>(Intent.GetStringExtra("productJson"));


            // When the product already has a quantity in this sales area, it replaces
            // qtde_mostruario. The spinner range, the preselection and the capacity check then
            // work from the quantity currently in this area.
            if (produto.qtde_area_venda != null)
            {
                produto.qtde_mostruario = (int)produto.qtde_area_venda;
            }

            if (produto.nome_foto != null)
            {
                Glide.With(this).Load("https://uploads.example/products/" + produto.nome_foto).Into(productImage);
                productImage.Visibility = ViewStates.Visible;
            }
            productName.Text = produto.dproduto;
            productQualidade.Text = produto.qualidade.ToString("N1");
            productCost.Text = MaskHelper.ToMoney(produto.vr_un_custo, 1000, true);
            productSell.Text = MaskHelper.ToMoney(produto.vr_un_venda, 1000, true);
            productStock.Text = produto.qtde_estoque.ToString();
            productShowcase.Text = produto.qtde_mostruario.ToString();

            FindViewById<TextView>(Resource.Id.sellAreaDsc).Text = "Sales area - " + showcaseArea.dtipo_area_venda;

            // Markup over cost, in percent. For example, cost 10 and sell 15 gives (15-10)/10*100
            // = 50. A cost of zero yields 0, which avoids dividing by zero.
            double margin = produto.vr_un_custo > 0 ? ((produto.vr_un_venda - produto.vr_un_custo) / produto.vr_un_custo) * 100 : 0;
            productMarkup.Text = margin.ToString("N2") + "%";

            if (margin > 0)
            {
                // The slider tops out at 100. The markup is rounded to two decimals by formatting
                // it with N2 and parsing the result.
                markupSlider.Value = System.Math.Min(100f, float.Parse(margin.ToString("N2")));
            }
            else
            {
                markupSlider.Value = 0;
            }

            markupSlider.SetLabelFormatter(new PercentFormatter());
            // On finger lift, it turns the slider's markup into a sell price and writes it into
            // the field. For example, cost 10 with the slider at 25 gives 12.5, which N2 formats
            // as "12.50" and the '.' removal turns into "1250", the digits-only form the field
            // holds. The mask listener is detached during the write so it does not react.
            // e.Handled = false lets the slider still handle the touch itself.
            markupSlider.Touch += delegate (object s, View.TouchEventArgs e)
            {
                if (e.Event.Action == MotionEventActions.Up)
                {
                    //Define Output
                    sellPriceEdt.RemoveTextChangedListener(maskListener);
                    double value = produto.vr_un_custo + (produto.vr_un_custo * (markupSlider.Value / 100));

                    var valueString = value.ToString("N2");
                    isEditing = true;

                    if (valueString.IndexOf('.') > -1)
                    {
                        sellPriceEdt.Text = valueString.Remove(valueString.IndexOf('.'), 1);
                    }
                    else
                    {
                        sellPriceEdt.Text = valueString;
                    }
                    sellPriceEdt.AddTextChangedListener(maskListener);
                }
                e.Handled = false;
            };

            //Populate Quantity Spinner
            var quantityList = new List<int>();
            // The range runs from 0 to stock plus the units already shown, inclusive, because
            // units already in the area can be kept. For example, stock 5 and showcase 3 gives
            // 0..8, so each position equals its quantity.
            for (int i = 0; i <= produto.qtde_estoque + produto.qtde_mostruario; i++)
            {
                quantityList.Add(i);
            }
            //Populate Spinner
            quantitySpinner.Adapter = new ArrayAdapter<int>(this, Android.Resource.Layout.SimpleSpinnerItem, quantityList);
            // The position equals the quantity because the list starts at 0, so this preselects
            // the current amount. Confirm later reads SelectedItemPosition as the quantity.
            quantitySpinner.SetSelection((int)produto.qtde_mostruario);


            //Setup Cost Edt
            sellPriceEdt.Text = produto.vr_un_venda.ToString("N2").Replace(".", string.Empty);
            if (produto.vr_un_venda == 0)
            {
                maskListener = new MaskCurrencyReverse(sellPriceEdt, "");
                sellPriceEdt.AddTextChangedListener(maskListener);
            }
            else
            {
                maskListener = new MaskCurrencyReverse(sellPriceEdt, produto.vr_un_venda.ToString("N2").Replace(".", string.Empty));
                sellPriceEdt.AddTextChangedListener(maskListener);
            }
            sellPriceEdt.TextChanged += SellPriceEdt_TextChanged;
            
            //Setup Margin
            productMargin.Text = productMargin.Text.Replace("{min}", produto.margem_min.ToString("N2") + "%");
            productMargin.Text = productMargin.Text.Replace("{max}", produto.margem_max.ToString("N2") + "%");

            confirmBtn.Click += delegate
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                // The area's total after the change is its current count plus the difference for
                // this product. For example, area 20, selected 8 and current 3 gives 25.
                float after = showcaseArea.qtde_produtos + (quantitySpinner.SelectedItemPosition - produto.qtde_mostruario);
                // Unparsable text or a price below 1 blocks the update. A successful parse also
                // stores sellPrice for a later relogin retry.
                if (!float.TryParse(sellPriceEdt.Text.Trim(), out sellPrice) || sellPrice < 1)
                {
                    AlertDialog.Builder alerta = new AlertDialog.Builder(this);
                    alerta.SetTitle("Warning!");
                    alerta.SetMessage("Entre the unit cost of the product.");
                    alerta.SetPositiveButton("OK", (s, e) =>
                    {
                        sellPriceEdt.RequestFocus();
                    });

                    alerta.Show();

                    return;
                }
                // Capacity check against the area's maximum. The message reports the remaining
                // free slots as max minus current.
                if (after > showcaseArea.max_produtos)
                {
                    AlertDialog.Builder alerta = new AlertDialog.Builder(this);
                    alerta.SetTitle("Warning!");
                    alerta.SetMessage("You're trying to allocate " + after.ToString() + " products but your sales area supports at most " + showcaseArea.max_produtos + ". You can only allocate " + (showcaseArea.max_produtos - showcaseArea.qtde_produtos) + ".");
                    alerta.SetPositiveButton("OK", (s, e) =>
                    {
                        sellPriceEdt.RequestFocus();
                    });

                    alerta.Show();

                    return;
                }

                PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Update sales area", 1, 0, null, null);
                fragment.Show(SupportFragmentManager, "performOperation");

                // The server call starts only after the fragment confirms. The button is hidden
                // and the loader shown so confirm cannot be pressed again while the call runs.
                fragment.OnConfirm += delegate
                {
                    fragment.Dismiss();

                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    asyncAlterarAreaVendaProduto(usuario.empresa.id_empresa, (int)showcaseArea.id_tipo_area_venda, produto.id_produto, quantitySpinner.SelectedItemPosition, produto.vr_un_custo, sellPrice);
                };
            };
        }

        /// <summary>
        /// Recomputes the slider from the typed price, clamped to 0..100. For example, cost 10 and
        /// a price of 12 gives 20. A price at or below cost gives 0. With a zero cost, any positive
        /// price divides by zero, which in double arithmetic gives infinity, so the slider lands on
        /// 100.
        /// </summary>
        private void SellPriceEdt_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isEditing)
            {
                isEditing = false;
                return;
            }
            isEditing = true;

            double newPrice = 0;
            // Text that does not parse as a number counts as a price of 0, which puts the slider
            // at 0.
            if (!double.TryParse(e.Text.ToString(), out newPrice))
            {
                newPrice = 0;
            }

            double margin = newPrice - produto.vr_un_custo > 0 ? ((newPrice - produto.vr_un_custo) / produto.vr_un_custo) * 100 : 0;
            if (margin <= 0)
            {
                markupSlider.Value = 0;
            }
            else if (margin > 100)
            {
                markupSlider.Value = 100;
            }
            else
            {
                markupSlider.Value = float.Parse(margin.ToString("N2"));
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            var cycle = FindViewById<TextView>(Resource.Id.cicloTxt);
            var turn = FindViewById<TextView>(Resource.Id.turnoTxt);
            var money = FindViewById<TextView>(Resource.Id.dineiroTxt);
            var labelMoney = FindViewById<TextView>(Resource.Id.labelMoney);

            // Fills the shared header with the user's round, turns and company money. usuario must
            // have been set in OnCreate.
            cycle.Text = usuario.rodada.ToString();
            turn.Text = usuario.personagem.turnos.ToString();
            money.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false);
            labelMoney.Text = "Business $";
        }

        /// <summary>
        /// async void method that runs the blocking API call inside Task.Run, off the UI thread.
        /// Every view change is posted through Application.SynchronizationContext so it runs on the
        /// main thread. If the activity is already finishing, the reply is ignored.
        /// </summary>
        public async void asyncAlterarAreaVendaProduto(int id_empresa, int id_tipo_area_venda, int id_produto, int quantidade, double preco_custo, double preco_venda)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                string responseString = api.AlterarAreaVendaProduto(usuario, loginHelper,
                    id_empresa,
                    id_tipo_area_venda,
                    id_produto,
                    quantidade,
                    preco_custo,
                    preco_venda
                ).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        // The anonymous template fixes the shape and types that the reply is read
                        // into.
                        var definition = new { retorno = "", qtde_produtos = 0, max_produtos = 0, turnos = 0 };
                        var response = JsonConvert.DeserializeAnonymousType(responseString, definition);

                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(unauthorized, null);
                        }
                        else if (response.retorno == "qtde-insuficiente")
                        {
                            Application.SynchronizationContext.Post(insufficientProducts, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // On success, it stores the new turns on the user, updates the area
                            // counts from the reply, and reopens the products list with the
                            // updated area. ClearTop removes the activities above that list if it
                            // is already in the stack.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                usuario.personagem.turnos = response.turnos;
                                loginHelper.SetUsuario(usuario, true);

                                showcaseArea.qtde_produtos = response.qtde_produtos;
                                showcaseArea.max_produtos = response.max_produtos;

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                Intent intentShow = new Intent(this, typeof(ShowcaseAreaProductsActivity));
                                intentShow.SetFlags(ActivityFlags.ClearTop);
                                intentShow.PutExtra("showcaseAreaJson", JsonConvert.SerializeObject(showcaseArea));

                                StartActivity(intentShow);
                            }, null);
                        }
                        else
                        {
                            // Any other retorno is thrown here so that it, like unparsable JSON,
                            // ends in the server-error dialog.
                            throw new System.Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (System.Exception)
                    {
                        Application.SynchronizationContext.Post(serverError, null);
                    }
                }
            });

            // Drops the stored user and asks for a login. The outcome arrives in OnActivityResult
            // under RESULT_RELOGIN.
            void unauthorized(object e)
            {
                loginHelper.ClearUsuario();
                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
            }

            // The dialog is not cancelable and offers only Cancel, which closes this screen.
            void insufficientProducts(object e)
            {
                AlertDialog.Builder alerta = new AlertDialog.Builder(this);
                alerta.SetTitle("Warning!");
                alerta.SetCancelable(false);
                alerta.SetMessage("You do not have the entered quantity of product available.");
                alerta.SetNegativeButton("Cancel", delegate { Finish(); });

                alerta.Show();
            }

            void serverError(object e)
            {
                AlertDialog.Builder alerta = new AlertDialog.Builder(this);
                alerta.SetTitle("Warning!");
                alerta.SetCancelable(false);
                alerta.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                // Try Again repeats the call with the same captured arguments, including the price
                // and quantity from the first attempt.
                alerta.SetPositiveButton("Try Again", delegate { asyncAlterarAreaVendaProduto(id_empresa, id_tipo_area_venda, id_produto, quantidade, preco_custo, preco_venda); });
                alerta.SetNegativeButton("Cancel", delegate { Finish(); });

                alerta.Show();
            }
        }

        /// <summary>
        /// Stores the user as JSON under "savedUsuario", the key that OnCreate reads back.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            // After a successful relogin, it repeats the update with the current spinner position
            // and the last parsed sellPrice. Any other relogin result closes the screen.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Android.App.Result.Ok)
            {
                asyncAlterarAreaVendaProduto(usuario.empresa.id_empresa, (int)showcaseArea.id_tipo_area_venda, produto.id_produto, quantitySpinner.SelectedItemPosition, produto.vr_un_custo, sellPrice);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        /// <summary>
        /// Label text for the markup slider, for example 25 becomes "25.00%". Deriving from
        /// Java.Lang.Object is what lets a C# class implement a Java interface.
        /// </summary>
        private class PercentFormatter : Java.Lang.Object, ILabelFormatter
        {
            public string GetFormattedValue(float p0)
            {
                return p0.ToString("N2") + "%";
            }
        }
    }
}
