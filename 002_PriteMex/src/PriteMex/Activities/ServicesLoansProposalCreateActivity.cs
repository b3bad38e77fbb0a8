/*
 * Lets the user shape a loan proposal from one credit-line offer and submit it. The offer arrives
 * as JSON in the "offerJson" intent extra, and the receivables amounts arrive as double extras.
 * Two sliders set the amount and the number of rounds. Each time a finger lifts,
 * UpdatePreviewValues recomputes fee, total and installment, and stores the total in
 * totalContractValue, which the guarantee checks and the guarantee dialog read. Checking the
 * receivables-guarantee box opens a confirmation fragment, and skipGuaranteeCheckedEvent keeps
 * that confirm from reopening it. Submitting runs through a confirmation fragment and then an API
 * call on a pool thread. Its reply is handled on the main thread and, on success, leads to
 * ServicesActivity.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PriteMex.Activities;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using Google.Android.Material.Slider;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "ServicesLoansProposalCreateActivity")]
    public class ServicesLoansProposalCreateActivity : AppCompatActivity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;
        /// <summary>
        /// Filled in OnCreate from the "offerJson" extra. The display, the slider limits, the fee
        /// math and the guarantee rule all read from it.
        /// </summary>
        private LinhaCreditoEmprestimo oferta;

        // DOM
        private TextView totalFeePercentText;
        private TextView totalFeeValueText;
        private TextView totalContractValueText;
        private TextView installmentValueText;
        private CheckBox receivablesGuaranteeCheck;
        /// <summary>
        /// Set to true just before code checks the box after the user confirms the guarantee, so
        /// the CheckedChange handler does not open the fragment again. The handler resets it to
        /// false on every run.
        /// </summary>
        private bool skipGuaranteeCheckedEvent = false;
        /// <summary>
        /// Written only by UpdatePreviewValues. It holds the credit plus the total fee of the
        /// current slider choice, and the guarantee checks and the guarantee fragment compare it
        /// with the available receivables.
        /// </summary>
        private double totalContractValue;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.services_loans_proposal_create_activity);

            NestedScrollView activityView = FindViewById<NestedScrollView>(Resource.Id.services_loan_proposal_create_content);
            var layoutInflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            // The form is inflated on its own and added into the scroll view of the activity
            // layout; the FindViewById calls below only find its views after AddView.
            View contentView = layoutInflater.Inflate(Resource.Layout.services_loans_proposal_create_layout, null);

            activityView.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            activityView.AddView(contentView);

            loginHelper = new LoginHelper(this);

            // Restore state
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");

                if (savedUsuario is not null)
                {
                    // Restored before GetUsuario below, so a recreated activity keeps its user
                    // instead of falling back to MainActivity.
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            // Validate logged in state
            usuario = loginHelper.GetUsuario();

            if (usuario is null)
            {
                // With no user, control goes to MainActivity, and the return skips all view and
                // offer setup.
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            // components
            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.services_loans_proposal_create_close);

            TextView productNameText = FindViewById<TextView>(Resource.Id.account_card_name);
            TextView termRangeText = FindViewById<TextView>(Resource.Id.services_loans_proposal_create_product_name);
            TextView percentFeeText = FindViewById<TextView>(Resource.Id.services_loans_proposal_create_fee_percent);
            TextView currencyRangeText = FindViewById<TextView>(Resource.Id.services_loans_proposal_create_currency_range);
            ImageView bankAvatarImage = FindViewById<ImageView>(Resource.Id.services_loans_proposal_create_bank_avatar);
            TextView bankNameText = FindViewById<TextView>(Resource.Id.services_loans_proposal_create_bank_name);
            TextView minCreditText = FindViewById<TextView>(Resource.Id.services_loans_proposal_create_min_credit);
            TextView maxCreditText = FindViewById<TextView>(Resource.Id.services_loans_proposal_create_max_credit);
            TextView minTermText = FindViewById<TextView>(Resource.Id.services_loans_proposal_create_min_term);
            TextView maxTermText = FindViewById<TextView>(Resource.Id.services_loans_proposal_create_max_term);
            totalFeePercentText = FindViewById<TextView>(Resource.Id.services_loans_proposal_create_total_fee_percent);
            totalFeeValueText = FindViewById<TextView>(Resource.Id.services_loans_proposal_create_total_fee_value);
            totalContractValueText = FindViewById<TextView>(Resource.Id.services_loans_proposal_create_total_contract_value);
            installmentValueText = FindViewById<TextView>(Resource.Id.services_loans_proposal_create_installment_value);
            Slider creditValueSlider = FindViewById<Slider>(Resource.Id.services_loans_proposal_create_credit_value);
            Slider termSlider = FindViewById<Slider>(Resource.Id.services_loans_proposal_create_term);
            receivablesGuaranteeCheck = FindViewById<CheckBox>(Resource.Id.services_loans_proposal_create_guarantee_receivables);
            Button confirmBtn = FindViewById<Button>(Resource.Id.services_loans_proposal_create_confirm);
            ProgressBar loader = FindViewById<ProgressBar>(Resource.Id.services_loans_proposal_create_loader);

            // The "offerJson" extra is required; every line after this one reads oferta.
            oferta = JsonConvert.DeserializeObject<LinhaCreditoEmprestimo>(Intent.GetStringExtra("offerJson"));

            // show data
            productNameText.Text = oferta.dproduto;
            percentFeeText.Text = oferta.perc_taxa_parcela.ToString("N2") + "%";
            termRangeText.Text = oferta.min_qtde_parcelas.ToString() + " to " + oferta.max_qtde_parcelas.ToString() + " rounds";
            // Both ends of the credit range use the same MaskHelper.ToMoney arguments as the other
            // money fields of this form.
            currencyRangeText.Text = MaskHelper.ToMoney(oferta.min_vr_credito, 10000, false, "$ ") + " to " + MaskHelper.ToMoney(oferta.max_vr_credito, 10000, false, "$ ");
            bankNameText.Text = oferta.dbanco;

            // The avatar address ends with the first two letters of the bank name in lower case,
            // so dbanco needs at least two characters or Substring throws.
            Glide.With(this).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + oferta.dbanco.ToLower().Substring(0, 2) + ".png?ssl=1")
                .Transform(new RoundedCorners(12)).Into(bankAvatarImage);
            minCreditText.Text = MaskHelper.ToMoney(oferta.min_vr_credito, 10000, false, "$ ");
            maxCreditText.Text = MaskHelper.ToMoney(oferta.max_vr_credito, 10000, false, "$ ");
            minTermText.Text = oferta.min_qtde_parcelas.ToString() + " round(s)";
            maxTermText.Text = oferta.max_qtde_parcelas.ToString() + " round(s)";

            // amount slider configs
            creditValueSlider.ValueFrom = (float)oferta.min_vr_credito;
            creditValueSlider.ValueTo = (float)oferta.max_vr_credito;
            creditValueSlider.Value = (float)oferta.min_vr_credito;

            // term slider configs
            termSlider.ValueFrom = (float)oferta.min_qtde_parcelas;
            termSlider.ValueTo = (float)oferta.max_qtde_parcelas;
            termSlider.Value = (float)oferta.min_qtde_parcelas;

            // Fills the preview texts and totalContractValue before any touch, since the Touch
            // handlers only recompute when a finger lifts.
            UpdatePreviewValues(creditValueSlider.Value, (int)termSlider.Value, oferta.perc_taxa_parcela);

            // events
            creditValueSlider.Touch += (s, e) =>
            {
                // change event remakes the thumb to its original state and changes its color, to mitigate effects, use the Touch event instead
                if (e.Event.Action == MotionEventActions.Up)
                {
                    UpdatePreviewValues(creditValueSlider.Value, (int)termSlider.Value, oferta.perc_taxa_parcela);

                    // uncheck guarantee if new value is higher than available
                    if (receivablesGuaranteeCheck.Checked && totalContractValue > Intent.GetDoubleExtra("vr_disponivel", 0))
                    {
                        receivablesGuaranteeCheck.Checked = false;
                        ShowReceivablesGuaranteeFragment();
                    }
                }

                // Leaving Handled false lets the slider still process the touch itself, so the
                // thumb keeps moving.
                e.Handled = false;
            };

            termSlider.Touch += (s, e) =>
            {
                // change event remakes the thumb to its original state and changes its color, to mitigate effects, use the Touch event instead
                if (e.Event.Action == MotionEventActions.Up)
                {
                    // Only the preview changes here. A longer term raises the total through the
                    // fee, but this handler does not check the guarantee.
                    UpdatePreviewValues(creditValueSlider.Value, (int)termSlider.Value, oferta.perc_taxa_parcela);
                }

                e.Handled = false;
            };

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            receivablesGuaranteeCheck.CheckedChange += (s, e) =>
            {
                // When the user checks the box, the fragment opens and the box is cleared again,
                // which fires this handler once more with IsChecked false. The box only stays
                // checked through the fragment's confirm, which sets skipGuaranteeCheckedEvent
                // first.
                if (e.IsChecked && !skipGuaranteeCheckedEvent)
                {
                    ShowReceivablesGuaranteeFragment();
                    ((CheckBox)s).Checked = false;
                }

                toggleRecebiveisTextColor();
                skipGuaranteeCheckedEvent = false;
            };

            // Sets the first colour; after that the CheckedChange handler keeps it in step.
            toggleRecebiveisTextColor();

            confirmBtn.Click += (e, i) =>
            {
                // An offer with garantia_recebiveis 1 cannot be submitted without the guarantee
                // box; the warning only closes itself and leaves the form as it is.
                if (oferta.garantia_recebiveis == 1 && !receivablesGuaranteeCheck.Checked)
                {
                    AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetCancelable(false);
                    alert.SetMessage("This credit line requires guarantee.");
                    alert.SetNegativeButton("OK", (sender, s) => { return; });
                    alert.Show();
                }
                else
                {
                    confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                    var fragment = new PerformOperationFragment(this, usuario, "Submit loan proposal", 1);
                    fragment.Show(SupportFragmentManager, "performOperation");

                    // The API call is made only after the operation fragment confirms. The confirm
                    // button is hidden and the loader shown, so the proposal cannot be sent twice
                    // while the call runs.
                    fragment.OnConfirm += () =>
                    {
                        fragment.Dismiss();

                        // turn on loader
                        confirmBtn.Visibility = ViewStates.Gone;
                        loader.Visibility = ViewStates.Visible;

                        // create loan proposal
                        asyncCriarPropostaEmprestimo(usuario.empresa.id_empresa, oferta.id_produto_financeiro, creditValueSlider.Value, (int)termSlider.Value, receivablesGuaranteeCheck.Checked);
                    };
                }
            };
        }

        /// <summary>
        /// Red marks a guarantee that the offer requires but is not yet checked; black covers every
        /// other case.
        /// </summary>
        public void toggleRecebiveisTextColor()
        {
            if (oferta.garantia_recebiveis == 1 && !receivablesGuaranteeCheck.Checked)
            {
                receivablesGuaranteeCheck.SetTextColor(Color.Red);
            }
            else
            {
                receivablesGuaranteeCheck.SetTextColor(Color.Black);
            }
        }

        /// <summary>
        /// The fragment gets the "contas_a_receber", "vr_comprometido" and "vr_disponivel" extras
        /// (0 when absent) and the current totalContractValue. Confirming sets the skip flag before
        /// checking the box.
        /// </summary>
        public void ShowReceivablesGuaranteeFragment()
        {
            var fragment = new LoanProposalReceivablesGuaranteeFragment(Intent.GetDoubleExtra("contas_a_receber", 0), Intent.GetDoubleExtra("vr_comprometido", 0), Intent.GetDoubleExtra("vr_disponivel", 0), totalContractValue);
            fragment.Show(SupportFragmentManager, "receivablesGuarantee");

            fragment.OnConfirm += () =>
            {
                fragment.Dismiss();

                // enable guarantee and do not repeat change event
                skipGuaranteeCheckedEvent = true;

                receivablesGuaranteeCheck.Checked = true;
            };
        }

        /// <summary>
        /// Simple interest on the credit, with no compounding: credit 1000, term 10 and fee 2.5
        /// give a total fee of 25%, a fee value of 250, a contract total of 1250 and an installment
        /// of 125.
        /// </summary>
        public void UpdatePreviewValues(float creditValue, int term, double feeValue)
        {
            // calc total fee percent
            double totalFeePercent = feeValue * term;

            // calc total fee value
            double totalFeeValue = creditValue * (totalFeePercent / 100);

            // calc total contract value
            totalContractValue = creditValue + totalFeeValue;

            // calc installment value
            double installmentValue = totalContractValue / term;

            // show values
            totalFeePercentText.Text = totalFeePercent.ToString("N2") + "%";
            totalFeeValueText.Text = MaskHelper.ToMoney(totalFeeValue, 10000, false, "$ ");
            totalContractValueText.Text = MaskHelper.ToMoney(totalContractValue, 10000, false, "$ ");
            installmentValueText.Text = MaskHelper.ToMoney(installmentValue, 10000, false, "$ ");
        }

        /// <summary>
        /// The account card is filled on every start, so it shows the turns saved by an earlier
        /// successful proposal. It depends on usuario and its personagem and empresa being set.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView currentRoundText = FindViewById<TextView>(Resource.Id.account_card_current_round);
            TextView turnsText = FindViewById<TextView>(Resource.Id.account_card_turns);
            TextView walletValueText = FindViewById<TextView>(Resource.Id.account_card_wallet_value);
            TextView receivablesText = FindViewById<TextView>(Resource.Id.account_card_receivables);

            currentRoundText.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            walletValueText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            receivablesText.Text = "Business $";
        }

        /// <summary>
        /// Sends the proposal on a pool thread and waits on .Result there, not on the UI thread.
        /// Each reply is posted to the main thread, and nothing happens once the activity is
        /// finishing.
        /// </summary>
        public async void asyncCriarPropostaEmprestimo(int id_empresa, int id_produto_financeiro, float vr_credito, int qtde_rodadas, bool garantia_recebiveis)
        {
            await Task.Run(() =>
            {
                var gameApi = new GameApi();
                string json = gameApi.CriarPropostaEmprestimo(usuario, loginHelper, id_empresa, id_produto_financeiro, vr_credito, qtde_rodadas, garantia_recebiveis).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        var anonTypeResponse = new { retorno = "", turnos = 0 };
                        var response = JsonConvert.DeserializeAnonymousType(json, anonTypeResponse);

                        if (response.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post(e =>
                            {
                                loginHelper.ClearUsuario();
                                // Clears the stored user and opens MainActivity for a result.
                                // OnActivityResult closes the screen only if that re-login is
                                // cancelled.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            // Too few turns and too few receivables each show a dialog whose only
                            // button closes the activity. The proposal is not retried.
                            Android.App.Application.SynchronizationContext.Post(e =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough turns.");
                                alert.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "recebiveis-insuficientes")
                        {
                            Android.App.Application.SynchronizationContext.Post(e =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough receivables for the selected guarantee.");
                                alert.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post(e =>
                             {
                                 // update character's turns
                                 usuario.personagem.turnos = response.turnos;
                                 loginHelper.SetUsuario(usuario, true);

                                 Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                 // redirect to loans
                                 var intent = new Intent(this, typeof(ServicesActivity));
                                 // ClearTop brings back an existing ServicesActivity and closes
                                 // the activities above it, this one included.
                                 intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                                 this.StartActivity(intent);
                             }, null);
                        }
                        else
                        {
                            // Thrown inside the try so that an unknown retorno leads to the same
                            // retry dialog as a network or parse error.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        Android.App.Application.SynchronizationContext.Post(e =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            // "Try again" sends the same proposal values again, and "Cancel"
                            // closes the activity.
                            alert.SetPositiveButton("Try again", (sender, e) => { asyncCriarPropostaEmprestimo(id_empresa, id_produto_financeiro, vr_credito, qtde_rodadas, garantia_recebiveis); });
                            alert.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario is not null)
            {
                // Save usuario
                var usuarioJson = JsonConvert.SerializeObject(usuario);
                // Read back at the start of OnCreate under the same "savedUsuario" key.
                outState.PutString("savedUsuario", usuarioJson);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only a cancelled re-login closes the screen. Any other result leaves the form open,
            // and nothing is resubmitted on its own.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Canceled)
            {
                Finish();
            }
        }
    }
}
