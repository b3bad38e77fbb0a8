/*
 * Lists the company's bank loan credit lines with their criteria and opens a line's detail screen
 * when a card is tapped. OnCreate restores or reads the logged-in user, redirects to MainActivity
 * when there is none, and calls asyncGetBankLinhasCreditoCriterios with the company id. That
 * method fetches on a worker task and posts UI changes to the main thread. An unauthorized reply
 * clears the user and starts login, an ok reply creates or refreshes the adapter, and any other
 * reply or error shows a retry dialog. OnActivityResult fetches again after a successful relogin
 * or whenever the detail screen returns.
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
using AndroidX.RecyclerView.Widget;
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
    [Activity(Label = "EmployeesBankManagerLoansCreditLinesActivity")]

    public class EmployeesBankManagerLoansCreditLinesActivity: AppCompatActivity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;

        private ProgressBar loader;
        private AndroidX.RecyclerView.Widget.RecyclerView recyclerView;

        /// <summary>
        /// Most recent server list. The card click handler reads it by position at click time, so
        /// positions follow the latest refresh.
        /// </summary>
        private List<LinhaCreditoEmprestimo> linhasCredito;
        private EmployeesBankManagerLoansCreditLinesAdapter adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.employees_bank_manager_loans_credit_lines_activity);
            // Create your application here
            this.loginHelper = new Helpers.LoginHelper(this);
            // Restoring the saved user before GetUsuario lets a recreated activity continue with
            // the same user.
            if (savedInstanceState != null)
            {
                string json = savedInstanceState.GetString("savedUsuario");

                if (json != null)
                {
                    this.loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(json), save: true);
                }
            }
            this.usuario = this.loginHelper.GetUsuario();
            // Without a user no fetch is possible, so the screen hands over to MainActivity and
            // returns early.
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
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                this.OnBackPressed();
            };

            this.asyncGetBankLinhasCreditoCriterios(this.usuario.empresa.id_empresa);
        }

        /// <summary>
        /// This is async void with no awaiter. OnCreate, the retry button and OnActivityResult each
        /// call it to fetch the same company's lines again.
        /// </summary>
        public async void asyncGetBankLinhasCreditoCriterios(int id_empresa)
        {
            await Task.Run(() =>
            {
                Api.BankApi api = new BankApi(new GameApi());

                // Waits on the request inside the worker task, so the main thread stays free while
                // it runs.
                string response = api.GetBankLinhasCreditoCriterios(this.usuario, this.loginHelper, id_empresa).Result;

                // Drops the response if the screen closed during the request, so no view or dialog
                // is touched on a finishing activity.
                if (this.IsFinishing) return;

                try
                {
                    // Only the retorno and linhas_credito fields of the reply are mapped.
                    var anonymousTypeObject = new { retorno = "", linhas_credito = new List<LinhaCreditoEmprestimo>() };

                    var jsonResponse = JsonConvert.DeserializeAnonymousType(response, anonymousTypeObject);
                    if (jsonResponse.retorno == "unauthorized")
                    {
                        // Each outcome posts its UI work through the application's synchronization
                        // context, because views may only be changed on the main thread.
                        Android.App.Application.SynchronizationContext.Post((e) =>
                        {
                            this.loginHelper.ClearUsuario();
                            // RESULT_RELOGIN lets OnActivityResult tell a finished login apart
                            // from the detail screen.
                            this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                    }
                    else if (jsonResponse.retorno == "ok")
                    {
                        Android.App.Application.SynchronizationContext.Post((e) =>
                        {
                            this.loader.Visibility = ViewStates.Gone;

                            this.linhasCredito = jsonResponse.linhas_credito;

                            // The first successful load sets the layout manager, adapter and click
                            // handler once. Later loads only replace the items, so the handler is
                            // never attached twice.
                            if (this.adapter == null)
                            {
                                this.adapter = new EmployeesBankManagerLoansCreditLinesAdapter(this, jsonResponse.linhas_credito);

                                this.recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));

                                this.recyclerView.SetAdapter(this.adapter);
                                this.adapter.OnCardClick = this.adapter.OnCardClick + (pos =>
                                {
                                    LinhaCreditoEmprestimo linha = this.linhasCredito[pos];

                                    Intent intent = new Intent(this, typeof(EmployeesBankManagerLoansCreditLinesDetailActivity));
                                    intent.PutExtra("lineJson", JsonConvert.SerializeObject(linha));

                                    // Request code 2 makes OnActivityResult reload the list
                                    // whatever result the detail screen returns.
                                    this.StartActivityForResult(intent, 2);
                                });
                            }
                            else
                            {
                                this.adapter.UpdateItems(this.linhasCredito);
                                this.adapter.NotifyDataSetChanged();
                            }
                        }, null);
                    }
                    else
                    {
                        // An unexpected retorno is routed into the catch, so it gets the same
                        // retry dialog as a failed request or bad JSON.
                        throw new Exception("Invalid return: " + jsonResponse.retorno);
                    }
                }
                catch (Exception)
                {
                    Android.App.Application.SynchronizationContext.Post((e) =>
                    {
                        AndroidX.AppCompat.App.AlertDialog.Builder alertBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                        alertBuilder.SetTitle("Warning!");
                        // The dialog cannot be dismissed by tapping outside it, so the user must
                        // either retry with the same company id or close the screen.
                        alertBuilder.SetCancelable(false);
                        alertBuilder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                        alertBuilder.SetPositiveButton("Try again", (sender, e) =>
                        {
                            this.asyncGetBankLinhasCreditoCriterios(id_empresa);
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

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Reloads after a relogin that returned Ok, or after the detail screen returns with
            // any result. A relogin that did not return Ok changes nothing here.
            if((requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) || requestCode == 2)
            {
                this.asyncGetBankLinhasCreditoCriterios(this.usuario.empresa.id_empresa);
            }
        }
    }
}
