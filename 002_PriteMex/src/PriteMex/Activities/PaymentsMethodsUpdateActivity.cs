/*
 * Shows one payment-method offer, passed in as JSON, and lets the logged-in user change its
 * installment count and fee or cancel it. OnCreate restores or loads the user, fills the form from
 * the offer, and wires the confirm and cancel buttons. Each button opens a
 * PerformOperationFragment, and only its OnConfirm starts asyncAtualizarFormaPagto or
 * asyncCancelFormaPagto. Those methods call GameApi on a worker thread and post every UI change
 * back through Application.SynchronizationContext. A relogin is started with RESULT_RELOGIN, and
 * OnActivityResult closes this screen if that relogin is cancelled.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using PriteMex.Api;
using PriteMex.Fragments;
using System;
using System.Threading.Tasks;
using PriteMex.Models;
using Google.Android.Material.Slider;
using Android.Graphics;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using Newtonsoft.Json;
using Java.Lang;
using Debug = System.Diagnostics.Debug;
using Exception = System.Exception;
using Math = System.Math;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Content.PM;
using Android.Content.Res;
using System.Threading;
using Microsoft.AppCenter.Crashes;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.AppBar;
using PriteMex.Helpers;
using PriteMex.Adapters;
using AndroidX.SwipeRefreshLayout.Widget;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Formatter;

namespace PriteMex.Activities
{
    /// <summary>
    /// AdjustResize lets the layout shrink when the soft keyboard opens, so the scroll view can
    /// still reach the buttons.
    /// </summary>
    [Activity(Label = "PaymentsMethodsUpdateActivity", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class PaymentsMethodsUpdateActivity : AppCompatActivity
    {
        /// <summary>
        /// Owns the stored user. It is the source for usuario and is updated after every successful
        /// operation.
        /// </summary>
        LoginHelper loginHelper;
        /// <summary>
        /// Cached copy of the logged-in user. The header in OnStart and both API calls read it, and
        /// the success paths change its turnos.
        /// </summary>
        Usuario usuario;
        /// <summary>
        /// Offer being edited, deserialized from the "json" intent extra. Its id_produto_financeiro
        /// identifies the target in both API calls.
        /// </summary>
        FormaPagto oferta;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_paymentsmethodsupdate);

            NestedScrollView scrollView = FindViewById<NestedScrollView>(Resource.Id.scroller);
            // The form is inflated with no parent and then added into the NestedScrollView, so the
            // whole form scrolls inside the activity layout.
            View itemContent = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.paymentmethodsupdate, null);

            scrollView.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            scrollView.AddView(itemContent);

            loginHelper = new LoginHelper(this);

            // After the process is recreated, the user saved by OnSaveInstanceState is pushed back
            // into loginHelper before GetUsuario reads it.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();
            // Without a user the screen cannot run, so it opens MainActivity and returns before
            // any view is wired.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            // The caller must put the serialized offer under the "json" extra, because every field
            // below reads from oferta.
            oferta = JsonConvert.DeserializeObject<FormaPagto>(Intent.GetStringExtra("json"));

            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            var title = FindViewById<TextView>(Resource.Id.title);
            var roundsTxt = FindViewById<TextView>(Resource.Id.roundsTxt);
            var feeTxt = FindViewById<TextView>(Resource.Id.feeTxt);
            var bankLogo = FindViewById<ImageView>(Resource.Id.bankLogo);
            var bankTxt = FindViewById<TextView>(Resource.Id.bankTxt);
            var roundsSubtitle = FindViewById<TextView>(Resource.Id.roundsSubtitle);
            var roundsBtns = FindViewById<LinearLayout>(Resource.Id.roundsBtns);
            var roundsMinLabel = FindViewById<TextView>(Resource.Id.roundsMinLabel);
            var roundsMaxLabel = FindViewById<TextView>(Resource.Id.roundsMaxLabel);
            var installmentSlider = FindViewById<Slider>(Resource.Id.installmentSlider);
            var feeSlider = FindViewById<Slider>(Resource.Id.feeSlider);
            var confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            var cancelBtn = FindViewById<Button>(Resource.Id.cancelBtn);
            var loader = FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += delegate
            {
                // A short alpha animation gives touch feedback before the activity closes.
                closeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // The id is zero-padded to five digits, so id 42 shows as "Line #00042".
            title.Text = "Line #" + oferta.id_produto_financeiro.ToString().PadLeft(5, '0');
            // perc_taxa_parcela is shown with two decimals, so 2.5 becomes "2.50%". The fee slider
            // starts from perc_juros_parcela instead.
            feeTxt.Text = oferta.perc_taxa_parcela.ToString("N2") + "%";
            // A max of 1 shows "In cash"; a max of 6 shows "Up to 6 rounds".
            roundsTxt.Text = oferta.max_qtde_parcelas == 1 ? "In cash" : "Up to " + oferta.max_qtde_parcelas.ToString() + " rounds";
            bankTxt.Text = oferta.dbanco;
            feeSlider.Value = (float)oferta.perc_juros_parcela;
            // The logo name is the first two lowercase letters of dbanco, so "Alpha Bank" loads
            // "al.png", drawn with 12-pixel rounded corners.
            Glide.With(this).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + oferta.dbanco.ToLower().Substring(0, 2) + ".png?ssl=1").Transform(new RoundedCorners(12)).Into(bankLogo);

            //mostrar o slider certo
            if (oferta.max_qtde_parcelas <= 1)
            {
                roundsSubtitle.Visibility = ViewStates.Visible;
                roundsBtns.Visibility = ViewStates.Gone;

                // For single-installment offers the range controls are hidden and the slider is
                // pinned to 1, so confirm always sends 1 installment.
                installmentSlider.Value = 1;
            }
            else
            {
                roundsSubtitle.Visibility = ViewStates.Gone;
                roundsMinLabel.Text = oferta.min_qtde_parcelas.ToString() + " rounds";
                roundsMaxLabel.Text = oferta.max_qtde_parcelas.ToString() + " rounds";
                // The range is set before Value so that qtde_parcelas_atual is placed within this
                // offer's min..max bounds.
                installmentSlider.ValueFrom = (float)oferta.min_qtde_parcelas;
                installmentSlider.ValueTo = (float)oferta.max_qtde_parcelas;
                installmentSlider.Value = (float)oferta.qtde_parcelas_atual;
            }

            confirmBtn.Click += delegate
            {
                confirmBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                // The update runs only after the user confirms in this fragment. The OnConfirm
                // handler is attached to the fragment instance just shown.
                PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Update payment method", 1);
                fragment.Show(SupportFragmentManager, "performOperation");

                fragment.OnConfirm += delegate
                {
                    fragment.Dismiss();

                    // Hiding confirmBtn keeps the update from being sent again while the loader
                    // shows the request is running.
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    // The (int) cast drops any fraction of the slider value, so 3.7 would be sent
                    // as 3 installments. The fee is passed as the raw float.
                    asyncAtualizarFormaPagto(usuario.empresa.id_empresa, oferta.id_produto_financeiro, (int)installmentSlider.Value, feeSlider.Value);
                };
            };

            cancelBtn.Click += delegate
            {
                cancelBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Cancel payment method", 1);
                fragment.Show(SupportFragmentManager, "performOperation");

                fragment.OnConfirm += delegate
                {
                    fragment.Dismiss();

                    // As with an update, confirmBtn is swapped for the loader while the cancel
                    // request runs.
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    asyncCancelFormaPagto(usuario.empresa.id_empresa, oferta.id_produto_financeiro);
                };
            };
        }

        /// <summary>
        /// Fills the header from the cached user each time the activity becomes visible: round,
        /// turns and company money.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView gameTurns = FindViewById<TextView>(Resource.Id.gameTurns);
            var gameRound = FindViewById<TextView>(Resource.Id.gameRound);

            var homeMoney = FindViewById<TextView>(Resource.Id.homeMoney);
            var txtCash = FindViewById<TextView>(Resource.Id.txtCash);

            gameRound.Text = usuario.rodada.ToString();
            gameTurns.Text = usuario.personagem.turnos.ToString();

            // Company money is formatted by MaskHelper.ToMoney with the "$ " prefix.
            homeMoney.Text = Helpers.MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999d, false, "$ ");
            txtCash.Text = "Business $";
        }

        /// <summary>
        /// async void, so callers cannot await it. All results are shown through dialogs, a toast
        /// or a finish posted to the UI thread.
        /// </summary>
        public async void asyncAtualizarFormaPagto(int id_empresa, int id_produto_financeiro, int qtde_parcelas, float perc_juros_parcela)
        {
            // The API call blocks on .Result, so it runs on a thread-pool thread to keep the UI
            // thread free.
            await System.Threading.Tasks.Task.Run(() =>
            {
                GameApi game = new GameApi();
                string request = game.AtualizarFormaPagto(usuario, loginHelper, id_empresa, id_produto_financeiro, qtde_parcelas, perc_juros_parcela).Result;

                // If the activity closed while the request was in flight, the response is ignored
                // and no dialog is shown on a dead window.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template that gives the expected reply shape, { retorno, turnos }. A
                        // field missing from the reply keeps its default: null retorno or 0 turns.
                        var definition = new { retorno = "", turnos = 0 };
                        var response = JsonConvert.DeserializeAnonymousType(request, definition);

                        // The server's unauthorized reply drops the stored user and opens login as
                        // a relogin. OnActivityResult closes this screen if the user backs out of
                        // it.
                        if (response.retorno == "unauthorized")//qualquer item da api que estiver com unauthorized, eh para deslogar o usuario
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();

                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            // Not enough turns. A non-cancelable dialog whose only button closes
                            // the screen, so nothing is retried.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                //criar alert dizendo que nao tem mais turnos e sair da activity
                                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("You don't have enough turns.");

                                builder.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    Finish();
                                });

                                builder.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // Success. The server's turn count replaces the local one and is
                            // persisted before Result.Ok is returned to the caller.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                //att valores
                                usuario.personagem.turnos = response.turnos;
                                loginHelper.SetUsuario(usuario, true);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                SetResult(Result.Ok);
                                Finish();
                            }, null);
                        }
                        else throw new System.Exception("Invalid return: " + response.retorno);
                    }
                    catch (System.Exception)
                    {
                        // A malformed reply or an unknown retorno ends here. The dialog is posted
                        // to the UI thread because this code runs on the worker.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");

                            builder.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // Try again reruns the whole request with the same arguments the
                                // first attempt used.
                                asyncAtualizarFormaPagto(id_empresa, id_produto_financeiro, qtde_parcelas, perc_juros_parcela);
                            });

                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });

                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Same flow as asyncAtualizarFormaPagto, with the same replies handled the same way, but
        /// only the company and offer ids are sent, to CancelarFormaPagto.
        /// </summary>
        public async void asyncCancelFormaPagto(int id_empresa, int id_produto_financeiro)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                GameApi game = new GameApi();
                string request = game.CancelarFormaPagto(usuario, loginHelper, id_empresa, id_produto_financeiro).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        var definition = new { retorno = "", turnos = 0 };
                        var response = JsonConvert.DeserializeAnonymousType(request, definition);

                        // The unauthorized reply starts the same relogin path as an update, and
                        // OnActivityResult handles its result.
                        if (response.retorno == "unauthorized")//qualquer item da api que estiver com unauthorized, eh para deslogar o usuario
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();

                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                //criar alert dizendo que nao tem mais turnos e sair da activity
                                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("You don't have enough turns.");

                                builder.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    Finish();
                                });

                                builder.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // A successful cancel also persists the new turn count and returns
                            // Result.Ok before closing.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                //att valores
                                usuario.personagem.turnos = response.turnos;
                                loginHelper.SetUsuario(usuario, true);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                SetResult(Result.Ok);
                                Finish();
                            }, null);
                        }
                        else throw new System.Exception("Invalid return: " + response.retorno);
                    }
                    catch (System.Exception)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");

                            builder.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // Retry resends the same cancel request.
                                asyncCancelFormaPagto(id_empresa, id_produto_financeiro);
                            });

                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });

                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// The user is stored as JSON under "savedUsuario", the key OnCreate reads when the
        /// activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only a cancelled relogin is handled: it closes this screen. A successful relogin or
            // any other result leaves the screen open.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Canceled)
            {
                Finish();
            }
        }
    }
}
