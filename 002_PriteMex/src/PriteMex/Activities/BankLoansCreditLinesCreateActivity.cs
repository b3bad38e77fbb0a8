/*
 * Collects the settings for a new bank credit line, asks for confirmation through a fragment, then
 * sends the request and reacts to the server's reply code. OnCreate gets the user from
 * LoginHelper, or from the JSON copy that OnSaveInstanceState wrote under "savedUsuario", and
 * sends the user to MainActivity if there is none. The confirm handler checks the name and opens
 * PerformOperationFragment, and only that fragment's OnConfirm starts
 * asyncCriarLinhaCreditoEmprestimo. That method does the network call on a thread-pool thread and
 * posts every UI change back through Application.SynchronizationContext. An "unauthorized" reply
 * starts MainActivity for RESULT_RELOGIN, and OnActivityResult closes this screen if that relogin
 * is canceled.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.Slider;
using Newtonsoft.Json;
using Org.Json;
using System;
using System.Threading.Tasks;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "BankLoansCreditLinesCreateActivity", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class BankLoansCreditLinesCreateActivity : AppCompatActivity
    {
        /// <summary>
        /// Holds the stored session and is read, cleared and rewritten by OnCreate and by the reply
        /// handlers.
        /// </summary>
        private LoginHelper loginHelper;
        /// <summary>
        /// Cached user shared by OnStart, the click handlers and the request method, which updates
        /// its turn count on success.
        /// </summary>
        private Usuario usuario;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The shared AppScreen layout supplies the header and a scroll container, and the
            // screen's own layout is inflated into that container.
            SetContentView(Resource.Layout.AppScreen);

            var containerView = FindViewById<NestedScrollView>(Resource.Id.container_view);

            var contentViewInflated = View.Inflate(this, Resource.Layout.BankLoansCreditLinesCreate, null);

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

            // Without a user the screen cannot work, so it opens MainActivity and finishes, and
            // the return skips all view wiring below.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            var lineNameEdt = FindViewById<TextView>(Resource.Id.lineNameEdt);
            var creditValueSlider = FindViewById<RangeSlider>(Resource.Id.creditValueSlider);
            var termSlider = FindViewById<RangeSlider>(Resource.Id.termSlider);
            var feePercentSlider = FindViewById<Slider>(Resource.Id.feePercentSlider);
            var requireGuaranteeCheck = FindViewById<CheckBox>(Resource.Id.requireGuaranteeCheck);
            var confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            var loader = FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += (object e, EventArgs i) =>
            {
                // Short fade from full opacity to 0.8 as tap feedback.
                closeBtn.StartAnimation(new AlphaAnimation(1, (float)0.8));
                Finish();
            };

            confirmBtn.Click += (object e, EventArgs i) =>
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1, (float)0.8));

                // Checks the trimmed length, so " ab " becomes "ab" (2 characters) and shows the
                // warning. The OK button moves focus back to the field, and the return sends no
                // request.
                if (lineNameEdt.Text.Trim().Length < 3)
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetCancelable(false);
                    alert.SetMessage("Enter a name for your credit line with at least 3 characters.");
                    alert.SetNegativeButton("OK", (sender, s) => { lineNameEdt.RequestFocus(); });
                    alert.Show();
                    return;
                }

                // The request is sent only after the user confirms in this fragment, not on the
                // button tap itself.
                PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Create credit line", 1, 0, null, null, null, null);
                fragment.Show(SupportFragmentManager, "performOperation");
                // Dismisses the fragment and swaps the button for the loader before the call
                // starts. The loader stays visible through the retry dialog.
                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    // Each RangeSlider has two thumbs: Values[0] is the lower bound and Values[1]
                    // the upper. For example, credit thumbs at 1000 and 5000 send min 1000 and max
                    // 5000. The values are Java numbers, so they are converted with FloatValue and
                    // IntValue. The fee slider has one thumb, read through Value.
                    asyncCriarLinhaCreditoEmprestimo(usuario.empresa.id_empresa, lineNameEdt.Text.Trim(), creditValueSlider.Values[0].FloatValue(), creditValueSlider.Values[1].FloatValue(), termSlider.Values[0].IntValue(), termSlider.Values[1].IntValue(), feePercentSlider.Value, requireGuaranteeCheck.Checked);
                };
            };
        }

        /// <summary>
        /// Refreshes the header (round, turns, business money) from the cached user every time the
        /// screen becomes visible, including after a relogin returns.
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

        /*
         * Functions
         */

        public async void asyncCriarLinhaCreditoEmprestimo(int id_empresa, string nome_linha, float min_vr_credito, float max_vr_credito, int min_qtde_parcelas, int max_qtde_parcelas, float perc_taxa_parcela, bool exige_garantia)
        {
            // All of the work runs inside Task.Run, so the blocking .Result wait happens off the
            // UI thread. Because the method is async void, callers, including the retry button, do
            // not wait for it.
            await Task.Run(() =>
            {
                BankApi bankApi = new BankApi(new GameApi());
                
                string responseJson = bankApi.criarLinhaCreditoEmprestimo(usuario, loginHelper, id_empresa, nome_linha, min_vr_credito, max_vr_credito, min_qtde_parcelas, max_qtde_parcelas, perc_taxa_parcela, exige_garantia).Result;

                // Replies that arrive after the screen has started closing are ignored.
                if (!IsFinishing)
                {
                    try
                    {
                        // Anonymous template for DeserializeAnonymousType. Fields missing from the
                        // reply keep the defaults shown: "", 0 and false.
                        var anonymousResponse = new { retorno = "", turnos = 0, erro_aposentado = false };
                        var response = JsonConvert.DeserializeAnonymousType(responseJson, anonymousResponse);

                        // Clears the stored user and opens MainActivity for RESULT_RELOGIN, whose
                        // outcome OnActivityResult handles.
                        if (response.retorno == "unauthorized")
                        {
                            // This code runs on a thread-pool thread, so dialogs, toasts and
                            // activity calls are posted to the UI thread.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "max-linhas-credito")
                        {
                            // Limit reached: a non-cancelable alert whose only button closes the
                            // screen without setting a result.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You have reached the maximum number of lines of credit. Change or Remove another line of credit.");
                                alert.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            // Not enough turns: handled the same way, with an alert that closes
                            // the screen.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough turns.");
                                alert.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // An "ok" reply can still carry the retired-character flag. In that
                            // case the turn count is not updated and nothing is saved.
                            if (response.erro_aposentado)
                            {
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                    alert.SetTitle("Warning!");
                                    alert.SetCancelable(false);
                                    alert.SetMessage("Your character is retired and cannot create credit lines for players.");
                                    alert.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                                    alert.Show();
                                }, null);
                            }
                            else
                            {
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    // The server returns the new turn count. It is written into
                                    // the cached user and persisted, and Result.Ok tells the
                                    // calling screen that a line was created.
                                    usuario.personagem.turnos = response.turnos;
                                    loginHelper.SetUsuario(usuario, true);
                                    Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                    SetResult(Result.Ok);
                                    Finish();
                                }, null);
                            }
                        }
                        else
                        {
                            // Any reply code not handled above is turned into an exception, so it
                            // ends in the same retry dialog as a JSON parse failure.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            // Try again repeats the request with the same captured arguments, and
                            // Cancel closes the screen.
                            alert.SetPositiveButton("Try again", (sender, e) => { asyncCriarLinhaCreditoEmprestimo(id_empresa, nome_linha, min_vr_credito, max_vr_credito, min_qtde_parcelas, max_qtde_parcelas, perc_taxa_parcela, exige_garantia); });
                            alert.SetNegativeButton("Cancel", (sender, e) => { Finish(); });
                            alert.Show();
                        }, null);
                    }
                }
            });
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

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only a canceled relogin closes this screen. Every other result is ignored.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Canceled)
            {
                Finish();
            }
        }
    }
}
