/*
 * Shows the subscription screen. It loads the player's subscription state from the game server and
 * sells or manages a Google Play subscription. OnCreate restores the user, builds and connects the
 * billing client, then calls asyncGetPersonagemAssinaturaVip, which calls the server on a worker
 * thread and posts view changes back to the UI thread. Once billing setup succeeds,
 * QueryProductInfo fetches the subscription details and ShowProductInfo wires the purchase button
 * to the billing flow. New purchases, and unacknowledged ones found on each resume, go to
 * VerifySubPurchase: it checks the token with the server, acknowledges it with Play, and then
 * reloads the server state. The nested listener classes keep a reference to the activity and pass
 * each billing callback to these methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.AppCenter.Analytics;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Android.Views.InputMethods;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Android.BillingClient.Api;
using Android.BillingClient;
using Java.Util;
using AndroidX.Core.Content;
using Microsoft.AppCenter.Crashes;
using Android.Icu.Text;

namespace PriteMex.Activities {
    [Activity (Label = "BecomeVipActivity")]
    public class BecomeVipActivity: Activity {

        /// <summary>
        /// Source of the logged-in user; it is rewritten after each successful server reply so the
        /// stored user carries the latest acceso_antecipado value.
        /// </summary>
        LoginHelper loginHelper;
        Usuario usuario;
        LinearLayout loaderLayout;
        RecyclerView recyclerView;
        CardView subscriptionCard, activeSubscriptionCard;
        TextView subscriptionPriceText;
        RelativeLayout creditCardBtn;
        Button activeSubscriptionBtn;
        /// <summary>
        /// Built once in OnCreate and later used by OnResume, the purchase button and the
        /// acknowledgement step.
        /// </summary>
        private BillingClient billingClient;

        protected override void OnCreate (Bundle savedInstanceState) {
            base.OnCreate (savedInstanceState);
            SetContentView (Resource.Layout.become_vip_activity);
            
            loginHelper = new LoginHelper(this);

            /* if there was a saved instance... */
            if (savedInstanceState != null) {
                // OnSaveInstanceState stores the user as JSON under this key; writing it back
                // through the helper lets GetUsuario below return it.
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null) {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);               
                }
            }

            usuario = loginHelper.GetUsuario();
            // Without a user the server cannot be called, so control passes to MainActivity and
            // this screen stops before any billing or view setup.
            if ( usuario == null ) {
				this.StartActivity(new Intent (this, typeof (MainActivity)));
				Finish();
				return;
			}

            // Google Billing client initialization
            billingClient = BillingClient.NewBuilder (this)
                .EnablePendingPurchases()
                .SetListener(new MyPurchasesUpdatedListener(this))
                .Build ();

            // The connection finishes asynchronously. The product query starts from
            // MyBillingClientStateListener only after setup reports Ok, so the purchase button
            // gets its click handler only then.
            BillingEstablishConnection();

            // View
            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            loaderLayout = FindViewById<LinearLayout>(Resource.Id.loaderLayout);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.subs_features_recycler_view);
            subscriptionCard = FindViewById<CardView>(Resource.Id.subscriptionCard);
            activeSubscriptionCard = FindViewById<CardView>(Resource.Id.activeSubscriptionCard);
            subscriptionPriceText = FindViewById<TextView>(Resource.Id.subscriptionPrice);
            creditCardBtn = FindViewById<RelativeLayout>(Resource.Id.creditCardBtn);
            activeSubscriptionBtn = FindViewById<Button>(Resource.Id.activeSubscriptionBtn);

            closeBtn.Click += delegate {
                closeBtn.StartAnimation(new AlphaAnimation(1F, 0.8F));
                Finish();
            };

            // The loader stays visible until the server reply has been handled on the UI thread.
            loaderLayout.Visibility = ViewStates.Visible;
            asyncGetPersonagemAssinaturaVip();

        }

        protected override void OnResume () {
            base.OnResume ();
            // Runs on every resume, including the first, to find subscriptions that were bought
            // but not yet acknowledged and send them to verification.
            billingClient.QueryPurchasesAsync ("subs", new MyPurchasesResponseListener(this));
        }

        /// <summary>
        /// This is async void, so callers cannot await it. The API result is blocked on with
        /// .Result inside Task.Run to keep the UI thread free, and every view or login change is
        /// posted back through the application SynchronizationContext.
        /// </summary>
        public async void asyncGetPersonagemAssinaturaVip() {
            await System.Threading.Tasks.Task.Run (() => {

                GameApi api = new GameApi();
                string jsonResult = api.GetPersonagemAssinaturaVip(usuario, loginHelper, usuario.personagem.id_personagem).Result;

                // When the activity is already closing, the reply is dropped without touching
                // views or dialogs.
                if (!this.IsFinishing) {
                    try {
                        // Template for DeserializeAnonymousType; its values only fix the property
                        // names and types that are read from the JSON.
                        var definition = new { retorno = "", funcoes_apoiadores = new List<FuncaoApoio>(), preco_apoio = 0.0, acesso_antecipado = 0, dias_exp_acesso_antecipacao = 0, metodo_pagamento = "pix" };
                        var response = JsonConvert.DeserializeAnonymousType(jsonResult, definition);

                        // An unauthorized reply clears the stored user and opens login with
                        // RESULT_RELOGIN. OnActivityResult then either retries this load or closes
                        // the screen.
                        if ( response.retorno == "unauthorized" ) {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent (this, typeof (MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        } else if ( response.retorno != "ok" ) {
                            // Any other reply that is not ok becomes an exception, so it reaches
                            // the same retry dialog as a parse failure.
                            throw new Exception("Invalid return: "+response.retorno);
                        } else {
                            Android.App.Application.SynchronizationContext.Post(e => {
                                loaderLayout.Visibility = ViewStates.Gone;

                                var adapter = new SubscriberFeaturesAdapter(this, response.funcoes_apoiadores);
                        
                                // Orientation 1 is vertical and the list is not reversed.
                                recyclerView.SetLayoutManager(new LinearLayoutManager(this, 1, false));
                                recyclerView.SetAdapter(adapter);
                                adapter.OnItemClick += delegate(int pos) {
                                };

                                // The server's early-access value is copied onto the user and
                                // saved, so the stored user matches the server.
                                usuario.acesso_antecipado = response.acesso_antecipado;
                                loginHelper.SetUsuario(usuario, true);
                                // A positive value means an active subscription: the active card
                                // replaces the purchase card and shows the days left.
                                if ( usuario.acesso_antecipado > 0 ) {
                                    String activeSubText = "Expires ";
                                    // Examples: 0 or fewer days gives "Expires today", 1 gives
                                    // "Expires in 1 day", and 5 gives "Expires in 5 days".
                                    if ( response.dias_exp_acesso_antecipacao < 1 ) {
                                        activeSubText += "today";
                                    } else {
                                        activeSubText += "in "+response.dias_exp_acesso_antecipacao.ToString()+(response.dias_exp_acesso_antecipacao == 1 ? " day" : " days");
                                    }
                                    activeSubscriptionBtn.Text = activeSubText;
                                    subscriptionCard.Visibility = ViewStates.Gone;
                                    activeSubscriptionCard.Visibility = ViewStates.Visible;

                                    // Opens the Play Store subscriptions page filtered to this SKU
                                    // and package, where the user manages the subscription.
                                    activeSubscriptionBtn.Click += delegate {
                                        string packageName = "us.com.dorvedor.dorvedor";
                                        string sku = "assinatura_vip_padrao";

                                        var uriUrl = Android.Net.Uri.Parse("https://play.google.com/store/account/subscriptions?sku="+sku+"&package="+packageName);
                                        var launchBrowser = new Intent(Intent.ActionView, uriUrl);
                                        this.StartActivity(launchBrowser);
                                    };
                                } else {
                                    // Fills the {preco} placeholder with the price in the device
                                    // culture's currency format with two decimals; in en-US, 9.9
                                    // becomes "$9.90". After the first replacement the placeholder
                                    // is gone, so later reloads leave the text unchanged.
                                    subscriptionPriceText.Text = subscriptionPriceText.Text.Replace("{preco}", response.preco_apoio.ToString("C2"));
                                    subscriptionCard.Visibility = ViewStates.Visible;
                                    activeSubscriptionCard.Visibility = ViewStates.Gone;
                                }
                                                        
                            }, null);
                        }

                    } catch(Exception e) {
                        // Parse failures and replies that are not ok show a dialog that cannot be
                        // dismissed: Try Again reruns the whole load and Cancel closes the screen.
                        Android.App.Application.SynchronizationContext.Post(_ => {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);

                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("There was an error on processing (Cod 01). Please, check your Internet connection and try again. Contact us, if persists.");
                            builder.SetPositiveButton("Try Again", delegate {
                                asyncGetPersonagemAssinaturaVip();
                            });
                            builder.SetNegativeButton("Cancel", delegate {
                                Finish();
                            });

                            builder.Show();
                        }, null);
                    }
                }
            });
        }


        /// <summary>
        /// MyBillingClientStateListener also calls this on disconnect, so every reconnect that
        /// succeeds queries the product again.
        /// </summary>
        public void BillingEstablishConnection() {
            billingClient.StartConnection (new MyBillingClientStateListener(this));
        }

        /// <summary>
        /// Asks Play for details of the single subscription SKU. MySkuDetailsResponseListener
        /// receives the reply and passes the matching item to ShowProductInfo.
        /// </summary>
        public void QueryProductInfo() {
            List<string> skuList = new List<string> ();
            skuList.Add ("assinatura_vip_padrao");

            var requestBuilder = SkuDetailsParams.NewBuilder ();

            SkuDetailsParams requestParams = requestBuilder.SetSkusList (skuList)
                                                    .SetType (BillingClient.SkuType.Subs)
                                                    .Build ();

            billingClient.QuerySkuDetails (requestParams, new MySkuDetailsResponseListener(this));
        }

        /// <summary>
        /// Posts to the UI thread because it is reached from a billing callback. The captured
        /// SkuDetails starts LaunchBillingFlow on click, and the outcome arrives in
        /// MyPurchasesUpdatedListener.
        /// </summary>
        public void ShowProductInfo(SkuDetails details) {
            Android.App.Application.SynchronizationContext.Post (_ => {
                creditCardBtn.Enabled = true;
                creditCardBtn.Click += delegate {
                    BillingFlowParams purchaseParams = BillingFlowParams.NewBuilder ()
                        .SetSkuDetails (details)
                        .Build();

                    billingClient.LaunchBillingFlow (this, purchaseParams);
                };
            }, null);
        }

        /// <summary>
        /// Sends the failed acknowledgement to App Center Analytics with the response code, debug
        /// message and personagem id. The dialog's Try Again then reloads the server state; it does
        /// not repeat the acknowledgement.
        /// </summary>
        public void ShowError(BillingResponseCode ErrorCode, String DebugMessage) {
             // Report in Microsoft App Center
            Dictionary<string, string> eventTelemetry = new Dictionary<string, string>()
                                                    {
                                                        {"Tag", "BecomeVipActivity 01"},
                                                        {"errorCode", ErrorCode.ToString()},
                                                        {"debugMessage", DebugMessage},
                                                        {"idPersonagem", usuario.personagem.id_personagem.ToString()}
                                                    };
            Analytics.TrackEvent("Subscription Purchase error", eventTelemetry);

            Android.App.Application.SynchronizationContext.Post (_ => {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);

                builder.SetTitle("Warning!");
                builder.SetCancelable(false);
                builder.SetMessage("There was an error on processing (Cod. "+ErrorCode.ToString()+"). Contact us, if persists.");
                builder.SetPositiveButton("Try Again", delegate {
                    asyncGetPersonagemAssinaturaVip();
                });
                builder.SetNegativeButton("Cancel", delegate {
                    Finish();
                });

                builder.Show();
            }, null);
        }

        /// <summary>
        /// An acknowledged purchase returns at once. For any other purchase, the token goes to the
        /// server first, and the purchase is acknowledged with Play only after an ok reply; the
        /// acknowledgement listener then reloads the screen or calls ShowError.
        /// </summary>
        public async void VerifySubPurchase(Purchase purchase) {
            if ( purchase.IsAcknowledged ) {
                return;
            }

            Android.App.Application.SynchronizationContext.Post (_ => {
                loaderLayout.Visibility = ViewStates.Visible;
            }, null);

            await System.Threading.Tasks.Task.Run (() => {

                GameApi api = new GameApi();
                string jsonResult = api.VerificaPersonagemAssinaturaVip(usuario, loginHelper, purchase.PurchaseToken).Result;

                if (!this.IsFinishing) {
                    try {
                        var definition = new { retorno = "" };
                        var response = JsonConvert.DeserializeAnonymousType(jsonResult, definition);

                        if ( response.retorno != "ok" ) {
                            throw new Exception("Invalid return: "+response.retorno);
                        } else {

                            var acknowledgePurchaseParams = AcknowledgePurchaseParams.NewBuilder()
                                .SetPurchaseToken(purchase.PurchaseToken)
                                .Build();
                            // The result goes to MyAcknowledgePurchaseResponseListener.
                            billingClient.AcknowledgePurchase (acknowledgePurchaseParams, new MyAcknowledgePurchaseResponseListener(this));

                        }

                    } catch(Exception e) {
                        // Try Again repeats the verification with the same purchase. Cancel closes
                        // the screen and leaves the purchase unacknowledged, so it is picked up
                        // again the next time this screen resumes.
                        Android.App.Application.SynchronizationContext.Post(_ => {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);

                            builder.SetTitle("Warnking!");
                            builder.SetCancelable(false);
                            builder.SetMessage("There was an error on processing (Cod 02). Contact us, if persists.");
                            builder.SetPositiveButton("Try Again", delegate {
                                VerifySubPurchase(purchase);
                            });
                            builder.SetNegativeButton("Cancel", delegate {
                                Finish();
                            });

                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// A relogin that returns Ok, or request code 2, reloads the server state. A relogin with
        /// any other result closes the screen, because the stored user was cleared before login
        /// opened.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
            if ( (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) || requestCode == 2 ) {
                asyncGetPersonagemAssinaturaVip();
            } else if ( requestCode == RequestActivityResults.RESULT_RELOGIN ) { // Not Connected (not logged in or unauthorized)
                Finish();
            }
        }

        /// <summary>
        /// The JSON written here is what OnCreate restores into the helper before reading the user.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);

            if ( usuario != null ) {
                var savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        /// <summary>
        /// Receives the results of purchase flows. Each purchase in an Ok result goes to
        /// VerifySubPurchase; any other response code or a null list is ignored.
        /// </summary>
        public class MyPurchasesUpdatedListener : Java.Lang.Object, IPurchasesUpdatedListener
        {
            BecomeVipActivity mContext;

            public MyPurchasesUpdatedListener(BecomeVipActivity context)
            {
                mContext = context;
            }

            public void OnPurchasesUpdated(BillingResult billingResult, IList<Purchase> list)
            {
                if (billingResult.ResponseCode == BillingResponseCode.Ok)
                {
                    if (list != null)
                    {
                        foreach (Purchase purchase in list)
                        {
                            mContext.VerifySubPurchase(purchase);
                        }
                    }
                }
            }
        }

        public class MyBillingClientStateListener : Java.Lang.Object, IBillingClientStateListener
        {
            BecomeVipActivity mContext;

            public MyBillingClientStateListener(BecomeVipActivity context)
            {
                mContext = context;
            }

            /// <summary>
            /// Reconnects as soon as the service drops, which runs setup and the product query
            /// again.
            /// </summary>
            public void OnBillingServiceDisconnected()
            {
                mContext.BillingEstablishConnection();
            }

            /// <summary>
            /// If setup does not return Ok, ShowProductInfo is never reached and the purchase
            /// button gets no click handler.
            /// </summary>
            public void OnBillingSetupFinished(BillingResult billingResult)
            {
                if (billingResult.ResponseCode == BillingResponseCode.Ok)
                {
                    mContext.QueryProductInfo ();
                }
            }
        }

        public class MySkuDetailsResponseListener : Java.Lang.Object, ISkuDetailsResponseListener
        {
            BecomeVipActivity mContext;

            public MySkuDetailsResponseListener(BecomeVipActivity context)
            {
                mContext = context;
            }

            /// <summary>
            /// The result code is not checked; any returned item with the subscription SKU is
            /// passed to ShowProductInfo.
            /// </summary>
            public void OnSkuDetailsResponse( BillingResult billingResult, IList<SkuDetails> details)
            {
                if (details != null)
                {
                    foreach (SkuDetails item in details)
                    {
                        if(item.Sku == "assinatura_vip_padrao") {
                            mContext.ShowProductInfo (item);
                        }
                    }
                }
            }
        }

        public class MyPurchasesResponseListener : Java.Lang.Object, IPurchasesResponseListener
        {
            BecomeVipActivity mContext;

            public MyPurchasesResponseListener(BecomeVipActivity context)
            {
                mContext = context;
            }

            /// <summary>
            /// Only purchases in the Purchased state that are not yet acknowledged reach
            /// verification, so pending purchases wait for a later query.
            /// </summary>
            public void OnQueryPurchasesResponse (BillingResult billingResult, IList<Purchase> purchases) {
                if (billingResult.ResponseCode == BillingResponseCode.Ok) {
                    foreach (Purchase purchase in purchases) {
                        if(purchase.PurchaseState == PurchaseState.Purchased && !purchase.IsAcknowledged) {
                            mContext.VerifySubPurchase (purchase);
                        }
                    }
                }
            }
        }

        public class MyAcknowledgePurchaseResponseListener : Java.Lang.Object, IAcknowledgePurchaseResponseListener
        {
            BecomeVipActivity mContext;

            public MyAcknowledgePurchaseResponseListener(BecomeVipActivity context)
            {
                mContext = context;
            }

            /// <summary>
            /// On Ok the server state is reloaded, which switches the screen to the active
            /// subscription card; any other code goes to ShowError.
            /// </summary>
            public void OnAcknowledgePurchaseResponse(BillingResult billingResult)
            {
                if (billingResult.ResponseCode == BillingResponseCode.Ok)
                {
                    mContext.asyncGetPersonagemAssinaturaVip();
                } else {
                    mContext.ShowError (billingResult.ResponseCode, billingResult.DebugMessage);
                }
            }
        }

    }
}
