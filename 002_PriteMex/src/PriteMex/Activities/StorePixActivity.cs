/*
 * Gets a payment link for one in-app product from the game server and opens it in the browser. The
 * product is named by the "sku" extra of the launching intent. OnCreate restores the user from
 * saved state, or hands over to MainActivity when there is none, and then starts
 * asyncGetPixInAppProduct, which calls the server on a worker thread and posts UI work to the main
 * thread. An unauthorized reply sends the user to login, and OnActivityResult retries or closes
 * the screen. Leaving by the close button or Back sets Result.Ok.
 */
using System;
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
    [Activity (Label = "StorePixActivity")]
    public class StorePixActivity: Activity {

        LoginHelper loginHelper;
        Usuario usuario;
        LinearLayout loaderLayout;
        /// <summary>
        /// The product's SKU, read once in OnCreate and sent unchanged with every request,
        /// including retries; it is null if the intent has no "sku" extra.
        /// </summary>
        String sku;

        protected override void OnCreate (Bundle savedInstanceState) {
            base.OnCreate (savedInstanceState);
            SetContentView (Resource.Layout.store_pix_activity);

            loginHelper = new LoginHelper(this);

            /* if there was a saved instance... */
            if (savedInstanceState != null) {
                // OnCreate restores the user from the "savedUsuario" key, but this class writes no
                // saved state itself.
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null) {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);               
                }
            }

            usuario = loginHelper.GetUsuario();
            // Without a user the server cannot be called, so the screen hands over to MainActivity
            // before any view setup.
            if ( usuario == null ) {
				this.StartActivity(new Intent (this, typeof (MainActivity)));
				Finish();
				return;
			}

            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            loaderLayout = FindViewById<LinearLayout>(Resource.Id.loaderLayout);
            closeBtn.Click += delegate {
                closeBtn.StartAnimation(new AlphaAnimation(1F, 0.8F));

                // The result is Ok whether or not a payment was made, so it carries no payment
                // outcome.
                SetResult(Result.Ok);
                Finish();
            };

            // Read after the login check, so it is set only when the screen goes on to load.
            sku = this.Intent.GetStringExtra("sku");

            loaderLayout.Visibility = ViewStates.Visible;
            asyncGetPixInAppProduct();

        }

        /// <summary>
        /// This is async void and cannot be awaited. The API call is blocked on inside Task.Run so
        /// the UI thread stays free, and view changes are posted back to it.
        /// </summary>
        public async void asyncGetPixInAppProduct() {
            await System.Threading.Tasks.Task.Run (() => {

                GameApi api = new GameApi();
                string jsonResult = api.GetPixInAppProduct(usuario, loginHelper, sku).Result;

                // When the activity is already closing, the reply is dropped.
                if (!this.IsFinishing) {
                    try {
                        var definition = new { retorno = "", payment_url = "" };
                        var response = JsonConvert.DeserializeAnonymousType(jsonResult, definition);

                        // An unauthorized reply clears the stored user and opens login with
                        // RESULT_RELOGIN; OnActivityResult handles the outcome.
                        if ( response.retorno == "unauthorized" ) {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent (this, typeof (MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        } else if ( response.retorno != "ok" ) {
                            // A reply that is not ok becomes an exception and reaches the retry
                            // dialog below.
                            throw new Exception("Invalid return: "+response.retorno);
                        } else {
                            // The payment URL from the server opens in a browser, and this screen
                            // stays open behind it with the loader hidden.
                            Android.App.Application.SynchronizationContext.Post(e => {
                                var uriUrl = Android.Net.Uri.Parse(response.payment_url);
                                var launchBrowser = new Intent(Intent.ActionView, uriUrl);
                                StartActivity(launchBrowser);
                                loaderLayout.Visibility = ViewStates.Gone;
                            }, null);
                        }

                    } catch(Exception) {
                        // Parse failures and replies that are not ok show a dialog that cannot be
                        // dismissed: Try again repeats the request with the same SKU and Cancel
                        // closes the screen.
                        Android.App.Application.SynchronizationContext.Post(_ => {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);

                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Não foi possível obter dados (Cod 01). Por favor, verifique sua conexão com a Internet e tente novamente. Se persistir, entre em contato.");
                            builder.SetPositiveButton("Try again", delegate {
                                asyncGetPixInAppProduct();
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
        /// Back closes with Result.Ok, the same as the close button.
        /// </summary>
        public override void OnBackPressed() {
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// A successful relogin requests the payment link again; a relogin with any other result
        /// closes the screen, because the stored user was cleared.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
            if ( requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok ) {
                asyncGetPixInAppProduct();
            } else if ( requestCode == RequestActivityResults.RESULT_RELOGIN ) { // Not Connected (not logged in or unauthorized)
                Finish();
            }
        }

    }
}
