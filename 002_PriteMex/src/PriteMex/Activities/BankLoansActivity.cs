/*
 * Shows a summary of the company's bank loans as a list of three cards. OnCreate restores or reads
 * the logged-in user, wires the close button and pull-to-refresh, and starts the first fetch.
 * asyncGetBankEmprestimos calls the bank API on a pool thread, parses the reply and posts all view
 * work back to the UI thread. That work either builds the card list, sends the user to log in
 * again, or offers a retry dialog. Each card opens a detail screen with request code 2, and
 * OnActivityResult reloads the summary when such a screen or a successful login returns.
 */
using Android.OS;
using Android.Content;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Android.Views.Animations;
using Android.Views;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Runtime;
using Android.Widget;
using Android.App;
using PriteMex.Helpers;
using PriteMex.Models;
using System.Threading.Tasks;
using PriteMex.Api;
using Newtonsoft.Json;
using System;
using PriteMex.Adapters;

namespace PriteMex.Activities
{
    [Activity(Label = "BankLoansActivity")]
    public class BankLoansActivity : Activity
    {
        private LoginHelper loginHelper;
        /// <summary>
        /// Read from LoginHelper in OnCreate; every fetch passes it, together with its
        /// empresa.id_empresa, to the API.
        /// </summary>
        private Usuario usuario;
        /// <summary>
        /// Spinner shown until the first successful reply hides it; later reloads show progress
        /// through the refresher instead.
        /// </summary>
        private ProgressBar loader;
        private SwipeRefreshLayout refresher;
        private RecyclerView recyclerView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_bank_loans);

            loginHelper = new LoginHelper(this);

            // When the activity is recreated, the user saved by OnSaveInstanceState is written
            // back into LoginHelper first, so the GetUsuario call below can find it.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            this.usuario = this.loginHelper.GetUsuario();
            // With no user there is nothing to fetch, so the return stops OnCreate before any view
            // lookups or requests.
            if (this.usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.activity_bank_loans_close_btn_img);
            this.loader = FindViewById<ProgressBar>(Resource.Id.activity_bank_loans_loader);
            this.refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.activity_bank_loans_refresher);
            this.recyclerView = FindViewById<RecyclerView>(Resource.Id.activity_bank_loans_recyclerview);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // Pull-to-refresh reuses the same fetch; the spinning state is cleared only on the
            // "ok" path.
            this.refresher.Refresh += (s, e) =>
            {
                asyncGetBankEmprestimos(this.usuario.empresa.id_empresa);
            };

            this.asyncGetBankEmprestimos(this.usuario.empresa.id_empresa);
        }

        /// <summary>
        /// Declared async void so event handlers can start it without awaiting; the request, its
        /// blocking .Result and the parsing all run inside Task.Run, off the UI thread.
        /// </summary>
        public async void asyncGetBankEmprestimos(int id_empresa)
        {
            await Task.Run(() =>
            {
                var gameApi = new GameApi();
                var bankApi = new BankApi(gameApi);
                string response = bankApi.GetBankEmprestimos(this.usuario, this.loginHelper, id_empresa).Result;
                // Once the activity is closing, the reply is dropped and no adapter or dialog is
                // posted.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // Used only as a template: DeserializeAnonymousType copies its shape, a
                        // retorno string plus an ofertas object carrying the three counts.
                        var definition = new { retorno = "", ofertas = new BancoEmprestimos() };
                        var _response = (JsonConvert.DeserializeAnonymousType(response, definition));

                        if(_response.retorno == "unauthorized")
                        {
                            // Views and activity calls belong to the main thread, so each branch
                            // posts its work through the application's synchronization context.
                            Application.SynchronizationContext.Post((e) =>
                            {
                                this.loginHelper.ClearUsuario();
                                // RESULT_RELOGIN lets OnActivityResult tell a finished login apart
                                // from the detail screens, which use request code 2.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (_response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post((e) =>
                            {
                                this.loader.Visibility = ViewStates.Gone;
                                this.refresher.Refreshing = false;

                                // A new adapter is built on every successful load, so a refresh
                                // replaces the whole list; the three counts come straight from
                                // ofertas.
                                var adapter = new BankLoansAdapter(this, _response.ofertas.qtde_linhas_credito, _response.ofertas.qtde_propostas, _response.ofertas.qtde_contratos);
                                // The adapter reports which card type was tapped; all three
                                // destinations use request code 2, so coming back from any of them
                                // triggers a reload.
                                adapter.OnCardClick += (int viewType) =>
                                {
                                    if (viewType == BankLoansAdapter.CREDIT_LINES_CARD_VIEW)
                                    {
                                        var intentLines = new Intent(this, typeof(BankLoansCreditLinesActivity));
                                        StartActivityForResult(intentLines, 2);
                                    }
                                    else if (viewType == BankLoansAdapter.PROPOSALS_CARD_VIEW)
                                    {
                                        var intentProposals = new Intent(this, typeof(BankLoansProposalsByRoundsActivity));
                                        StartActivityForResult(intentProposals, 2);
                                    }
                                    else if (viewType == BankLoansAdapter.CONTRACTS_CARD_VIEW)
                                    {
                                        var intentContracts = new Intent(this, typeof(BankLoansContractsByRoundsActivity));
                                        StartActivityForResult(intentContracts, 2);
                                    }
                                };

                                this.recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                this.recyclerView.SetAdapter(adapter);
                            }, null);
                        }
                        else
                        {
                            // Any retorno other than "unauthorized" or "ok" becomes an exception,
                            // so it reaches the same retry dialog as unparseable JSON.
                            throw new Exception("Invalid return: " + _response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Not cancelable, so the user must choose: "Try again" repeats the request
                        // for the same company, "Cancel" closes the screen.
                        Application.SynchronizationContext.Post((_) =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your Internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                asyncGetBankEmprestimos(id_empresa);
                            });
                            alert.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // && binds tighter than ||, so this reads as (relogin and Ok) or code 2. For example,
            // returning from the credit-lines screen with any result reloads, a relogin with Ok
            // reloads, and a relogin with any other result reaches the Finish branch.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok || requestCode == 2)
            {
                // Turns on the refresher's spinner so the reload is visible; the "ok" path turns
                // it off again.
                this.refresher.Refreshing = true;
                this.asyncGetBankEmprestimos(this.usuario.empresa.id_empresa);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // The user is null when OnCreate redirected to login, and then nothing is stored;
            // otherwise its JSON goes under the key that OnCreate reads back.
            if (this.usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
