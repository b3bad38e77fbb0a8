/*
 * Shows a company's bank loan proposals grouped by round in a list, and opens one round's
 * proposals when a card is tapped. OnCreate restores the user, sends the player to MainActivity
 * when there is none, and starts the fetch. asyncGetBankPropostasPorRodada calls the API on a
 * worker thread and posts every view change back to the main thread. It builds the adapter on the
 * first success and refreshes it afterwards. OnActivityResult reloads after a return from the
 * round screen, and OnSaveInstanceState stores the user as JSON for OnCreate to read back.
 */
using System;
using PriteMex.Api;
using PriteMex.Models;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using PriteMex.Helpers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using System.Collections.Generic;
using Android.Views.Animations;

namespace PriteMex.Activities
{
    [Activity(Label = "BankLoansProposalsByRoundsActivity")]
    public class BankLoansProposalsByRoundsActivity : Activity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;
        private ProgressBar loader;
        private RecyclerView recyclerView;
        private BankLoansProposalsByRoundAdapter adapter;
        /// <summary>
        /// Latest proposals from the server. The card click handler indexes this field when tapped,
        /// so each successful load replaces it before the adapter is refreshed.
        /// </summary>
        private List<PropostaEmprestimoRodada> propostas;
        protected override void OnCreate (Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            SetContentView (Resource.Layout.activity_bank_loans_proposals_by_rounds);
            loginHelper = new LoginHelper(this);
            // After the process is recreated, the bundle holds the user JSON written by
            // OnSaveInstanceState. It is pushed into LoginHelper so that GetUsuario below returns
            // it.
            if(savedInstanceState != null) {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if(savedUsuario != null) {
                    loginHelper.SetUsuario(
                        JsonConvert.DeserializeObject<Usuario>(savedUsuario), 
                        true
                    );
                }
            }
            this.usuario = loginHelper.GetUsuario();
            // With no user there is no session, so MainActivity opens and this screen finishes.
            // The return skips the view setup, which would dereference usuario.
            if(this.usuario == null) {
                 this.StartActivity(new Intent(this, typeof(MainActivity)));
                 Finish();
                 return;
            }
            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            this.loader = FindViewById<ProgressBar>(Resource.Id.loader);
            this.recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            closeBtn.Click += (object e, EventArgs i) => {
                closeBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                this.Finish();
            };
            this.asyncGetBankPropostasPorRodada(this.usuario.empresa.id_empresa);
        }
        /// <summary>
        /// async void, so callers cannot await it or see its failures. Task.Run moves the work to a
        /// pool thread, where blocking on the API task's Result does not freeze the UI. The retry
        /// button and OnActivityResult call it again.
        /// </summary>
        public async void asyncGetBankPropostasPorRodada(int id_empresa)
        {
            await Task.Run(() => {
                BankApi bankApi = new BankApi(new GameApi());
                string result = bankApi.GetBankPropostasPorRodada(
                    this.usuario,
                    this.loginHelper,
                    id_empresa
                ).Result;
                // The activity may have finished while the request ran. In that case nothing is
                // parsed or posted.
                if(this.IsFinishing) {
                    return;
                }
                try {
                    // This template only fixes the shape DeserializeAnonymousType returns: a
                    // retorno string and a propostas list.
                    var response = new { 
                        retorno = "",
                        propostas = new List<PropostaEmprestimoRodada>()
                    };
                    response = JsonConvert.DeserializeAnonymousType(result, response);
                    // On unauthorized, the session is cleared on the main thread. MainActivity is
                    // started for a result so that OnActivityResult can act when it comes back.
                    if(response.retorno == "unauthorized") {
                        Android.App.Application.SynchronizationContext.Post(_ => 
                        { 
                            this.loginHelper.ClearUsuario();
                            this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN); 
                        }, null); 
                    } else if(response.retorno != "ok") {
                        // Any other non-ok retorno is thrown into the catch below, so it gets the
                        // same retry dialog as a parse failure.
                        throw new Exception("Invalid return: " + response.retorno);
                    } else {
                        // Views may only be touched on the main thread, so the list update is
                        // posted there.
                        Android.App.Application.SynchronizationContext.Post(_ => 
                        { 
                            this.loader.Visibility = ViewStates.Gone;
                            this.propostas = response.propostas;
                            // The first success creates the adapter, wires the card handler and
                            // attaches it. Later loads just swap the items.
                            if(this.adapter == null) {
                                this.adapter = new BankLoansProposalsByRoundAdapter(this, response.propostas);
                                // O adapter entrega o listener ao ViewHolder ao criá-lo: definir antes do SetAdapter
                                this.adapter.OnCardClick += pos => {
                                    // pos indexes propostas directly, with no offset. The field is
                                    // read at tap time, so after a reload it sees the new list.
                                    var item = this.propostas[pos];
                                    var intent = new Intent(this, typeof(BankLoansProposalsActivity));
                                    intent.PutExtra("round", item.rodada);
                                    // OnActivityResult matches request code 2 and reloads on
                                    // return, whatever the result.
                                    this.StartActivityForResult(intent, 2);
                                };
                                this.recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                this.recyclerView.SetAdapter(this.adapter);
                            } else {
                                this.adapter.UpdateItems(this.propostas);
                                this.adapter.NotifyDataSetChanged();
                            }
                        }, null);
                    }
                } catch(Exception) {
                    Android.App.Application.SynchronizationContext.Post(_ => 
                    { 
                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        builder.SetTitle("Warning!");
                        builder.SetCancelable(false);
                        builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                        builder.SetPositiveButton("Try again", (sender, e) =>
                        {
                            // Retries with the same id_empresa. The dialog is not cancelable, so
                            // this button or Cancel is the only way out.
                            this.asyncGetBankPropostasPorRodada(id_empresa);
                        });
                        builder.SetNegativeButton("Cancel", (sender, e) =>
                        {
                            this.Finish();
                        });
                        builder.Show(); 
                    }, null); 
                }
            });
        }
        protected override void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Any OK result, or any return from the round screen (request 2), shows the loader and
            // fetches again. For example, a relogin that returns Ok reloads instead of finishing.
            if(resultCode == Result.Ok || requestCode == 2) {
                this.loader.Visibility = ViewStates.Visible;
                this.asyncGetBankPropostasPorRodada(this.usuario.empresa.id_empresa);
                return;
            }
            // A relogin that came back without OK closes this screen.
            if(requestCode == RequestActivityResults.RESULT_RELOGIN) {
                this.Finish();
                return;
            }
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Only a loaded user is saved. OnCreate treats a missing key as nothing to restore.
            if(this.usuario != null) {
                string serialized = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", serialized);
            }
        }
    }
}
