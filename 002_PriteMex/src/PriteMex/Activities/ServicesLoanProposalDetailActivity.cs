/*
 * Shows one loan proposal, received as JSON in the "proposalJson" intent extra, and lets the user
 * cancel it after a confirmation dialog. The user is handled the same way as on other screens: it
 * is restored from the "savedUsuario" bundle entry or read from LoginHelper, and a missing user
 * redirects to MainActivity. Cancelling calls asyncCancelPropostaEmprestimo, which runs
 * GameApi.CancelarPropostaEmprestimo on a thread-pool thread and posts every UI change back
 * through Application.SynchronizationContext. An "ok" reply shows a toast, sets Result.Ok and
 * closes the screen. Any unreadable or unexpected reply opens a retry dialog.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using Org.Json;
using System;
using System.Threading.Tasks;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "ServicesLoanProposalDetailActivity", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ServicesLoanProposalDetailActivity : AppCompatActivity
    {
        /// <summary>
        /// Stored session, cleared on an "unauthorized" reply.
        /// </summary>
        private LoginHelper loginHelper;
        /// <summary>
        /// Cached user whose company id is sent with the cancel request and whose data fills the
        /// header in OnStart.
        /// </summary>
        private Usuario usuario;
        /// <summary>
        /// Proposal parsed once from the intent extra. The cancel button uses its id.
        /// </summary>
        private PropostaEmprestimo proposta;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.AppScreen);

            var containerView = FindViewById<NestedScrollView>(Resource.Id.container_view);

            var contentViewInflated = View.Inflate(this, Resource.Layout.ServicesLoanProposalDetail, null);

            containerView.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            containerView.AddView(contentViewInflated);

            loginHelper = new LoginHelper(this);

            // A saved copy is handed to loginHelper before GetUsuario is read, so a recreated
            // activity restores the user from the bundle.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // With no user, it opens MainActivity, finishes, and skips the rest of the setup.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            var proposalNumberTv = FindViewById<TextView>(Resource.Id.proposalNumberTv);
            var empresaTv = FindViewById<TextView>(Resource.Id.empresaTv);
            var bankNameTv = FindViewById<TextView>(Resource.Id.bankNameTv);
            var parcelasTv = FindViewById<TextView>(Resource.Id.parcelasTv);
            var feeTv = FindViewById<TextView>(Resource.Id.feeTv);
            var balanceTv = FindViewById<TextView>(Resource.Id.balanceTv);
            var totalTaxTv = FindViewById<TextView>(Resource.Id.totalTaxTv);
            var totalContractTv = FindViewById<TextView>(Resource.Id.totalContractTv);
            var parcelaValueTv = FindViewById<TextView>(Resource.Id.parcelaValueTv);
            var requireGuaranteeTv = FindViewById<TextView>(Resource.Id.requireGuaranteeTv);
            var creditLineTv = FindViewById<TextView>(Resource.Id.creditLineTv);
            var infotv = FindViewById<TextView>(Resource.Id.infotv); // rejection
            var cancelProposalBtn = FindViewById<Button>(Resource.Id.cancelProposalBtn);
            var loader = FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += (object e, EventArgs i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1, (float)0.8));
                Finish();
            };

            // The calling screen must pass the proposal as JSON under "proposalJson", because
            // every field below reads from it.
            proposta = JsonConvert.DeserializeObject<PropostaEmprestimo>(Intent.GetStringExtra("proposalJson"));

            // Pads the id to at least five digits, so id 42 shows as "Loan Proposal #00042".
            // Longer ids are left unchanged.
            proposalNumberTv.Text = "Loan Proposal #" + proposta.id_proposta.ToString().PadLeft(5, '0');
            empresaTv.Text = proposta.solicitante.nome_fantasia;
            bankNameTv.Text = proposta.dbanco;
            // Picks singular or plural: 1 gives "1 round" and 12 gives "12 rounds".
            parcelasTv.Text = proposta.qtde_parcelas.ToString() + (proposta.qtde_parcelas == 1 ? " round" : " rounds");
            // N2 formats with two decimals in the current culture, so 2.5 shows as "2.50%" under
            // an English culture.
            feeTv.Text = proposta.perc_taxa_parcela.ToString("N2") + "%";
            balanceTv.Text = MaskHelper.ToMoney(proposta.vr_credito, 10000, false);
            totalTaxTv.Text = MaskHelper.ToMoney(proposta.vr_total_taxa, 10000, false);
            totalContractTv.Text = MaskHelper.ToMoney(proposta.vr_total_contrato, 10000, false);
            parcelaValueTv.Text = MaskHelper.ToMoney(proposta.vr_parcela, 10000, false);
            // Only the value 1 counts as a guarantee (shown as Yes, in blue). Any other value
            // shows No in red.
            requireGuaranteeTv.Text = (proposta.garantia_recebiveis == 1 ? "Yes" : "No");
            requireGuaranteeTv.SetTextColor(proposta.garantia_recebiveis == 1 ? Color.Blue : Color.Red);
            // Only status "R" is shown as rejected, in red. Every other status is labeled pending,
            // in blue.
            creditLineTv.Text = (proposta.status == "R" ? "Rejected proposal" : "Pending proposal");
            creditLineTv.SetTextColor(proposta.status == "R" ? Color.Red : Color.Blue);

            // Rejected
            infotv.Text = (proposta.status == "R" ? proposta.motivo_rejeitado : "-");

            // The tap only opens a confirmation dialog. The request starts from its positive
            // button, which also swaps the button for the loader.
            cancelProposalBtn.Click += (object e, EventArgs i) =>
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle("Warning!");
                alert.SetCancelable(false);
                alert.SetMessage("Do you really want to cancel this proposal?");
                alert.SetPositiveButton("Cancel proposal", (sender, x) =>
                {
                    cancelProposalBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    asyncCancelPropostaEmprestimo(usuario.empresa.id_empresa, proposta.id_proposta);
                });
                // Close does nothing beyond dismissing the dialog, so the proposal stays
                // unchanged.
                alert.SetNegativeButton("Close", (sender, y) => {
                    return;
                });
                alert.Show();
            };
        }


        /// <summary>
        /// Runs inside Task.Run so that the blocking .Result wait stays off the UI thread. Because
        /// the method is async void, the retry button does not wait for it.
        /// </summary>
        public async void asyncCancelPropostaEmprestimo(int id_empresa, int id_proposta)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();

                string responseJson = gameApi.CancelarPropostaEmprestimo(usuario, loginHelper, id_empresa, id_proposta).Result;

                // Replies that arrive after the screen has started closing are dropped.
                if (!IsFinishing)
                {
                    try
                    {
                        // Only the reply code is read. A missing field keeps its default of "".
                        var anonymousResponse = new { retorno = "" };
                        var response = JsonConvert.DeserializeAnonymousType(responseJson, anonymousResponse);

                        // Clears the stored user and opens MainActivity for RESULT_RELOGIN, posted
                        // to the UI thread.
                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // On success, the caller receives Result.Ok before the screen closes,
                            // so it can refresh its list.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                SetResult(Result.Ok);
                                Finish();
                            }, null);
                        }
                        else
                        {
                            // Unknown codes become an exception, so they share the catch path with
                            // JSON parse errors.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Try again resends the same company and proposal ids, and Cancel closes
                        // the screen. The loader stays visible while the dialog is open.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, i) => { asyncCancelPropostaEmprestimo(id_empresa, id_proposta); });
                            alert.SetNegativeButton("Cancel", (sender, x) => { Finish(); });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Refreshes the header (round, turns, business money) from the cached user each time the
        /// screen becomes visible.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            var tvRodada = FindViewById<TextView>(Resource.Id.tvRodada);
            var tvTurnos = FindViewById<TextView>(Resource.Id.tvTurnos);
            var tvDinheiro = FindViewById<TextView>(Resource.Id.tvDinheiro);
            var tvDinheiroLabel = FindViewById<TextView>(Resource.Id.tvDinheiroLabel);

            tvRodada.Text = usuario.rodada.ToString();
            tvTurnos.Text = usuario.personagem.turnos.ToString();
            tvDinheiro.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false);
            tvDinheiroLabel.Text = "Business $";
        }

        /// <summary>
        /// Stores the user as JSON under the key that OnCreate reads back after recreation.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                var savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
