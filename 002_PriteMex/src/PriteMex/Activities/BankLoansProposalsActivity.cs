/*
 * Lists a company's loan proposals for one round, which is taken from the "round" extra of the
 * launching intent. OnCreate restores or reads the logged-in user and starts the fetch.
 * asyncGetBankPropostas calls the bank API on a pool thread, parses the reply and posts view work
 * to the UI thread. The first successful load creates the adapter and its click handler, and later
 * loads give that same adapter a new list. Tapping a proposal opens its detail screen with the
 * proposal passed as JSON, and an Ok result coming back reloads the list.
 */
using Android.OS;
using Android.Content;
using System.Collections.Generic;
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
    [Activity(Label = "BankLoansProposalsActivity")]
    public class BankLoansProposalsActivity : Activity
    {
        private LoginHelper loginHelper;
        /// <summary>
        /// Read from LoginHelper in OnCreate and passed, with its empresa.id_empresa, to every
        /// request.
        /// </summary>
        private Usuario usuario;
        private ProgressBar loader;
        private RecyclerView recyclerView;

        /// <summary>
        /// Created on the first successful load and then kept; while it is null the list has not
        /// been built yet.
        /// </summary>
        private BankLoansProposalsAdapter adapter;
        /// <summary>
        /// The latest list from the server; the click handler indexes it by adapter position, so it
        /// must be the list the adapter is showing.
        /// </summary>
        private List<PropostaEmprestimo> propostas;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_bank_loans_proposals);

            loginHelper = new LoginHelper(this);

            // A recreated activity first writes the user saved by OnSaveInstanceState back into
            // LoginHelper, so GetUsuario below can return it.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            this.usuario = this.loginHelper.GetUsuario();
            // Without a user the screen sends the visitor to MainActivity, and the return skips
            // the view setup and the fetch.
            if (this.usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.activity_bank_loans_proposals_close_btn_img);
            this.loader = FindViewById<ProgressBar>(Resource.Id.activity_bank_loans_proposals_loader);
            this.recyclerView = FindViewById<RecyclerView>(Resource.Id.activity_bank_loans_proposals_recyclerview);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // GetIntExtra yields 0 when no "round" extra was passed, so in that case the request
            // asks for round 0.
            this.asyncGetBankPropostas(this.usuario.empresa.id_empresa, Intent.GetIntExtra("round", 0));
        }

        /// <summary>
        /// Async void so it can be fired from OnCreate, the retry button and OnActivityResult;
        /// Task.Run keeps the blocking .Result call off the UI thread.
        /// </summary>
        public async void asyncGetBankPropostas(int id_empresa, int rodada)
        {
            await Task.Run(() =>
            {
                var gameApi = new GameApi();
                var bankApi = new BankApi(gameApi);
                string response = bankApi.GetBankPropostas(this.usuario, this.loginHelper, id_empresa, rodada).Result;
                // Once the activity is finishing, the reply is ignored and nothing is posted to
                // the UI.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // A shape template for DeserializeAnonymousType: a retorno status string
                        // and the propostas list.
                        var definition = new { retorno = "", propostas = new List<PropostaEmprestimo>() };
                        var _response = (JsonConvert.DeserializeAnonymousType(response, definition));

                        if (_response.retorno == "unauthorized")
                        {
                            // Clearing the stored user and starting login must happen on the main
                            // thread, hence the post.
                            Application.SynchronizationContext.Post((e) =>
                            {
                                this.loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (_response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post((e) =>
                            {
                                this.loader.Visibility = ViewStates.Gone;
                                // Stored before the adapter is created or updated, so a position
                                // reported by a later click refers to this list.
                                this.propostas = _response.propostas;

                                // Only the first load sets the layout manager and subscribes
                                // OnCardClick; later loads keep the same adapter and handler and
                                // only swap the data.
                                if (this.adapter == null)
                                {
                                    this.adapter = new BankLoansProposalsAdapter(this, _response.propostas);
                                    this.recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                    this.recyclerView.SetAdapter(this.adapter);
                                    this.adapter.OnCardClick += (int pos) =>
                                    {
                                        var proposta = this.propostas[pos];

                                        var intent = new Intent(this, typeof(BankLoansProposalDetailActivity));
                                        // The detail screen receives the whole proposal serialized
                                        // under "proposalJson"; request code 2 routes its result
                                        // back to OnActivityResult.
                                        intent.PutExtra("proposalJson", JsonConvert.SerializeObject(proposta));
                                        StartActivityForResult(intent, 2);
                                    };
                                }
                                else
                                {
                                    // Hands the adapter the new list, and NotifyDataSetChanged
                                    // then redraws the rows.
                                    this.adapter.UpdateItems(this.propostas);
                                    this.adapter.NotifyDataSetChanged();
                                }
                            }, null);
                        }
                        else
                        {
                            // Any status other than "unauthorized" or "ok" is raised so that it
                            // ends in the retry dialog below, along with parse failures.
                            throw new Exception("Invalid return: " + _response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Not cancelable: "Try again" reruns the request for the same company and
                        // round, "Cancel" closes the screen.
                        Application.SynchronizationContext.Post((_) =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                asyncGetBankPropostas(id_empresa, rodada);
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
            // Any Ok result reloads, whether it comes from the detail screen or from a successful
            // login; the loader is shown again because this screen has no pull-to-refresh.
            if (resultCode == Result.Ok)
            {
                this.loader.Visibility = ViewStates.Visible;
                // The round is read again from the launching intent, so the reload asks for the
                // same round as the first load.
                asyncGetBankPropostas(this.usuario.empresa.id_empresa, Intent.GetIntExtra("round", 0));
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Stores the user's JSON under the key OnCreate reads; nothing is saved when OnCreate
            // redirected to login.
            if (this.usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
