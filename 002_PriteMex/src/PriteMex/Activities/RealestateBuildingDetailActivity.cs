/*
 * Shows one real-estate asset passed in as JSON and lets the signed-in player set or change its
 * sale offer. OnCreate restores the user from saved state or the login helper, fills the detail
 * views and wires the price-adjust, reset and confirm buttons. Confirming opens a
 * PerformOperationFragment, and its confirmation calls asyncSetImobOfertaVenda. That method runs
 * the API call on a worker thread and posts each UI reaction back through the application's
 * synchronization context. An unauthorized reply starts MainActivity for a relogin, and
 * OnActivityResult then retries with the price kept in the sellPrice field.
 */
using System;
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
using AndroidX.CardView.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Listeners;
using PriteMex.Models;
using Google.Android.Material.Slider;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    /// <summary>
    /// AdjustResize shrinks the window when the soft keyboard opens, so the offer field inside the
    /// scroll view can still be scrolled into view while typing.
    /// </summary>
    [Activity(Label = "RealestateBuildingDetailActivity", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class RealestateBuildingDetailActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// Holds the persisted user; it is read in OnCreate and cleared or rewritten by the API
        /// reply handler.
        /// </summary>
        private LoginHelper loginHelper;
        private Usuario usuario;
        /// <summary>
        /// The asset shown on this screen, deserialized from the "buildingJson" intent extra; its
        /// id is sent with the offer request.
        /// </summary>
        private AtivoImobiliario imovel;
        private MaskCurrencyReverse maskListener;

        /// <summary>
        /// Kept as fields because the background reply handler toggles these two views: the button
        /// is hidden and the loader shown while a request is in flight.
        /// </summary>
        private Button confirmBtn;
        private ProgressBar loader;

        /// <summary>
        /// Stored as a field so that OnActivityResult can resend the same price after a relogin
        /// without reading the text box again.
        /// </summary>
        private float sellPrice;
        private bool isEditing;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_realestate_building_detail);

            // The scrollable content comes from a separate layout that is inflated and added to
            // the NestedScrollView, so the FindViewById calls below can find its views only after
            // AddView runs.
            NestedScrollView nestedScrollView = FindViewById<NestedScrollView>(Resource.Id.layoutScroll);
            View contentView = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.scroll_content_realestate_building_detail, null);

            nestedScrollView.SetBackgroundColor(Android.Graphics.Color.ParseColor("#fcfcfc"));
            nestedScrollView.AddView(contentView);

            loginHelper = new LoginHelper(this);

            // The user is restored into the login helper before GetUsuario is called, so a
            // recreated activity reads the user it saved in OnSaveInstanceState.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");

                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            usuario = loginHelper.GetUsuario();

            // Without a user the screen cannot work: it opens MainActivity and returns at once, so
            // no code below touches a null usuario.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.open_games);
            TextView id_ativo = FindViewById<TextView>(Resource.Id.id_ativo);
            TextView dregiao = FindViewById<TextView>(Resource.Id.dregiao);
            TextView areaUtilTotal = FindViewById<TextView>(Resource.Id.areaUtilTotal);
            TextView areaUtilConstruida = FindViewById<TextView>(Resource.Id.areaUtilConstruida);
            TextView valor_compra = FindViewById<TextView>(Resource.Id.valor_compra);
            RecyclerView listStructures = FindViewById<RecyclerView>(Resource.Id.listStructures);
            CardView offerCard = FindViewById<CardView>(Resource.Id.offerCard);
            TextView currentPrice = FindViewById<TextView>(Resource.Id.currentPrice);
            TextView deltaPrice = FindViewById<TextView>(Resource.Id.deltaPrice);

            LinearLayout setOfferDiv = FindViewById<LinearLayout>(Resource.Id.setOfferDiv);
            Button plus5Btn = FindViewById<Button>(Resource.Id.plus5Btn);
            Button plus10Btn = FindViewById<Button>(Resource.Id.plus10Btn);
            Button plus25Btn = FindViewById<Button>(Resource.Id.plus25Btn);
            Button plus50Btn = FindViewById<Button>(Resource.Id.plus50Btn);
            Button plus100Btn = FindViewById<Button>(Resource.Id.plus100Btn);
            Button plus150Btn = FindViewById<Button>(Resource.Id.plus150Btn);
            TextView previewText = FindViewById<TextView>(Resource.Id.previewText);
            EditText sellPriceEdt = FindViewById<EditText>(Resource.Id.sellPrice);
            Button cleanBtn = FindViewById<Button>(Resource.Id.cleanBtn);
            Button defaultBtn = FindViewById<Button>(Resource.Id.defaultBtn);
            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                Finish();
            };

            imovel = JsonConvert.DeserializeObject<AtivoImobiliario>(Intent.GetStringExtra("buildingJson"));

            // The id is padded to five digits, e.g. id 42 becomes "Property #00042".
            id_ativo.Text = "Property #" + imovel.id_ativo.ToString().PadLeft(5, '0');
            dregiao.Text = imovel.dregiao.Replace("Zone", "Zn");
            areaUtilTotal.Text = imovel.area_util_total.ToString() + " m²";
            areaUtilConstruida.Text = imovel.area_util_construida.ToString() + " m²";
            valor_compra.Text = MaskHelper.ToMoney((double)imovel.vr_compra, 100000, false, "$ ");

            BuildingsStructuresListAdapter buildingsStructuresListAdapter = new BuildingsStructuresListAdapter(this, imovel.estruturas);
            listStructures.SetLayoutManager(new GridLayoutManager(this, 2));
            listStructures.SetAdapter(buildingsStructuresListAdapter);

            // With no sale value the asset has no offer yet, so the offer card is hidden and the
            // editor is shown, prefilled with the purchase price as a starting point.
            if (!imovel.vr_venda.HasValue)
            {
                offerCard.Visibility = ViewStates.Gone;
                setOfferDiv.Visibility = ViewStates.Visible;
                sellPriceEdt.Text = imovel.vr_compra.ToString();
            }
            else
            {
                offerCard.Visibility = ViewStates.Visible;
                setOfferDiv.Visibility = ViewStates.Gone;

                var price = (double)imovel.vr_venda.Value;
                // Percent change of the offer over the purchase price, e.g. purchase 200000 and
                // offer 250000 give (250000 - 200000) / 200000 * 100 = 25, shown as "25.00%".
                var delta = (price - imovel.vr_compra) / imovel.vr_compra * 100;

                currentPrice.Text = MaskHelper.ToMoney(price, 100000, false, "$ ");
                currentPrice.SetTextColor(Color.ParseColor("#02C51C"));
                deltaPrice.Text = delta.ToString("N2") + "%";
                deltaPrice.SetTextColor(Color.ParseColor("#0000FF"));
            }

            // The preview is recomputed on every edit; text that does not parse as a number clears
            // it instead of showing a stale value.
            sellPriceEdt.TextChanged += (s, e) =>
            {
                previewText.Text = double.TryParse(sellPriceEdt.Text.Trim(), out double sell)
                    ? previewText.Text = MaskHelper.ToMoney(sell, 10000, false, "$ ")
                    : previewText.Text = "";
            };

            // Each plus button raises the current value by a share of itself and writes it back
            // with no decimals (format N0); text that does not parse is cleared. For example 1000
            // becomes 1050 here.
            plus5Btn.Click += (e, i) =>
            {
                plus5Btn.StartAnimation(new AlphaAnimation(1, 0.8f));

                sellPriceEdt.Text = double.TryParse(sellPriceEdt.Text.Trim(), out double sell)
                    ? sellPriceEdt.Text = (sell + sell * 0.05).ToString("N0")
                    : sellPriceEdt.Text = "";
            };

            plus10Btn.Click += (e, i) =>
            {
                plus10Btn.StartAnimation(new AlphaAnimation(1, 0.8f));

                sellPriceEdt.Text = double.TryParse(sellPriceEdt.Text.Trim(), out double sell)
                    ? sellPriceEdt.Text = (sell + sell * 0.1).ToString("N0")
                    : sellPriceEdt.Text = "";
            };

            plus25Btn.Click += (e, i) =>
            {
                plus25Btn.StartAnimation(new AlphaAnimation(1, 0.8f));

                sellPriceEdt.Text = double.TryParse(sellPriceEdt.Text.Trim(), out double sell)
                    ? sellPriceEdt.Text = (sell + sell * 0.25).ToString("N0")
                    : sellPriceEdt.Text = "";
            };

            plus50Btn.Click += (e, i) =>
            {
                plus50Btn.StartAnimation(new AlphaAnimation(1, 0.8f));

                sellPriceEdt.Text = double.TryParse(sellPriceEdt.Text.Trim(), out double sell)
                    ? sellPriceEdt.Text = (sell + sell * 0.5).ToString("N0")
                    : sellPriceEdt.Text = "";
            };

            plus100Btn.Click += (e, i) =>
            {
                plus100Btn.StartAnimation(new AlphaAnimation(1, 0.8f));

                // Adding the value to itself doubles it, i.e. plus 100%: 1000 becomes 2000.
                sellPriceEdt.Text = double.TryParse(sellPriceEdt.Text.Trim(), out double sell)
                    ? sellPriceEdt.Text = (sell + sell).ToString("N0")
                    : sellPriceEdt.Text = "";
            };

            plus150Btn.Click += (e, i) =>
            {
                plus150Btn.StartAnimation(new AlphaAnimation(1, 0.8f));

                // Plus 150%: 1000 becomes 1000 + 1500 = 2500.
                sellPriceEdt.Text = double.TryParse(sellPriceEdt.Text.Trim(), out double sell)
                    ? sellPriceEdt.Text = (sell + sell * 1.5).ToString("N0")
                    : sellPriceEdt.Text = "";
            };

            // Resets the price to zero and switches from the offer card to the editor so a new
            // offer can be entered.
            cleanBtn.Click += (e, i) =>
            {
                sellPriceEdt.Text = "0";
                offerCard.Visibility = ViewStates.Gone;
                setOfferDiv.Visibility = ViewStates.Visible;
            };

            // Loads the existing offer shown on the offer card into the editor; any period
            // characters in the N0 text, such as group separators in cultures that use them, are
            // removed before it is shown.
            defaultBtn.Click += (e, i) =>
            {
                sellPriceEdt.Text = ((double)imovel.vr_venda.Value).ToString("N0").Replace(".", string.Empty);
                offerCard.Visibility = ViewStates.Gone;
                setOfferDiv.Visibility = ViewStates.Visible;
            };

            confirmBtn.Click += (e, i) =>
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1, 0.8f));

                // The parsed price goes straight into the sellPrice field; text that does not
                // parse opens a warning whose OK button puts the focus back on the price box.
                if (!float.TryParse(sellPriceEdt.Text.Trim(), out sellPrice))
                {
                    AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                    dialog.SetTitle("Warning!");
                    dialog.SetMessage("Enter the offer amount.");
                    dialog.SetPositiveButton("OK", (s, x) => sellPriceEdt.RequestFocus());
                    dialog.Show();

                    return;
                }

                // The request is sent only after the operation fragment confirms; on confirmation
                // the button is swapped for the loader so it cannot be pressed again while the
                // call runs.
                var fragment = new PerformOperationFragment(this, usuario, $"Create or change property offer", 1);
                fragment.Show(SupportFragmentManager, "performOperation");
                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;
                    asyncSetImobOfertaVenda(usuario.empresa.id_empresa, sellPrice);
                };
            };
        }

        /// <summary>
        /// Runs each time the activity becomes visible, so the header shows the round, the turns
        /// and the company money held in usuario at that moment.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView currentRound = FindViewById<TextView>(Resource.Id.currentRound);
            TextView currentTurn = FindViewById<TextView>(Resource.Id.currentTurn);
            TextView businessMoney = FindViewById<TextView>(Resource.Id.businessMoney);
            TextView businessMoneyText = FindViewById<TextView>(Resource.Id.businessMoneyText);

            currentRound.Text = usuario.rodada.ToString();
            currentTurn.Text = usuario.personagem.turnos.ToString();
            businessMoney.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            businessMoneyText.Text = "Business $";
        }

        /// <summary>
        /// async void, started from click and dialog handlers. The whole exchange runs inside
        /// Task.Run, so blocking on .Result holds a worker thread rather than the UI thread, and
        /// every view change is posted back to the UI thread.
        /// </summary>
        public async void asyncSetImobOfertaVenda(int id_empresa, double preco_venda)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                ImobApi imobApi = new ImobApi(new GameApi());
                var json = imobApi.SetImobOfertaVenda(usuario, loginHelper, id_empresa, imovel.id_ativo, preco_venda).Result;

                // When the activity is already finishing, the reply is dropped and no dialog or
                // view update is attempted.
                if (!IsFinishing)
                {
                    try
                    {
                        // The anonymous template gives the expected reply fields and their
                        // defaults; fields missing from the JSON keep them, so an erro_vr_min of 0
                        // means no minimum was broken.
                        var definition = new { retorno = "", turnos = 0, erro_aposentado = false, erro_vr_min = 0.0, erro_vr_max = 0.0 };
                        var response = JsonConvert.DeserializeAnonymousType(json, definition);

                        // The session is no longer valid: the stored user is cleared and
                        // MainActivity is started for a relogin, whose result OnActivityResult
                        // handles.
                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            // Not enough turns: the dialog cannot be dismissed, and its only
                            // button closes this screen.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                dialog.SetTitle("Warning!");
                                dialog.SetCancelable(false);
                                dialog.SetMessage("You don't have enough turns.");
                                dialog.SetNegativeButton("Cancel", (sender, e) => Finish());
                                dialog.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // The retired flag is checked before the price limits; its Cancel
                            // button brings the confirm button back and hides the loader so the
                            // user can change the offer.
                            if (response.erro_aposentado)
                            {
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                    dialog.SetTitle("Warning!");
                                    dialog.SetCancelable(false);
                                    dialog.SetMessage("Your character is retired and cannot create sell ofer for other players.");
                                    dialog.SetNegativeButton("Cancel", (sender, e) =>
                                    {
                                        confirmBtn.Visibility = ViewStates.Visible;
                                        loader.Visibility = ViewStates.Gone;
                                    });
                                    dialog.Show();
                                }, null);
                            }
                            else
                            {
                                // The minimum is checked before the maximum, so if both are
                                // positive only the minimum message is shown.
                                if (response.erro_vr_min > 0)
                                {
                                    Application.SynchronizationContext.Post(_ =>
                                    {
                                        AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                        dialog.SetTitle("Warning!");
                                        dialog.SetCancelable(false);
                                        dialog.SetMessage("The minimum sale value allowed for this building is " + MaskHelper.ToMoney(response.erro_vr_min, 1000, false, "$ "));
                                        dialog.SetNegativeButton("Cancel", (sender, e) =>
                                        {
                                            confirmBtn.Visibility = ViewStates.Visible;
                                            loader.Visibility = ViewStates.Gone;
                                        });
                                        dialog.Show();
                                    }, null);
                                }
                                else if (response.erro_vr_max > 0)
                                {
                                    Application.SynchronizationContext.Post(_ =>
                                    {
                                        AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                        dialog.SetTitle("Warning!");
                                        dialog.SetCancelable(false);
                                        dialog.SetMessage("The maximum sale value allowed for this building is " + MaskHelper.ToMoney(response.erro_vr_max, 1000, false, "$ "));
                                        dialog.SetNegativeButton("Cancel", (sender, e) =>
                                        {
                                            confirmBtn.Visibility = ViewStates.Visible;
                                            loader.Visibility = ViewStates.Gone;
                                        });
                                        dialog.Show();
                                    }, null);
                                }
                                else
                                {
                                    // Success: the turn count from the reply is stored in the user
                                    // and persisted, the caller receives Result.Ok, and the screen
                                    // closes.
                                    Application.SynchronizationContext.Post(_ =>
                                    {
                                        usuario.personagem.turnos = response.turnos;
                                        loginHelper.SetUsuario(usuario, true);
                                        Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                        SetResult(Result.Ok);
                                        Finish();
                                    }, null);
                                }
                            }
                        }
                        else
                            throw new Exception("Invalid return: " + response.retorno);
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be dismissed; "Try again" reruns the request with the
                        // same company id and price while the loader stays visible, and "Cancel"
                        // closes the screen.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", (sender, e) => asyncSetImobOfertaVenda(id_empresa, preco_venda));
                            dialog.SetNegativeButton("Cancel", (sender, e) => Finish());
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// The user is written as JSON under "savedUsuario", the key OnCreate reads back after the
        /// activity is recreated; nothing is stored when there is no user.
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

        /// <summary>
        /// A relogin that returns Ok resends the offer with the price kept in sellPrice; any other
        /// result for that request closes the screen, and results for other request codes are
        /// ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncSetImobOfertaVenda(usuario.empresa.id_empresa, sellPrice);

                return;
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        /// <summary>
        /// Slider label formatter that shows the value with two decimals and a percent sign, e.g.
        /// 12.5 becomes "12.50%".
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
