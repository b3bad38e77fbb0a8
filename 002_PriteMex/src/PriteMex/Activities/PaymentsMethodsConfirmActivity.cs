/*
 * Shows a single payment-method offer received as JSON and lets the user pick an installment count
 * and a fee percent with two sliders. After the user confirms in a PerformOperationFragment, it
 * sends a hire request on a background thread. The signed-in user is restored from saved state or
 * LoginHelper; without one, the screen redirects to MainActivity. The response is handled back on
 * the main thread through Application.SynchronizationContext.Post: "ok" stores the returned turn
 * count and finishes with Result.Ok, and "unauthorized" clears the login and starts MainActivity
 * for a re-login.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.Slider;
using Newtonsoft.Json;
using Color = Android.Graphics.Color;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    /// <summary>
    /// AdjustPan makes the window pan instead of resize when the soft keyboard opens.
    /// </summary>
    [Activity(Label = "PaymentsMethodsConfirmActivity", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class PaymentsMethodsConfirmActivity : AppCompatActivity
    {
        /// <summary>
        /// Set in OnCreate and then read by OnStart, the confirm handler and the hire call.
        /// </summary>
        private LoginHelper loginHelper;
        private Usuario usuario;
        /// <summary>
        /// The offer being hired, deserialized once from the "offerJson" extra that the offers
        /// screen writes.
        /// </summary>
        private LinhaCreditoFormaPagto oferta;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.payments_methods_confirm);

            NestedScrollView layPeriodStats = FindViewById<NestedScrollView>(Resource.Id.layPeriodStats);
            // The layout is inflated with no parent and then added to the scroll view, so once
            // attached its views can be found through the activity's FindViewById.
            View view = ((LayoutInflater)GetSystemService(LayoutInflaterService)).Inflate(Resource.Layout.layout_dashboard_no_banner_payments_methods_confirm, null);
            layPeriodStats.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            layPeriodStats.AddView(view);

            loginHelper = new LoginHelper(this);

            // The saved snapshot is pushed into LoginHelper before GetUsuario runs, so a recreated
            // activity reads the user written by OnSaveInstanceState.
            if (savedInstanceState != null)
            {
                string savedUsuarioJson = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJson != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), true);
                }
            }

            usuario = loginHelper.GetUsuario();
            // When Finish is called inside OnCreate, the activity is destroyed without OnStart
            // running, and the return keeps the remaining setup from dereferencing a null user.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            oferta = JsonConvert.DeserializeObject<LinhaCreditoFormaPagto>(Intent.GetStringExtra("offerJson"));

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);

            TextView txtCodigo = FindViewById<TextView>(Resource.Id.txtCodigo);
            TextView txtMaxInstallments = FindViewById<TextView>(Resource.Id.txtMaxInstallments);
            TextView txtPerc = FindViewById<TextView>(Resource.Id.txtPerc);

            TextView txtDBanco = FindViewById<TextView>(Resource.Id.txtDBanco);
            ImageView imgBanco = FindViewById<ImageView>(Resource.Id.imgBanco);
            TextView txtDBancoFirst = FindViewById<TextView>(Resource.Id.txtDBancoFirst);

            TextView installmentsAvisoTurno = FindViewById<TextView>(Resource.Id.installmentsAvisoTurno);
            LinearLayout layInstallments = FindViewById<LinearLayout>(Resource.Id.layInstallments);

            TextView installmentMin = FindViewById<TextView>(Resource.Id.installmentMin);
            TextView installmentMax = FindViewById<TextView>(Resource.Id.installmentMax);

            Slider installmentSlider = FindViewById<Slider>(Resource.Id.installmentSlider);
            Slider feePercentSlider = FindViewById<Slider>(Resource.Id.feePercentSlider);

            Button confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            ProgressBar loader = FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // Pads the id to five digits, so 42 becomes "Line #00042"; ids longer than five digits
            // are left as they are.
            txtCodigo.Text = "Line #" + oferta.id_produto_financeiro.ToString().PadLeft(5, '0');
            // Formats with two decimals in the current culture, so 1.5 becomes "1.50%".
            txtPerc.Text = oferta.perc_taxa_parcela.ToString("N2") + "%";
            // A maximum of 1 shows "In cash" and 12 shows "Up to 12 rounds".
            txtMaxInstallments.Text = oferta.max_qtde_parcelas == 1 ? "In cash" : "Up to " + oferta.max_qtde_parcelas + " rounds";
            txtDBanco.Text = oferta.dbanco;

            // The logo image is picked by the first two letters of the lowercased bank name, and
            // its corners are rounded by 12 pixels.
            Glide.With(this)
                .Load("https://i0.wp.com/cdn.auth0.com/avatars/" + oferta.dbanco.ToLower().Substring(0, 2) + ".png?ssl=1")
                .Transform(new RoundedCorners(12))
                .Into(imgBanco);

            // Single-installment offers hide the slider block and pin the slider at 1, so the
            // confirm handler sends 1 installment.
            if (oferta.max_qtde_parcelas <= 1)
            {
                installmentsAvisoTurno.Visibility = ViewStates.Visible;
                layInstallments.Visibility = ViewStates.Gone;
                installmentSlider.Value = 1;
            }
            else
            {
                installmentsAvisoTurno.Visibility = ViewStates.Gone;

                installmentMin.Text = oferta.min_qtde_parcelas + " rounds";
                installmentMax.Text = oferta.max_qtde_parcelas + " rounds";

                // Limits the slider to the offer's range and starts it at the minimum, so min 2
                // and max 12 give a 2 to 12 slider starting at 2.
                installmentSlider.ValueFrom = oferta.min_qtde_parcelas;
                installmentSlider.ValueTo = oferta.max_qtde_parcelas;
                installmentSlider.Value = oferta.min_qtde_parcelas;
            }

            // The slider values are read only when the fragment confirms, not when the button is
            // tapped. On confirm the button is swapped for the loader so the request cannot be
            // sent twice, and a float of 5.0 is cast to 5 installments.
            confirmBtn.Click += (object e, EventArgs i) =>
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                var fragment = new PerformOperationFragment(this, usuario, "Hire payment method", 1, 0);
                fragment.Show(SupportFragmentManager, "performOperation");

                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();

                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    asyncContratarFormaPagto(usuario.empresa.id_empresa, oferta.id_produto_financeiro, (int)installmentSlider.Value, feePercentSlider.Value);
                };
            };
        }

        /// <summary>
        /// Refills the header from the in-memory user each time the activity becomes visible.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView txtRodada = FindViewById<TextView>(Resource.Id.txtRodada);
            TextView txtQtdeTurnos = FindViewById<TextView>(Resource.Id.txtQtdeTurnos);
            TextView txtCaixaBalance = FindViewById<TextView>(Resource.Id.txtCaixaBalance);
            TextView txtBusinessType = FindViewById<TextView>(Resource.Id.txtBusinessType);

            txtRodada.Text = "" + usuario.rodada;
            txtQtdeTurnos.Text = "" + usuario.personagem.turnos;

            txtCaixaBalance.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            txtBusinessType.Text = "Business $";
        }

        /// <summary>
        /// The method is async void, so callers cannot await it. The blocking .Result runs on a
        /// thread-pool worker, not the UI thread. If the activity is already finishing, the
        /// response is dropped, and every UI change is posted to the main thread.
        /// </summary>
        public async void asyncContratarFormaPagto(int id_empresa, int id_produto_financeiro, int qtde_parcelas, float perc_juros_parcela)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                GameApi api = new GameApi();
                string contratarResponse = api.ContratarFormaPagto(usuario, loginHelper, id_empresa, id_produto_financeiro, qtde_parcelas, perc_juros_parcela).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        // The anonymous object only gives DeserializeAnonymousType its shape. A
                        // response without "retorno" yields null, which falls to the final else
                        // and ends in the catch dialog.
                        var response = new { retorno = "", turnos = 0 };
                        response = JsonConvert.DeserializeAnonymousType(contratarResponse, response);

                        if (response.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();

                                // The login screen is started for a result; OnActivityResult
                                // closes this screen if that login is cancelled.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            // The only button on this non-cancelable dialog closes the screen.
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                                alertDialog.SetTitle("Warning!");
                                alertDialog.SetCancelable(false);
                                alertDialog.SetMessage("You don't have enough turns.");
                                alertDialog.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    Finish();
                                });
                                alertDialog.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                // The server's turn count replaces the local one and is persisted
                                // before Result.Ok is returned. The offers screen then closes
                                // itself on that result.
                                usuario.personagem.turnos = response.turnos;
                                loginHelper.SetUsuario(usuario, true);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                SetResult(Result.Ok);
                                Finish();
                            }, null);
                        }
                        else
                        {
                            // Throwing here sends unknown codes into the same dialog as parse
                            // failures.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // "Try again" repeats the call with the same installment and fee values
                        // captured at confirm time, while the loader stays visible.
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                            alertDialog.SetTitle("Warning!");
                            alertDialog.SetCancelable(false);
                            alertDialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alertDialog.SetPositiveButton("Try again", (sender, e) =>
                            {
                                asyncContratarFormaPagto(id_empresa, id_produto_financeiro, qtde_parcelas, perc_juros_parcela);
                            });
                            alertDialog.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            alertDialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Writes the key that OnCreate reads back when the activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                string usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }

        /// <summary>
        /// Only a cancelled re-login is acted on, and it closes this screen.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                if (resultCode == Result.Canceled)
                {
                    Finish();
                }
            }
        }
    }
}
