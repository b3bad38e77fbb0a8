/*
 * Shows the finances of the user's company: its cash balance plus payable and receivable bills,
 * fetched from the game API and shown in a RecyclerView through FinancesAdapter. The user is
 * restored from the saved bundle into LoginHelper, as OnSaveInstanceState stores it.
 * asyncgetEmpresaFinanceiro runs the request on a pool thread and posts UI work to the main
 * thread. On success it also refreshes the stored balance and wires the adapter's button and card
 * events to the transfer, scheduled-withdraw and bills screens. Failures offer a retry, and
 * cancelling closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "FinancesActivity")]
    public class FinancesActivity : Activity
    {
        private LoginHelper? loginHelper;
        private Usuario? usuario;
        private ProgressBar? loader;
        private RecyclerView? recyclerView;

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.finances);

            loginHelper = new LoginHelper(this);

            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario is not null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            usuario = loginHelper.GetUsuario();

            if (usuario is null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                // Returning here keeps the view lookups and the request from running without a
                // user.
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            closeBtn.Click += (object? e, EventArgs i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1, (float)0.8));
                this.Finish();
            };

            // Assumes the user has a company. Its id selects whose finances are loaded.
            asyncgetEmpresaFinanceiro(usuario!.empresa!.id_empresa);
        }

        /// <summary>
        /// Performs the request, then parses the reply into a balance and two bill lists. It
        /// retries with the same id when the user asks.
        /// </summary>
        public async void asyncgetEmpresaFinanceiro(int id_empresa)
        {
            await Task.Run(() =>
            {
                var api = new GameApi();
                // .Result blocks the pool thread until the API call completes.
                var jsonReturn = api.GetEmpresaFinanceiro(usuario!, loginHelper!, id_empresa).Result;
                if (!IsFinishing)
                {
                    try
                    {
                        // The template fixes the reply's shape: a double balance and typed lists
                        // of payable and receivable bills.
                        var anonymousType = new
                        {
                            retorno = "",
                            dinheiro = 0.0d,
                            contas_a_pagar = new List<ContaAPagar>(),
                            contas_a_receber = new List<ContaAReceber>()
                        };
                        var response = JsonConvert.DeserializeAnonymousType(jsonReturn, anonymousType);

                        if (response!.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper!.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                // Hides the loader only on success. On failure it stays visible
                                // behind the dialog.
                                loader!.Visibility = ViewStates.Gone;

                                // Copies the fresh balance onto the cached company and saves the
                                // user so its stored copy matches what is displayed.
                                usuario!.empresa!.dinheiro = response.dinheiro;
                                loginHelper!.SetUsuario(usuario!, true);

                                // View type keys are passed to the adapter in this order together
                                // with the data.
                                var viewsTypes = new List<string>
                                {
                                    "header",
                                    "contas_a_pagar",
                                    "contas_a_receber"
                                };

                                var adapter = new FinancesAdapter(this, viewsTypes, response.dinheiro, response.contas_a_pagar, response.contas_a_receber);
                                // Deposit and withdraw open the same activity and differ only by
                                // the "isDeposit" extra, true or false.
                                adapter.OnDepositBtnClick += () =>
                                {
                                    Intent intent = new Intent(this, typeof(FinancesTransferActivity));
                                    intent.PutExtra("isDeposit", true);
                                    this.StartActivity(intent);
                                };
                                adapter.OnWithdrawBtnClick += () =>
                                {
                                    Intent intent = new Intent(this, typeof(FinancesTransferActivity));
                                    intent.PutExtra("isDeposit", false);
                                    this.StartActivity(intent);
                                };
                                adapter.OnScheduledWithdrawBtnClick += () =>
                                {
                                    Intent intent = new Intent(this, typeof(FinancesScheduledWithdrawActivity));
                                    this.StartActivity(intent);
                                };
                                adapter.OnPayableBillsCardClick += () =>
                                {
                                    Intent intent = new Intent(this, typeof(FinancesPayableBillsActivity));
                                    this.StartActivity(intent);
                                };
                                adapter.OnReceivableBillsCardClick += () =>
                                {
                                    Intent intent = new Intent(this, typeof(FinancesReceivableBillsActivity));
                                    this.StartActivity(intent);
                                };

                                // Vertical, non-reversed list.
                                recyclerView!.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                recyclerView!.SetAdapter(adapter);
                            }, null);
                        }
                        else throw new Exception($"Invalid return: {response.retorno}");
                    }
                    catch (Exception)
                    {
                        // A non-cancelable dialog. Try Again repeats the request for the same
                        // company, and Cancel finishes the activity, since there is nothing else
                        // to show.
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            var alertDialog = new AlertDialog.Builder(this);
                            alertDialog.SetTitle("Warning!");
                            alertDialog.SetCancelable(false);
                            alertDialog.SetMessage("Unable to get data. Please check your internet connection and try again. " +
                                "If it persists, get in touch.");
                            alertDialog.SetPositiveButton("Try Again", delegate (object? sender, DialogClickEventArgs e)
                            {
                                asyncgetEmpresaFinanceiro(id_empresa);
                            });
                            alertDialog.SetNegativeButton("Cancel", delegate (object? sender, DialogClickEventArgs e)
                            {
                                this.Finish();
                            });
                            alertDialog.Show();
                        }, null);
                    }

                }
            });
        }

        /// <summary>
        /// Serializes the user under "savedUsuario" so OnCreate can restore it after recreation.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario is not null)
            {
                var savedUsuario = JsonConvert.SerializeObject(usuario!);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
