/*
 * Shows one loan proposal passed in as JSON and lets the user's company approve or reject it.
 * OnCreate restores the logged-in user, fills the proposal and borrower fields, and wires the
 * buttons; OnStart fills the shared header from the same user. Approving or rejecting goes through
 * a confirmation fragment, hides both buttons, and hands off to asyncSetBankPropostaStatus. That
 * method calls the server on a worker thread and posts every UI reaction back to the main thread.
 * A successful call saves the new cash and turns and closes the screen with Result.Ok; an
 * unauthorized reply sends the user to login, whose outcome OnActivityResult handles.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    /// <summary>
    /// AdjustResize lets the window shrink when the soft keyboard opens, so the scrolling content
    /// stays reachable.
    /// </summary>
    [Activity(Label = "BankLoansProposalDetailActivity", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class BankLoansProposalDetailActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;
        /// <summary>
        /// Deserialized once in OnCreate from the intent; the status call later reads its
        /// id_proposta.
        /// </summary>
        private PropostaEmprestimo proposta;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The shared base layout supplies the header and the scroll container; this screen's
            // own content is inflated into that container below.
            SetContentView(Resource.Layout.activity_base);

            var bigFrame = FindViewById<NestedScrollView>(Resource.Id.bigFrame);
            var inflatedView = ((LayoutInflater) GetSystemService(LayoutInflaterService)).Inflate(Resource.Layout.content_detalhes_proposta_respondidas, null);

            bigFrame.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            bigFrame.AddView(inflatedView);

            loginHelper = new LoginHelper(this);

            // Obter o usuário
            if (savedInstanceState != null)
            {
                // Recupera o usuário do bundle
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    // A user saved by OnSaveInstanceState is first written back through
                    // LoginHelper, so the GetUsuario call below returns it after the process was
                    // recreated.
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }
            usuario = loginHelper.GetUsuario();

            // Without a user the screen cannot fill the header or call the server, so it opens the
            // start screen and returns before any view is wired.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            // Fecha essa tela
            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            var topBankLabel = FindViewById<TextView>(Resource.Id.topBankLabel);
            var loanParcelRate = FindViewById<TextView>(Resource.Id.loanParcelRate);
            var loanContractAmount = FindViewById<TextView>(Resource.Id.loanContractAmount);
            var loanDebtAmount = FindViewById<TextView>(Resource.Id.loanDebtAmount);
            var loanAmount = FindViewById<TextView>(Resource.Id.loanAmount);
            var loanPeriod = FindViewById<TextView>(Resource.Id.loanPeriod);
            var loanParcelAmount = FindViewById<TextView>(Resource.Id.loanParcelAmount);
            var loanRecivablesGuarantee = FindViewById<TextView>(Resource.Id.loanRecivablesGuarantee);
            var borrowerNameLabel = FindViewById<TextView>(Resource.Id.borrowerNameLabel);
            var borrowerCreditScoreAmount = FindViewById<TextView>(Resource.Id.borrowerCreditScoreAmount);
            var borrowerBusinessLabel = FindViewById<TextView>(Resource.Id.borrowerBusinessLabel);
            var borrowerBusinessPeriodLabel = FindViewById<TextView>(Resource.Id.borrowerBusinessPeriodLabel);
            var borrowerBusinessRevenueLabel = FindViewById<TextView>(Resource.Id.borrowerBusinessRevenueLabel);
            var borrowerBusinessActiveContractsLabel = FindViewById<TextView>(Resource.Id.borrowerBusinessActiveContractsLabel);

            var rejectBtn = FindViewById<Button>(Resource.Id.rejectBtn);
            var aproveBtn = FindViewById<Button>(Resource.Id.aproveBtn);
            var loader = FindViewById<ProgressBar>(Resource.Id.loader);

            // Evento de fechar a tela
            closeBtn.Click += (object e, EventArgs i) =>
            {
                // Animação
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                // Fecha essa tela
                Finish();
            };

            // Desserializa a proposta passada
            proposta = JsonConvert.DeserializeObject<PropostaEmprestimo>(Intent.GetStringExtra("proposalJson"));

            // Detalhes da proposta
            topBankLabel.Text = "Proposal #" + proposta.id_proposta.ToString().PadLeft(5, '0');
            // Singular only for exactly one: 1 gives "1 round", while 0 and 12 give "0 rounds" and
            // "12 rounds"; the borrower counts below follow the same rule.
            loanPeriod.Text = proposta.qtde_parcelas.ToString() + (proposta.qtde_parcelas == 1 ? " round" : " rounds");
            // The rate is shown as stored, with two decimals and no scaling: 2.5 becomes "2.50%",
            // with separators following the current culture.
            loanParcelRate.Text = (proposta.perc_taxa_parcela).ToString("N2") + "%";
            // All proposal amounts use the same ToMoney arguments so they format alike; the header
            // uses a different second argument.
            loanAmount.Text = MaskHelper.ToMoney(proposta.vr_credito, 10000, false, "$ ");
            loanDebtAmount.Text = MaskHelper.ToMoney(proposta.vr_total_taxa, 10000, false, "$ ");
            loanContractAmount.Text = MaskHelper.ToMoney(proposta.vr_total_contrato, 10000, false, "$ ");
            loanParcelAmount.Text = MaskHelper.ToMoney(proposta.vr_parcela, 10000, false, "$ ");
            // Only the value 1 counts as a guarantee; any other value shows "No" in red.
            loanRecivablesGuarantee.Text = proposta.garantia_recebiveis == 1 ? "Yes" : "No";
            loanRecivablesGuarantee.SetTextColor(proposta.garantia_recebiveis == 1 ? Color.Blue : Color.Red);
            
            borrowerNameLabel.Text = proposta.solicitante.nome_fantasia;
            borrowerCreditScoreAmount.Text = proposta.solicitante.score_credito.ToString() + " points";
            borrowerBusinessLabel.Text = proposta.solicitante.ramo_atividade;
            borrowerBusinessPeriodLabel.Text = proposta.solicitante.qtde_rodadas_atividade.ToString() + (proposta.solicitante.qtde_rodadas_atividade == 1 ? " round" : " rounds");
            borrowerBusinessRevenueLabel.Text = MaskHelper.ToMoney(proposta.solicitante.faturamento_rodada, 10000, false, "$ ");
            borrowerBusinessActiveContractsLabel.Text = proposta.solicitante.qtde_contratos_ativos.ToString() + (proposta.solicitante.qtde_contratos_ativos == 1 ? " contract" : " contracts");

            // Both action handlers hide the two buttons and show the loader before calling the
            // server, so the proposal cannot be sent twice while a request is pending. No path
            // shows the buttons again, because every outcome either closes the screen or offers a
            // retry.
            rejectBtn.Click += (object e, EventArgs i) =>
            {
                // Animação
                rejectBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                // Exibe o dialog de rejeição
                var fragment = new Fragments.RejectLoanFragment();
                fragment.Show(SupportFragmentManager, "performOperation");
                // The rejection dialog passes back the reason the user entered, which is sent as
                // motivo_rejeitado with aprovar false.
                fragment.OnConfirm = (motivo) =>
                {
                    fragment.Dismiss();

                    aproveBtn.Visibility = ViewStates.Gone;
                    rejectBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    asyncSetBankPropostaStatus(usuario.empresa.id_empresa, false, motivo);
                };
            };

            aproveBtn.Click += (object e, EventArgs i) =>
            {
                // Animação
                aproveBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                // Abre o dialog de confirmar operação, com nosso fragment
                var fragment = new Fragments.PerformOperationFragment(this, usuario, "Approve loan proposal", 1, proposta.vr_credito, usuario.empresa.dinheiro, "Business Balance", "Legal Person", "Cash");
                fragment.Show(SupportFragmentManager, "performOperation"); // 'performOperation' é uma tag, é como se fosse o ID dessa view, sendo possível recriá-la de outras activities
                fragment.OnConfirm += () =>
                {
                    // Fecha o fragment
                    fragment.Dismiss();

                    aproveBtn.Visibility = ViewStates.Gone;
                    rejectBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    // Approval sends no rejection reason, so motivo_rejeitado stays null.
                    asyncSetBankPropostaStatus(usuario.empresa.id_empresa, true);
                };
            };
        }

        /// <summary>
        /// Runs each time the screen comes to the foreground, so the header reflects the current
        /// user object. usuario is set here because finishing inside OnCreate skips OnStart.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            var headerCashTurns = FindViewById<TextView>(Resource.Id.headerCashTurns);
            var headerCompanyTurns = FindViewById<TextView>(Resource.Id.headerCompanyTurns);
            var headerCompanyCash = FindViewById<TextView>(Resource.Id.headerCompanyCash);
            var headerCompanyCashLabel = FindViewById<TextView>(Resource.Id.headerCompanyCashLabel); // Esse campo exibe o nome do local do dinheiro (bee bursa, caixa, etc...)

            headerCashTurns.Text = usuario.rodada.ToString();
            headerCompanyTurns.Text = usuario.personagem.turnos.ToString();
            headerCompanyCash.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            headerCompanyCashLabel.Text = "Business $";
        }

        /// <summary>
        /// Sends the decision and reacts to the server's retorno code. The work runs inside
        /// Task.Run and blocks on the API call's Result there, keeping the network wait off the
        /// main thread. That worker thread cannot touch views, so each branch posts its UI work
        /// through Application.SynchronizationContext. Being async void, callers cannot await it or
        /// observe its exceptions.
        /// </summary>
        public async void asyncSetBankPropostaStatus(int id_empresa, bool aprovar, string motivo_rejeitado = null)
        {
            // Cria um novo thread
            await Task.Run(() =>
            {
                // Chama a api
                var api = new BankApi(new GameApi());
                // proposta.id_proposta identifies which proposal is answered; the company id comes
                // from the caller.
                var _response = api.SetBankPropostaStatus(usuario, loginHelper, id_empresa, proposta.id_proposta, aprovar, motivo_rejeitado).Result;

                // Caso a tela tenha sido fechada nada acontece
                if (!IsFinishing)
                {
                    // Only reached when the screen was not finishing as the reply arrived;
                    // otherwise the reply is dropped with no UI change.
                    try
                    {
                        // Desserializa o response
                        var response = JsonConvert.DeserializeAnonymousType(_response, new { retorno = "", dinheiro = 0.0, turnos = 0 });
                        if (response.retorno == "unauthorized")
                        {
                            // Solicitação não autorizada, remove o usuário logado e volta para a tela de login
                            Application.SynchronizationContext.Post(e =>
                            {
                                // The stored user is cleared before login opens. OnActivityResult
                                // closes this screen if login comes back canceled.
                                loginHelper.ClearUsuario();

                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "dinheiro-insuficiente")
                        {
                            // O jogador não tem saldo para essa operação
                            Application.SynchronizationContext.Post(e =>
                            {
                                var alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                // Non-cancelable with a single button, so the only way out is to
                                // close the screen without setting a result.
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough money.");
                                alert.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            // O jogador não tem turnos pra essa operação
                            Application.SynchronizationContext.Post(e =>
                            {
                                var alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough turns.");
                                alert.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // The server's new turn count and cash replace the local values and
                            // are saved through LoginHelper before the screen closes.
                            Application.SynchronizationContext.Post(e =>
                            {
                                // Atualiza a quantidade de turnos
                                usuario.personagem.turnos = response.turnos;

                                // Atualiza o caixa
                                usuario.empresa.dinheiro = response.dinheiro;

                                // Atualiza o usuario salvo
                                loginHelper.SetUsuario(usuario, true);

                                // Tudo certo, exibe a mensagem de sucesso
                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                // Retorna para a tela anterior
                                SetResult(Result.Ok);
                                // Result.Ok, set just above, tells the calling screen that the
                                // proposal was answered.
                                Finish();
                            }, null);
                        }
                        else
                        {
                            // Nunca deve chegar aqui, mas caso ocorra uma exception apropriada é lançada
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Problema no formato da resposta (falha na comunicação)
                        Application.SynchronizationContext.Post(e =>
                        {
                            // Both a reply that cannot be parsed and an unknown retorno code land
                            // here. Try again repeats the call with the same arguments while the
                            // loader stays visible; Cancel closes the screen.
                            var alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                asyncSetBankPropostaStatus(id_empresa, aprovar, motivo_rejeitado);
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

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Cria a chamada normal, fazendo as chamadas do pai
            base.OnSaveInstanceState(outState);

            // Salva os dados extras que precisamos manter (no caso, nosso objeto serializado)
            if (usuario != null)
            {
                // Read back in OnCreate under the same key.
                var savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Canceled has the value 0: if login returns canceled, this screen closes instead of
            // staying open with the stored user cleared. Any other outcome leaves it open.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && (int)resultCode == 0)
            {
                Finish();
            }
        }
    }
}
