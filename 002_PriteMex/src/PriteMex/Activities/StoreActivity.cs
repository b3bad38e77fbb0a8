/*
 * Runs the in-game store screen. It needs a logged-in user, then connects a Google Play Billing
 * client and loads the store sections from GameApi on a background thread, building a new
 * StoreAdapter from each reply. Diamond packs are bought through Play billing: a purchase reaches
 * VerifyPurchase, is checked by the server, is acknowledged with Play, and then the store reloads.
 * Turn and money items are paid from the in-game balance through VerificaCompraConsumivel. Card
 * clicks store the chosen item in selectedSkuDetails or selectedConsumable, and the buy buttons,
 * whose handlers are registered once, read those fields when pressed.
 */
using Android.App;
using Android.BillingClient.Api;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PriteMex.Activities
{
    /// <summary>
    /// The Label becomes the activity's title in the generated Android manifest.
    /// </summary>
    [Activity(Label = "StoreActivity")]
    public class StoreActivity : Activity
    {
        /// <summary>
        /// usuario is read once in OnCreate and passed with loginHelper to every GameApi call. It
        /// is also written to the saved-instance bundle so it survives recreation.
        /// </summary>
        LoginHelper loginHelper;
        Usuario usuario;

        /// <summary>
        /// Views are looked up once in OnCreate. paymentMethodLayout is the overlay that holds both
        /// paymentMethodCard and buyConsumableCard, and only one of the two cards is shown at a
        /// time.
        /// </summary>
        LinearLayout loaderLayout;
        SwipeRefreshLayout refresher;
        RecyclerView recyclerView;
        FrameLayout paymentMethodLayout;
        CardView paymentMethodCard;
        CardView buyConsumableCard;
        TextView productNameText;
        TextView consumableNameText;
        TextView buyConsumableValueText;
        RelativeLayout creditCardBtn;
        LinearLayout pixBtn;
        LinearLayout buyConsumableBtn;

        /// <summary>
        /// Built in OnCreate and used by OnResume, the connection callbacks and the purchase steps.
        /// </summary>
        BillingClient billingClient;
        /// <summary>
        /// Set when a diamond card is clicked and read only when the credit card or pix button is
        /// pressed. FirstOrDefault leaves it null when skuDetailsList has no entry for that SKU
        /// yet.
        /// </summary>
        SkuDetails selectedSkuDetails;
        ItemConsumivel selectedConsumable;
        /// <summary>
        /// Filled asynchronously through AddSkuDetails after billing setup succeeds. It is never
        /// cleared, so each successful setup appends another set of entries, and the lookup takes
        /// the first match.
        /// </summary>
        List<SkuDetails> skuDetailsList = new List<SkuDetails>();
        /// <summary>
        /// Gate for VerifyPurchase so that only one verification runs at a time.
        /// StoreAcknowledgePurchaseResponseListener resets it, and so does the retry button in
        /// VerifyPurchase.
        /// </summary>
        bool isVerifingPurchase;
        /// <summary>
        /// Static list of SKU ids. It is sent to GetDadosLoja, used to query Play SKU details, and
        /// used to filter the details that come back.
        /// </summary>
        static readonly List<string> skusList = new List<string>() { 
            "diamantes_1",
            "diamantes_2",
            "diamantes_3",
            "diamantes_4",
        };

        /// <summary>
        /// Steps run in this order: restore the user, bail out if there is none, start billing,
        /// wire up the views, then load the store data.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_store);

            loginHelper = new LoginHelper(this);

            // When Android recreates the activity, the user is put back into loginHelper from the
            // JSON saved in OnSaveInstanceState before GetUsuario reads it.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            usuario = loginHelper.GetUsuario();
            // Without a user, the activity sends the user to MainActivity and closes. The return
            // skips creating billingClient and looking up views, which later code depends on.
            if (usuario == null)
            {
                var intent = new Intent(this, typeof(MainActivity));
                StartActivity(intent);
                Finish();
                return;
            }

            // Purchase results arrive in StorePurchasesUpdatedListener. The connection starts at
            // once, and its setup callback consumes existing purchases and queries SKU details.
            billingClient = BillingClient.NewBuilder(this)
                .EnablePendingPurchases()
                .SetListener(new StorePurchasesUpdatedListener(this))
                .Build();
            BillingEstablishConnection();

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.store_close_btn);
            loaderLayout = FindViewById<LinearLayout>(Resource.Id.loader_layout);
            refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.store_swipe_refresh);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.store_list);
            paymentMethodLayout = FindViewById<FrameLayout>(Resource.Id.payment_method_layout);
            paymentMethodCard = FindViewById<CardView>(Resource.Id.payment_method_card);
            buyConsumableCard = FindViewById<CardView>(Resource.Id.buy_consumable_card);
            productNameText = FindViewById<TextView>(Resource.Id.product_name);
            consumableNameText = FindViewById<TextView>(Resource.Id.consumable_name);
            buyConsumableValueText = FindViewById<TextView>(Resource.Id.buy_consumable_value);
            creditCardBtn = FindViewById<RelativeLayout>(Resource.Id.credit_card_btn);
            pixBtn = FindViewById<LinearLayout>(Resource.Id.pix_btn);
            buyConsumableBtn = FindViewById<LinearLayout>(Resource.Id.buy_consumable_btn);

            // The close button fades to 80% opacity as feedback, then the store closes.
            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // Tapping the overlay hides it, which closes whichever card is open.
            paymentMethodLayout.Click += delegate
            {
                paymentMethodLayout.Visibility = Android.Views.ViewStates.Gone;
            };

            // The pix button starts hidden. Its click handler is still registered later when a
            // diamond card is chosen.
            pixBtn.Visibility = Android.Views.ViewStates.Gone;

            // Pull-to-refresh reloads the store. The spinner is turned off only in the "ok" branch
            // of asyncGetDadosLoja.
            refresher.Refresh += (s, e) =>
            {
                asyncGetDadosLoja();
            };

            // The first load. loaderLayout stays visible until a reply with retorno "ok" hides it.
            asyncGetDadosLoja();
        }

        /// <summary>
        /// Runs each time the activity comes to the front. Purchases that finished while the
        /// activity was away are picked up by StorePurchasesResponseListener and sent to
        /// VerifyPurchase.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            billingClient.QueryPurchasesAsync(BillingClient.SkuType.Inapp, new StorePurchasesResponseListener(this));
        }

        /// <summary>
        /// Also called from OnBillingServiceDisconnected to reconnect.
        /// </summary>
        public void BillingEstablishConnection()
        {
            billingClient.StartConnection(new StoreBillingClientStateListener(this));
        }

        /// <summary>
        /// Fire-and-forget load. Task.Run blocks on GetDadosLoja(...).Result off the UI thread, and
        /// every view change is posted to Application.SynchronizationContext so it runs on the main
        /// thread. The IsFinishing check skips handling a reply that arrives after the activity has
        /// started closing.
        /// </summary>
        public async void asyncGetDadosLoja()
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string jsonretorno = gameApi.GetDadosLoja(usuario, loginHelper, skusList).Result;

                if (!this.IsFinishing)
                {
                    try
                    {
                        // The anonymous template gives the JSON shape expected: the retorno
                        // status, four lists that feed the adapter, and saldo, the balance that is
                        // compared with item prices.
                        var response = JsonConvert.DeserializeAnonymousType(jsonretorno, new { retorno = "", diamantes = new List<ItemConsumivel>(), dinheiro = new List<ItemConsumivel>(), turnos = new List<ItemConsumivel>(), tiposCosmeticos = new List<TipoCosmetico>(), saldo = 0 });

                        // The server rejected the session. The stored user is cleared and
                        // MainActivity is started for RESULT_RELOGIN, and OnActivityResult then
                        // either reloads the store or closes it.
                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                var intent = new Intent(this, typeof(MainActivity));
                                StartActivityForResult(intent, RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // Each successful load builds a new adapter and attaches new handlers.
                            // The lambdas capture this response, so positions index into the lists
                            // from the load that created the adapter.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loaderLayout.Visibility = Android.Views.ViewStates.Gone;
                                refresher.Refreshing = false;
                                paymentMethodCard.Visibility = Android.Views.ViewStates.Gone;

                                var adapter = new StoreAdapter(this, response.diamantes, response.dinheiro, response.turnos, response.tiposCosmeticos, response.saldo);
                                recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                recyclerView.SetAdapter(adapter);
                                adapter.OnVipCardClick += BecomeVip;
                                // type names the adapter section and pos is the index within that
                                // section's list.
                                adapter.OnConsumableCardClick += (type, pos) =>
                                {
                                    if (type == StoreAdapter.DIAMONDS_SECTION)
                                    {
                                        var item = response.diamantes[pos];

                                        // The server item is matched to its Play details through
                                        // inapp_sku.
                                        selectedSkuDetails = skuDetailsList.Where(x => x.Sku == item.inapp_sku).FirstOrDefault();

                                        paymentMethodLayout.Visibility = Android.Views.ViewStates.Visible;
                                        paymentMethodCard.Visibility = Android.Views.ViewStates.Visible;
                                        buyConsumableCard.Visibility = Android.Views.ViewStates.Gone;

                                        productNameText.Text = item.ditem;

                                        // HasOnClickListeners makes the handler register only once
                                        // for the activity's lifetime. The handler reads the
                                        // selectedSkuDetails field at click time, so it follows
                                        // the latest selection without being registered again.
                                        if (!creditCardBtn.HasOnClickListeners)
                                        {
                                            creditCardBtn.Enabled = true;
                                            creditCardBtn.Click += (e, i) =>
                                            {
                                                // Opens the Play purchase sheet. The result comes
                                                // back through StorePurchasesUpdatedListener, not
                                                // here.
                                                var billingFlowParams = BillingFlowParams.NewBuilder().SetSkuDetails(selectedSkuDetails).Build();
                                                billingClient.LaunchBillingFlow(this, billingFlowParams);
                                            };
                                        }

                                        if (!pixBtn.HasOnClickListeners)
                                        {
                                            pixBtn.Enabled = true;
                                            pixBtn.Click += (e, i) =>
                                            {
                                                // Request code 2 makes OnActivityResult reload the
                                                // store whatever result StorePixActivity returns.
                                                var intent = new Intent(this, typeof(StorePixActivity));
                                                intent.PutExtra("sku", selectedSkuDetails.Sku);
                                                StartActivityForResult(intent, 2);
                                            };
                                        }
                                    }
                                    else if (type == StoreAdapter.TURNS_SECTION || type == StoreAdapter.MONEY_SECTION)
                                    {
                                        // Turn and money items are paid from the in-game balance
                                        // through the server, not through Play billing.
                                        selectedConsumable = type == StoreAdapter.TURNS_SECTION ? response.turnos[pos] : response.dinheiro[pos];

                                        paymentMethodLayout.Visibility = Android.Views.ViewStates.Visible;
                                        paymentMethodCard.Visibility = Android.Views.ViewStates.Gone;
                                        buyConsumableCard.Visibility = Android.Views.ViewStates.Visible;

                                        consumableNameText.Text = selectedConsumable.ditem;
                                        // N0 adds group separators and drops decimals. For
                                        // example, 1500 shows as "1,500 diamonds" under an en-US
                                        // culture.
                                        buyConsumableValueText.Text = selectedConsumable.preco.ToString("N0") + " diamonds";

                                        // Registered once, like the other buttons.
                                        // selectedConsumable is read when the button is clicked.
                                        if (!buyConsumableBtn.HasOnClickListeners)
                                        {
                                            buyConsumableBtn.Click += (e, i) =>
                                            {
                                                // This local check avoids a server call. For
                                                // example, saldo 100 against preco 250 shows the
                                                // dialog, while equal values go on to the purchase.
                                                // The server checks the balance again and can reply
                                                // "diamante-insuficiente".
                                                if (response.saldo < selectedConsumable.preco)
                                                {
                                                    var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                                    dialog.SetTitle("Warning!");
                                                    dialog.SetCancelable(false);
                                                    dialog.SetMessage("You don't have enough diamonds for this purchase.");
                                                    dialog.SetNegativeButton("Cancel", delegate
                                                    {
                                                        paymentMethodLayout.Visibility = Android.Views.ViewStates.Gone;
                                                    });

                                                    dialog.Show();
                                                }
                                                else
                                                {
                                                    VerificaCompraConsumivel(selectedConsumable.id_item);
                                                }
                                            };
                                        }
                                    }
                                };
                                // Opens the cosmetics list for the chosen type. It uses a plain
                                // StartActivity, so returning from it does not reload the store.
                                adapter.OnCosmeticsTypeCardClick += (type, pos) =>
                                {
                                    var tipoCosmetico = response.tiposCosmeticos[pos];

                                    Intent intent = new Intent(this, typeof(StoreCosmeticsActivity));
                                    intent.PutExtra("id_tipo_cosmetico", tipoCosmetico.id_tipo_cosmetico);
                                    intent.PutExtra("dtipo_cosmetico", tipoCosmetico.dtipo_cosmetico);
                                    StartActivity(intent);
                                };

                            }, null);
                        }
                        else
                        {
                            // Any other status is thrown so that it shows the same retry dialog as
                            // a parse failure.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception e)
                    {
                        // The dialog cannot be dismissed without a choice: "Try again" reruns the
                        // load and "Cancel" closes the store.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var dialog = new Android.App.AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", delegate
                            {
                                asyncGetDadosLoja();
                            });
                            dialog.SetNegativeButton("Cancel", delegate
                            {
                                Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Handler for the adapter's VIP card.
        /// </summary>
        void BecomeVip()
        {
            var intent = new Intent(this, typeof(BecomeVipActivity));
            StartActivity(intent);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the check reads (relogin and Ok) or request 2.
        /// A successful relogin or any return from StorePixActivity reloads the store, and a
        /// relogin that does not end in Ok closes it.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok || requestCode == 2)
            {
                refresher.Refreshing = true;
                paymentMethodLayout.Visibility = Android.Views.ViewStates.Gone;
                asyncGetDadosLoja();
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        /// <summary>
        /// Stores usuario as JSON under "savedUsuario", the key OnCreate reads back.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                string jsonUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", jsonUsuario);
            }
        }

        /// <summary>
        /// The first back press closes an open payment overlay, and the next one leaves the store.
        /// </summary>
        public override void OnBackPressed()
        {
            if (paymentMethodLayout.Visibility == Android.Views.ViewStates.Visible)
            {
                paymentMethodLayout.Visibility = Android.Views.ViewStates.Gone;
                return;
            }

            Finish();
        }

        /// <summary>
        /// Called after billing setup succeeds. It takes the in-app purchases Play reports
        /// synchronously and starts a consume for each one, so that those SKUs can be bought again.
        /// </summary>
        public void QueryPurchasesToConsume()
        {
            var purchaseResult = billingClient.QueryPurchases(BillingClient.SkuType.Inapp);

            if (purchaseResult.PurchasesList != null)
            {
                foreach (var purchase in purchaseResult.PurchasesList)
                {
                    var consumeParams = ConsumeParams.NewBuilder().SetPurchaseToken(purchase.PurchaseToken).Build();
                    billingClient.ConsumeAsync(consumeParams);
                }
            }
        }

        /// <summary>
        /// Asks Play for the details of every SKU in skusList. They arrive in
        /// StoreSkuDetailsResponseListener, which passes matches to AddSkuDetails.
        /// </summary>
        public void QueryProductInfo()
        {
            var skuDetailsParams = SkuDetailsParams.NewBuilder().SetSkusList(Activities.StoreActivity.skusList).SetType(BillingClient.SkuType.Inapp).Build();
            billingClient.QuerySkuDetails(skuDetailsParams, new StoreSkuDetailsResponseListener(this));
        }

        /// <summary>
        /// Plain append with no duplicate check.
        /// </summary>
        public void AddSkuDetails(Android.BillingClient.Api.SkuDetails details)
        {
            skuDetailsList.Add(details);
        }

        /// <summary>
        /// Logs the Play error code, the debug message and the character id to App Center
        /// Analytics, then posts a retry dialog to the main thread. "Try again" reloads the store
        /// data, not the purchase.
        /// </summary>
        public void ShowError(BillingResponseCode ErrorCode, string DebugMessage)
        {
            var eventProperties = new Dictionary<string, string>
            {
                { "Tag", "StoreActivity 01" },
                { "errorCode", ErrorCode.ToString() },
                { "debugMessage", DebugMessage },
                { "idPersonagem", usuario.personagem.id_personagem.ToString() }
            };
            Analytics.TrackEvent("InApp Purchase error", eventProperties);

            Application.SynchronizationContext.Post(_ =>
            {
                var dialog = new Android.App.AlertDialog.Builder(this);
                dialog.SetTitle("Warning!");
                dialog.SetCancelable(false);
                dialog.SetMessage("Unable to perform operation (Cod. " + ErrorCode.ToString() + "). Please, contact us.");
                dialog.SetPositiveButton("Try again", (sender, e) =>
                {
                    asyncGetDadosLoja();
                });
                dialog.SetNegativeButton("Cancel", (sender, e) =>
                {
                    Finish();
                });
                dialog.Show();
            }, null);
        }

        /// <summary>
        /// The server checks the purchase token and the first SKU, and the purchase is acknowledged
        /// with Play only after the server answers "ok". Calls that arrive while isVerifingPurchase
        /// is set return at once, so when several purchases come in one batch only the first
        /// proceeds.
        /// </summary>
        public async void VerifyPurchase(Purchase purchase)
        {
            if (isVerifingPurchase) return;
            isVerifingPurchase = true;

            // A purchase Play already marks as acknowledged needs no server check.
            if (purchase.IsAcknowledged)
                return;

            Application.SynchronizationContext.Post(_ =>
            {
                loaderLayout.Visibility = Android.Views.ViewStates.Visible;
            }, null);

            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                // Only the first entry of Skus is sent to the server.
                string jsonretorno = gameApi.VerificaPersonagemInAppPurchase(usuario, loginHelper, purchase.PurchaseToken, purchase.Skus[0]).Result;

                if (!this.IsFinishing)
                {
                    try
                    {
                        var response = JsonConvert.DeserializeAnonymousType(jsonretorno, new { retorno = "" });

                        // Any status other than "ok" goes to the catch and its retry dialog.
                        if (response.retorno != "ok")
                            throw new Exception("Invalid return: " + response.retorno);

                        // Acknowledging after the server check means a purchase that was not
                        // verified stays unacknowledged, and the query in OnResume offers it to
                        // VerifyPurchase again.
                        var acknowledgeParams = AcknowledgePurchaseParams.NewBuilder().SetPurchaseToken(purchase.PurchaseToken).Build();
                        billingClient.AcknowledgePurchase(acknowledgeParams, new StoreAcknowledgePurchaseResponseListener(this));
                    }
                    catch (Exception e)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var dialog = new Android.App.AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Could not get data (Cod 02). Please, check your Internet connection and try again. If it persists, contact us.");
                            dialog.SetPositiveButton("Try again", delegate
                            {
                                // The gate must be cleared before retrying; otherwise the new call
                                // would return at once.
                                isVerifingPurchase = false;
                                VerifyPurchase(purchase);
                            });
                            dialog.SetNegativeButton("Cancel", delegate
                            {
                                Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Hides the overlay and shows the loader, then asks the server to buy the item with the
        /// balance. The reply leads to one of three outcomes: success, not enough balance, or the
        /// retry dialog.
        /// </summary>
        public async void VerificaCompraConsumivel(int id_consumivel)
        {
            Application.SynchronizationContext.Post(_ =>
            {
                loaderLayout.Visibility = Android.Views.ViewStates.Visible;
                paymentMethodLayout.Visibility = Android.Views.ViewStates.Gone;
            }, null);

            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string jsonretorno = gameApi.VerificaPersonagemCompraConsumivel(usuario, loginHelper, id_consumivel).Result;

                if (!this.IsFinishing)
                {
                    try
                    {
                        var response = JsonConvert.DeserializeAnonymousType(jsonretorno, new { retorno = "" });

                        // Only "ok" and "diamante-insuficiente" are expected, and anything else
                        // falls through to the catch.
                        if (response.retorno != "ok" && response.retorno != "diamante-insuficiente")
                            throw new Exception("Invalid return: " + response.retorno);

                        // The server found the balance too low. A dialog is shown and the method
                        // returns without reloading.
                        if (response.retorno == "diamante-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                dialog.SetTitle("Warning!");
                                dialog.SetCancelable(false);
                                dialog.SetMessage("You don't have enough diamonds for this purchase.");
                                dialog.SetNegativeButton("Cancel", delegate
                                {
                                    paymentMethodLayout.Visibility = Android.Views.ViewStates.Gone;
                                });

                                dialog.Show();
                            }, null);

                            return;
                        }

                        // On success a toast is shown and the store reloads, which rebuilds the
                        // adapter with the new balance and hides the loader.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            Toast.MakeText(this, "Successful purchase!", ToastLength.Short).Show();
                            asyncGetDadosLoja();
                        }, null);
                    }
                    catch (Exception e)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var dialog = new Android.App.AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Could not get data (Cod 02). Please, check your Internet connection and try again. If it persists, contact us.");
                            dialog.SetPositiveButton("Try again", delegate
                            {
                                // Retries with the same item id.
                                VerificaCompraConsumivel(id_consumivel);
                            });
                            dialog.SetNegativeButton("Cancel", delegate
                            {
                                Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Receives purchase updates from Play. Like the other listener classes below, it holds the
        /// StoreActivity given to its constructor and calls back into it.
        /// </summary>
        public class StorePurchasesUpdatedListener : Java.Lang.Object, IPurchasesUpdatedListener
        {
            StoreActivity mContext;

            public StorePurchasesUpdatedListener(StoreActivity context)
            {
                this.mContext = context;
            }

            /// <summary>
            /// Only an Ok result with a non-null list is handled, so cancelled or failed purchases
            /// are ignored here. Each purchase is passed to VerifyPurchase, whose gate lets only
            /// one run at a time.
            /// </summary>
            public void OnPurchasesUpdated(BillingResult billingResult, IList<Purchase> purchases)
            {
                if (billingResult.ResponseCode == BillingResponseCode.Ok && purchases != null)
                {
                    foreach (Purchase purchase in purchases)
                    {
                        mContext.VerifyPurchase(purchase);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the billing connection lifecycle for StoreActivity.
        /// </summary>
        public class StoreBillingClientStateListener : Java.Lang.Object, IBillingClientStateListener
        {
            StoreActivity mContext;

            public StoreBillingClientStateListener(StoreActivity context)
            {
                this.mContext = context;
            }

            /// <summary>
            /// Reconnects as soon as the service drops.
            /// </summary>
            public void OnBillingServiceDisconnected()
            {
                mContext.BillingEstablishConnection();
            }

            /// <summary>
            /// Setup is acted on only when it returns Ok. With any other code no SKU details are
            /// loaded, so selectedSkuDetails stays null for every diamond card.
            /// </summary>
            public void OnBillingSetupFinished(BillingResult billingResult)
            {
                if (billingResult.ResponseCode == BillingResponseCode.Ok)
                {
                    mContext.QueryPurchasesToConsume();
                    mContext.QueryProductInfo();
                }
            }
        }

        /// <summary>
        /// Collects the SKU details that Play returns for QueryProductInfo.
        /// </summary>
        public class StoreSkuDetailsResponseListener : Java.Lang.Object, ISkuDetailsResponseListener
        {
            StoreActivity mContext;

            public StoreSkuDetailsResponseListener(StoreActivity context)
            {
                this.mContext = context;
            }

            /// <summary>
            /// The BillingResult is not checked. Each returned detail whose Sku is in skusList is
            /// added, and a null list is skipped.
            /// </summary>
            public void OnSkuDetailsResponse(BillingResult billingResult, IList<SkuDetails> details)
            {
                if (details != null)
                {
                    foreach (Android.BillingClient.Api.SkuDetails skuDetails in details)
                    {
                        if (skusList.Contains(skuDetails.Sku))
                        {
                            mContext.AddSkuDetails(skuDetails);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the purchase query made in OnResume.
        /// </summary>
        public class StorePurchasesResponseListener : Java.Lang.Object, IPurchasesResponseListener
        {
            StoreActivity mContext;

            public StorePurchasesResponseListener(StoreActivity context)
            {
                this.mContext = context;
            }

            /// <summary>
            /// Only purchases in the Purchased state and not yet acknowledged are verified. Pending
            /// ones are left until Play reports them as purchased.
            /// </summary>
            public void OnQueryPurchasesResponse(BillingResult billingResult, IList<Purchase> purchases)
            {
                if (billingResult.ResponseCode == BillingResponseCode.Ok)
                {
                    foreach (Purchase pendingPurchase in purchases)
                    {
                        if (pendingPurchase.PurchaseState == PurchaseState.Purchased && !pendingPurchase.IsAcknowledged)
                        {
                            mContext.VerifyPurchase(pendingPurchase);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finishes the flow that VerifyPurchase starts.
        /// </summary>
        public class StoreAcknowledgePurchaseResponseListener : Java.Lang.Object, IAcknowledgePurchaseResponseListener
        {
            StoreActivity mContext;

            public StoreAcknowledgePurchaseResponseListener(StoreActivity context)
            {
                this.mContext = context;
            }

            /// <summary>
            /// On Ok the store reloads to show the new balance. Any other code is logged and shown
            /// through ShowError.
            /// </summary>
            public void OnAcknowledgePurchaseResponse(BillingResult billingResult)
            {
                if (billingResult.ResponseCode == BillingResponseCode.Ok)
                {
                    mContext.asyncGetDadosLoja();
                }
                else
                {
                    mContext.ShowError(billingResult.ResponseCode, billingResult.DebugMessage);
                }

                // Cleared in both branches so that the next purchase can be verified.
                mContext.isVerifingPurchase = false;
            }
        }
    }
}
