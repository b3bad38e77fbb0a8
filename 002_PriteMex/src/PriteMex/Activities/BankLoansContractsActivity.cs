/*
 * Shows a company's bank loan contracts for one round in a vertical list and opens a contract's
 * detail screen when a card is tapped. OnCreate restores or reads the logged-in user, sends the
 * user to MainActivity when there is none, then calls asyncGetBankContracts with the company id
 * and the "round" extra. The fetch runs on a worker task and posts every UI change back to the
 * main thread. An unauthorized reply clears the user and opens login, an ok reply fills or
 * refreshes the list, and anything else raises a retry dialog. OnActivityResult fetches again
 * whenever a child screen returns Ok.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Models;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Text;
using Java.Util;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "BankLoansContractsActivity")]

    public class BankLoansContractsActivity: Activity
    {
        private Helpers.LoginHelper loginHelper;
        private Usuario usuario;

        private ProgressBar loader;
        private AndroidX.RecyclerView.Widget.RecyclerView recyclerView;
        private BankLoansContractsAdapter adapter;

        /// <summary>
        /// Latest list from the server. The card click handler indexes into it at click time, so
        /// after a refresh a position maps to the refreshed contract.
        /// </summary>
        private List<ContratoEmprestimo> contratos;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.bank_loans_contracts_activity);
            // Create your application here
            this.loginHelper = new Helpers.LoginHelper(this);
            // Puts the saved user back into the helper before GetUsuario runs below, so a
            // recreated activity keeps the same user. The JSON is written by OnSaveInstanceState
            // under the same key.
            if (savedInstanceState != null)
            {
                string json = savedInstanceState.GetString("savedUsuario");

                if (json != null)
                {
                    this.loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(json), save: true);
                }
            }
            this.usuario = this.loginHelper.GetUsuario();
            // Without a user no request can be made, so the screen hands over to MainActivity and
            // returns before any view is wired up.
            if (this.usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            var closeBtn = this.FindViewById<ImageView>(Resource.Id.CloseBtn);

            this.loader = this.FindViewById<ProgressBar>(Resource.Id.Loader);
            this.recyclerView = this.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.RecyclerView);
            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f,0.8f));
                this.Finish();
            };

            // If the "round" extra is missing, round 0 is requested.
            this.asyncGetBankContracts(this.usuario.empresa.id_empresa, this.Intent.GetIntExtra("round", 0));
        }

        /// <summary>
        /// This is async void, so no caller awaits it. OnCreate, the retry button and
        /// OnActivityResult each call it to start a fresh request.
        /// </summary>
        public async void asyncGetBankContracts(int id_empresa, int rodada)
        {
            await Task.Run(() =>
            {
                Api.BankApi api = new BankApi(new GameApi());

                string response = api.GetBankContratos(this.usuario, this.loginHelper, id_empresa, rodada).Result;

                // If the activity closed while the request was waiting, the response is dropped,
                // so no dialog or view update targets a finishing screen.
                if (this.IsFinishing) return;

                try
                {
                    var anonymousTypeObject = new { retorno = "", contratos = new List<ContratoEmprestimo>() };

                    var jsonResponse = JsonConvert.DeserializeAnonymousType(response, anonymousTypeObject);
                    if (jsonResponse.retorno == "unauthorized")
                    {
                        // View and activity calls must run on the main thread, so each branch
                        // posts its work through the application's synchronization context.
                        Android.App.Application.SynchronizationContext.Post((e) =>
                        {
                            this.loginHelper.ClearUsuario();
                            // Started with RESULT_RELOGIN so that OnActivityResult can reload
                            // after a successful login or close this screen otherwise.
                            this.StartActivityForResult(new Intent(this, typeof(MainActivity)), Helpers.RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                    }
                    else if (jsonResponse.retorno == "ok")
                    {
                        Android.App.Application.SynchronizationContext.Post((e) =>
                        {
                            this.loader.Visibility = ViewStates.Gone;

                            this.contratos = jsonResponse.contratos;

                            // The adapter, layout manager and click handler are built only on the
                            // first successful load. Later loads only swap the items, so the click
                            // handler is attached just once.
                            if (this.adapter == null)
                            {
                                this.adapter = new BankLoansContractsAdapter(this, jsonResponse.contratos);

                                this.recyclerView.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(this, AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical, false));

                                this.recyclerView.SetAdapter(this.adapter);
                                this.adapter.OnCardClick = this.adapter.OnCardClick + (pos =>
                                {
                                    ContratoEmprestimo contrato = this.contratos[pos];

                                    Intent intent = new Intent(this, typeof(BankLoansContractDetailActivity));
                                    intent.PutExtra("contractJson", JsonConvert.SerializeObject(contrato));

                                    // Request code 2 marks the detail screen. An Ok result from it
                                    // triggers a reload.
                                    this.StartActivityForResult(intent, 2);
                                });
                            }
                            else
                            {
                                this.adapter.UpdateItems(this.contratos);
                                this.adapter.NotifyDataSetChanged();
                            }
                        }, null);
                    }
                    else
                    {
                        // An unknown retorno value is thrown into the catch below, so it shows the
                        // same retry dialog as a network or parse failure.
                        throw new Exception("Invalid return: " + jsonResponse.retorno);
                    }
                }
                catch (Exception)
                {
                    Android.App.Application.SynchronizationContext.Post((e) =>
                    {
                        Android.App.AlertDialog.Builder alertBuilder = new Android.App.AlertDialog.Builder(this);
                        alertBuilder.SetTitle("Warning!");
                        alertBuilder.SetCancelable(false);
                        alertBuilder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                        alertBuilder.SetPositiveButton("Try again", (sender, e) =>
                        {
                            this.asyncGetBankContracts(id_empresa, rodada);
                        });
                        alertBuilder.SetNegativeButton("Cancel", (sender, e) =>
                        {
                            this.Finish();
                        });
                        alertBuilder.Show();
                    }, null);
                }
            });
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Any Ok result, from the detail screen or from a relogin, shows the loader again and
            // fetches the list anew.
            if(resultCode == Result.Ok)
            {
                this.loader.Visibility = ViewStates.Visible;

                this.asyncGetBankContracts(this.usuario.empresa.id_empresa, this.Intent.GetIntExtra("round", 0));
            }
            else
            {
                // A relogin that did not return Ok closes the screen. A non-Ok result from the
                // detail screen leaves the current list as it is.
                if (requestCode == Helpers.RequestActivityResults.RESULT_RELOGIN)
                {
                    this.Finish();
                }
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Save any data here
            if (this.usuario != null)
            {
                string json = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", json);
            }
        }
    }
}
