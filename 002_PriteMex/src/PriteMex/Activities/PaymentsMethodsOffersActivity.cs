/*
 * Fetches the payment-method offers for the user's company and the product type given by the
 * "id_tipo_produto" extra, and shows them in a RecyclerView. The fetch runs on a background thread
 * and posts its result to the main thread, with the same unauthorized, ok and error-dialog
 * branches as the confirm screen. Tapping a card serializes that offer into
 * PaymentsMethodsConfirmActivity and starts it with request code 2. OnActivityResult either
 * refetches or closes this screen, depending on how the re-login or confirm screen ended.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using AndroidX.RecyclerView.Widget;

namespace PriteMex.Activities
{
    [Activity(Label = "PaymentsMethodsOffersActivity")]
    public class PaymentsMethodsOffersActivity : Activity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        RecyclerView recyclerView;
        PaymentsMethodsOffersAdapter adapter;

        /// <summary>
        /// Holds the latest fetched offers, which the card click handler indexes by adapter
        /// position; it is replaced on each successful fetch.
        /// </summary>
        List<LinhaCreditoFormaPagto> linhasCredito;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.payments_methods_offers);

            loginHelper = new LoginHelper(this);

            if (savedInstanceState != null)
            {
                string savedUsuarioJson = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJson != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), true);
                }
            }

            usuario = loginHelper.GetUsuario();
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);

            TextView txtPaymentSubTitle = FindViewById<TextView>(Resource.Id.txtPaymentSubTitle);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            // Fills the "{dforma}" placeholder with the type name; if the extra is missing,
            // Replace with a null value removes the placeholder.
            txtPaymentSubTitle.Text = txtPaymentSubTitle.Text.Replace("{dforma}", Intent.GetStringExtra("dtipo_produto"));

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // GetIntExtra returns 0 when "id_tipo_produto" is absent.
            asyncSearchOfertasFormaPagto(usuario.empresa.id_empresa, Intent.GetIntExtra("id_tipo_produto", 0));
        }

        /// <summary>
        /// Fetches the offers the same way the confirm screen hires: it blocks on .Result inside
        /// Task.Run and skips all handling once the activity is finishing.
        /// </summary>
        public async void asyncSearchOfertasFormaPagto(int id_empresa, int id_tipo_produto)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                GameApi api = new GameApi();
                string searchOfertasResponse = api.SearchOfertasFormaPagto(usuario, loginHelper, id_empresa, id_tipo_produto).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        var response = new { retorno = "", ofertas = new List<LinhaCreditoFormaPagto>() };
                        response = JsonConvert.DeserializeAnonymousType(searchOfertasResponse, response);

                        if (response.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();

                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                // The loader is hidden only on success, so it keeps spinning
                                // behind the error dialog and during a re-login.
                                loader.Visibility = ViewStates.Gone;

                                linhasCredito = response.ofertas;

                                // The adapter and click handler are created on the first success
                                // only, and later fetches just swap the items, so the handler is
                                // never attached twice.
                                if (adapter == null)
                                {
                                    adapter = new PaymentsMethodsOffersAdapter(this, response.ofertas);
                                    recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                    recyclerView.SetAdapter(adapter);

                                    // The handler reads linhasCredito when a card is clicked, so
                                    // after a refetch it picks from the refreshed list.
                                    adapter.OnCardClick = adapter.OnCardClick + ((int pos) => {
                                        LinhaCreditoFormaPagto offer = linhasCredito[pos];

                                        Intent intent = new Intent(this, typeof(PaymentsMethodsConfirmActivity));
                                        intent.PutExtra("offerJson", JsonConvert.SerializeObject(offer));
                                        // The request code 2 used here is matched in
                                        // OnActivityResult.
                                        StartActivityForResult(intent, 2);
                                    });
                                }
                                else
                                {
                                    adapter.UpdateItems(linhasCredito);
                                    adapter.NotifyDataSetChanged();
                                }
                            }, null);
                        }
                        else
                        {
                            // Unknown codes are routed into the catch dialog.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                            alertDialog.SetTitle("Warning!");
                            alertDialog.SetCancelable(false);
                            alertDialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            // Retries with the same company and product type.
                            alertDialog.SetPositiveButton("Try again", (sender, e) =>
                            {
                                asyncSearchOfertasFormaPagto(id_empresa, id_tipo_produto);
                            });
                            alertDialog.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            alertDialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// A successful re-login, or a confirm screen closed without Result.Ok (the close button,
        /// back, or the turns dialog), triggers a refetch. A cancelled re-login, or a completed
        /// hire returning Result.Ok, closes this screen. Any other request code is ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if ((requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) || (requestCode == 2 && resultCode == Result.Canceled))
            {
                // Re-reads the product type from the intent that started this activity.
                asyncSearchOfertasFormaPagto(usuario.empresa.id_empresa, Intent.GetIntExtra("id_tipo_produto", 0));
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN || requestCode == 2)
            {
                Finish();
            }
        }

        /// <summary>
        /// Saves the user under "savedUsuario" so OnCreate can restore it into LoginHelper.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                string usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }
    }
}
