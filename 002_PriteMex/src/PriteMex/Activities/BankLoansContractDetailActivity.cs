/*
 * Shows one loan contract, passed in as JSON, and lets the player cancel it. OnCreate restores or
 * loads the logged-in Usuario, and sends the player to MainActivity when there is none. It then
 * fills the labels, cards and a paid-versus-pending pie chart from the ContratoEmprestimo, and
 * wires the cancel button to a confirmation fragment. Confirming calls
 * asyncCancelarContratoEmprestimo, which calls the bank API off the UI thread and posts the
 * outcome back through the application SynchronizationContext: relogin, a turns warning, a retry
 * dialog, or saving the new turns and money and finishing with Result.Ok. OnStart fills the header
 * from usuario, and OnSaveInstanceState keeps usuario across recreation.
 */
using System;
using System.Net.Http;
using PriteMex.Api;
using PriteMex.Models;
using Android.App;
using AndroidX.AppCompat.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using PriteMex.Helpers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Threading;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using System.Collections.Generic;
using Android.Views.Animations;
using Android.Graphics;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Data;
using MikePhil.Charting.Data.Interfaces;
using AndroidX.CardView.Widget;
using AndroidX.Core.Widget;

namespace PriteMex.Activities
{
    [Activity(Label = "BankLoansContractDetailActivity", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class BankLoansContractDetailActivity : AppCompatActivity
    {
        private LoginHelper loginHelper;
        /// <summary>
        /// Logged-in user, read by OnStart and by the cancel call, and updated in place when a
        /// cancellation succeeds.
        /// </summary>
        private Usuario usuario;
        /// <summary>
        /// Contract parsed from the "contractJson" extra; its id_contrato is what the cancel
        /// request sends.
        /// </summary>
        private ContratoEmprestimo contrato;
        protected override void OnCreate (Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            SetContentView (Resource.Layout.activity_bank_loans_contract_detail);
            NestedScrollView content = FindViewById<NestedScrollView>(Resource.Id.content);
            // Inflated without a parent, then added as the scroll view's child, so the contract
            // layout scrolls inside the activity's frame.
            View contentView = ((LayoutInflater)GetSystemService(Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.bank_contract_detail, null);
            content.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            content.AddView(contentView);
            loginHelper = new LoginHelper(this);
            // After recreation, the user saved by OnSaveInstanceState is handed back to
            // loginHelper first, so the GetUsuario call below returns it.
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
            // No user: open MainActivity and stop here; returning keeps the code below from
            // dereferencing a null usuario.
            if(this.usuario == null) {
                 this.StartActivity(new Intent(this, typeof(MainActivity)));
                 this.Finish();
                 return;
            }
            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            TextView txtContractId = FindViewById<TextView>(Resource.Id.txtContractId);
            TextView txtBankName = FindViewById<TextView>(Resource.Id.txtBankName);
            TextView txtContractLenght = FindViewById<TextView>(Resource.Id.txtContractLenght);
            TextView txtContractInterest = FindViewById<TextView>(Resource.Id.txtContractInterest);
            TextView txtContractAmount = FindViewById<TextView>(Resource.Id.txtContractAmount);
            TextView txtContractTotalInterest = FindViewById<TextView>(Resource.Id.txtContractTotalInterest);
            TextView txtContractTotal = FindViewById<TextView>(Resource.Id.txtContractTotal);
            TextView txtContractParcelAmount = FindViewById<TextView>(Resource.Id.txtContractParcelAmount);
            TextView txtContractHasGuarantee = FindViewById<TextView>(Resource.Id.txtContractHasGuarantee);
            TextView txtContractPendingParcels = FindViewById<TextView>(Resource.Id.txtContractPendingParcels);
            TextView txtContractWaitingParcels = FindViewById<TextView>(Resource.Id.txtContractWaitingParcels);
            TextView txtContractOverdueParcels = FindViewById<TextView>(Resource.Id.txtContractOverdueParcels);
            TextView txtContractTotalParcels = FindViewById<TextView>(Resource.Id.txtContractTotalParcels);
            PieChart pieChart = FindViewById<PieChart>(Resource.Id.pieChart);
            CardView cardWaitingPayment = FindViewById<CardView>(Resource.Id.cardWaitingPayment);
            CardView cardFinished = FindViewById<CardView>(Resource.Id.cardFinished);
            LinearLayout jurosPorAtraso = FindViewById<LinearLayout>(Resource.Id.jurosPorAtraso);
            TextView txtAvailableGuarantee = FindViewById<TextView>(Resource.Id.txtAvailableGuarantee);
            Button cancelContractBtn = FindViewById<Button>(Resource.Id.cancelContractBtn);
            ProgressBar loader = FindViewById<ProgressBar>(Resource.Id.loader);
            // Close only fades the icon and finishes, setting no result.
            closeBtn.Click += (object e, EventArgs i) => {
                closeBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                this.Finish();
            };
            // Requires the "contractJson" extra; every label below is driven by this contract.
            this.contrato = JsonConvert.DeserializeObject<ContratoEmprestimo>(this.Intent.GetStringExtra("contractJson"));
            // The id is padded to five digits, e.g. 42 becomes "Contract #00042".
            txtContractId.Text = "Contract #" + this.contrato.id_contrato.ToString().PadLeft(5, '0');
            txtBankName.Text = this.contrato.dcliente;
            // Singular only for exactly one: 1 gives "1 round", 12 gives "12 rounds".
            txtContractLenght.Text = this.contrato.qtde_parcelas.ToString() + (this.contrato.qtde_parcelas == 1 ? " round" : " rounds");
            txtContractInterest.Text = this.contrato.perc_taxa_parcela.ToString("N2") + "%";
            txtContractAmount.Text = MaskHelper.ToMoney(this.contrato.vr_credito, 10000, false, "$ ");
            txtContractTotalInterest.Text = MaskHelper.ToMoney(this.contrato.vr_total_taxa, 10000, false, "$ ");
            txtContractTotal.Text = MaskHelper.ToMoney(this.contrato.vr_total_contrato, 10000, false, "$ ");
            txtContractParcelAmount.Text = MaskHelper.ToMoney(this.contrato.vr_parcela, 10000, false, "$ ");
            // garantia_recebiveis is read as a flag: only 1 shows "Yes" in blue, and any other
            // value shows "No" in red.
            txtContractHasGuarantee.Text = this.contrato.garantia_recebiveis == 1 ? "Yes" : "No";
            txtContractHasGuarantee.SetTextColor(this.contrato.garantia_recebiveis == 1 ? Color.Blue : Color.Red);
            // txtContractPendingParcels shows the paid count, and txtContractWaitingParcels below
            // shows the pending count.
            txtContractPendingParcels.Text = "Paid installments: " + this.contrato.qtde_parcelas_pagas.ToString();
            txtContractWaitingParcels.Text = "Pending installments: " + this.contrato.qtde_parcelas_pendentes.ToString();
            txtContractOverdueParcels.Text = "Overdue installments: " + this.contrato.qtde_parcelas_atraso.ToString();
            txtContractTotalParcels.Text = "Total installments: " + this.contrato.qtde_parcelas.ToString();
            // The overdue line turns red only when at least one installment is overdue.
            txtContractOverdueParcels.SetTextColor(this.contrato.qtde_parcelas_atraso > 0 ? Color.Red : Color.ParseColor("#333333"));

            // Overdue installments count as pending in the chart. Example: 10 installments with 3
            // paid, 5 pending and 2 overdue give percPending (5 + 2) / 10 * 100 = 70 and percPaid
            // 3 / 10 * 100 = 30.
            float percPending = ((float)(this.contrato.qtde_parcelas_pendentes + this.contrato.qtde_parcelas_atraso) / (float)this.contrato.qtde_parcelas) * 100;
            float percPaid = ((float)this.contrato.qtde_parcelas_pagas / (float)this.contrato.qtde_parcelas) * 100;


            // The guarantee is the value of every unpaid installment, pending and overdue alike: 7
            // unpaid with vr_parcela 150 gives 1050.
            double availableGuarantee = (this.contrato.qtde_parcelas_pendentes + this.contrato.qtde_parcelas_atraso) * this.contrato.vr_parcela;
            // A set finalizado_at means finished, so exactly one of the finished and
            // waiting-payment cards is shown.
            cardFinished.Visibility = this.contrato.finalizado_at != null ? ViewStates.Visible : ViewStates.Gone;
            cardWaitingPayment.Visibility = this.contrato.finalizado_at == null ? ViewStates.Visible : ViewStates.Gone;
            // The late-interest notice needs more than two overdue rounds and a receivables
            // guarantee: 3 rounds with garantia_recebiveis 1 shows it, while 2 rounds hides it.
            jurosPorAtraso.Visibility = this.contrato.qtde_rodadas_atraso > 2 && this.contrato.garantia_recebiveis == 1 ? ViewStates.Visible : ViewStates.Gone;
            txtAvailableGuarantee.Text = "Available Guarantee: " + MaskHelper.ToMoney(availableGuarantee, 1000, false, "$ ");
            // Cancelling is enabled only after more than two overdue rounds, with or without a
            // guarantee.
            cancelContractBtn.Enabled = this.contrato.qtde_rodadas_atraso > 2;

            // Slices are sized as shares of their sum; the centre shows the paid share rounded to
            // a whole number, e.g. "30%".
            pieChart.SetUsePercentValues(true);
            pieChart.CenterText = percPaid.ToString("N0") + "%";
            pieChart.SetCenterTextSize(16);
            pieChart.Description.Enabled = false;
            pieChart.SetDrawEntryLabels(false);
            pieChart.Legend.Enabled = false;
            // Entry order matters because SetColors applies colors in the same order: Pending gets
            // the grey, Paid the purple.
            List<PieEntry> pieEntries = new List<PieEntry>();
            pieEntries.Add(new PieEntry(percPending, "Pending"));
            pieEntries.Add(new PieEntry(percPaid, "Paid"));
            PieDataSet pieDataSet = new PieDataSet(pieEntries, "")
                {
                    SliceSpace = 3f,
                    SelectionShift = 5f
                };
            var colors = new List<int> {
                Color.ParseColor("#DDDDDD").ToArgb(),
                Color.ParseColor("#B700FF").ToArgb()
            };
            pieDataSet.SetColors(colors.ToArray());
            PieData pieData = new PieData(pieDataSet);
            // Values are hidden, as are labels and legend above, leaving the centre text as the
            // only number on the chart.
            pieData.SetDrawValues(false);
            pieChart.Data = pieData;
            // Clears any highlighted slice before Invalidate redraws the chart.
            pieChart.HighlightValues(null);
            pieChart.Invalidate();
            cancelContractBtn.Click += (object e, EventArgs i) => {
                cancelContractBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
               // Confirmation dialog; the cancel request is sent only from its OnConfirm handler.
               var fragment = new PriteMex.Fragments.PerformOperationFragment(
                    this,
                    this.usuario,
                    "Cancel loan contract",
                    1,
                    0
                );
                fragment.Show(this.SupportFragmentManager, "performOperation");
                fragment.OnConfirm += () => {
                    fragment.Dismiss();
                    // Hiding the button while the request runs stops a second cancel from being
                    // sent; the loader takes its place.
                    cancelContractBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;
                    // The company id comes from the logged-in user; the contract id is read from
                    // the contrato field inside the call.
                    this.asyncCancelarContratoEmprestimo(this.usuario.empresa.id_empresa);
                };
            };
        }
        /// <summary>
        /// Runs on every start, including returns from other screens, so the header shows the
        /// user's current round, turns and company money; it relies on usuario having been set in
        /// OnCreate.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            TextView txtHeadRounds = FindViewById<TextView>(Resource.Id.txtHeadRounds);
            TextView txtHeadTurns = FindViewById<TextView>(Resource.Id.txtHeadTurns);
            TextView txtHeadBalance = FindViewById<TextView>(Resource.Id.txtHeadBalance);
            TextView txtHeadMoneyType = FindViewById<TextView>(Resource.Id.txtHeadMoneyType);
            txtHeadRounds.Text = usuario.rodada.ToString();
            txtHeadTurns.Text = usuario.personagem.turnos.ToString();
            txtHeadBalance.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            txtHeadMoneyType.Text = "$ Business";
        }
        /// <summary>
        /// async void, so callers don't await it. The API call runs inside Task.Run and blocks on
        /// .Result there, which keeps the wait off the UI thread; every view change is posted to
        /// the application SynchronizationContext because this lambda runs on a pool thread.
        /// </summary>
        public async void asyncCancelarContratoEmprestimo(int id_empresa)
        {
            await Task.Run(() => {
                BankApi bankApi = new BankApi(new GameApi());
                string result = bankApi.CancelarContratoEmprestimo(
                    this.usuario,
                    this.loginHelper,
                    id_empresa,
                    this.contrato.id_contrato
                ).Result;
                // If the activity is already closing when the reply arrives, the reply is dropped
                // and no dialog or toast is shown.
                if(this.IsFinishing) {
                    return;
                }
                try {
                    // Template for DeserializeAnonymousType that gives the expected fields and
                    // their types; fields missing from the reply keep these defaults.
                    var response = new { 
                        retorno = "",
                        dinheiro = 0.0,
                        turnos = 0
                    };
                    response = JsonConvert.DeserializeAnonymousType(result, response);
                    // Session rejected: forget the stored user and open the relogin screen;
                    // OnActivityResult closes this screen if that relogin is cancelled.
                    if(response.retorno == "unauthorized") {
                        Android.App.Application.SynchronizationContext.Post(_ => 
                        { 
                            this.loginHelper.ClearUsuario();
                            this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN); 
                        }, null); 
                    } else if(response.retorno == "turno-insuficiente") {
                        // Not enough turns: the dialog's only button closes the screen without
                        // setting a result.
                        Android.App.Application.SynchronizationContext.Post(_ => 
                        { 
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("You don't have enough turns.");
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                this.Finish();
                            });
                            builder.Show(); 
                        }, null); 
                    } else if(response.retorno != "ok") {
                        // Any other code is thrown into the catch below, so it gets the same retry
                        // dialog as a reply that fails to parse.
                        throw new Exception("Retorno inválido: " + response.retorno);
                    } else {
                        Android.App.Application.SynchronizationContext.Post(_ => 
                        { 
                            // On success the reply's turns and money replace the user's values,
                            // which are saved through loginHelper before the screen finishes with
                            // Result.Ok for its caller.
                            this.usuario.personagem.turnos = response.turnos;
                            this.usuario.empresa.dinheiro = response.dinheiro;
                            this.loginHelper.SetUsuario(this.usuario, true);
                            Toast.MakeText(this, "Operation performed succesfully!", ToastLength.Short).Show();
                            this.SetResult(Result.Ok);
                            this.Finish();
                        }, null);
                    }
                } catch(Exception) {
                    Android.App.Application.SynchronizationContext.Post(_ => 
                    { 
                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        builder.SetTitle("Warning!");
                        builder.SetCancelable(false);
                        builder.SetMessage("Unable to get data. Please, verify your connection. If persists, get in touch.");
                        builder.SetPositiveButton("Try Again", (sender, e) =>
                        {
                            // Retry repeats the whole request with the same company id.
                            this.asyncCancelarContratoEmprestimo(id_empresa);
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
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saved only when a user was loaded; OnCreate reads this key back.
            if(this.usuario != null) {
                string serialized = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", serialized);
            }
        }
        protected override void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only a cancelled relogin closes the screen; any other result leaves it as it is.
            if(requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Canceled) {
                this.Finish();
                return;
            }
        }
    }
}
