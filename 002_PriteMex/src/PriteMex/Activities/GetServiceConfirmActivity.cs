/*
 * Shows a confirmation screen for hiring a service offer that arrives as JSON in the launching
 * intent, then sends the hire request to the game API and reacts to its reply. OnCreate restores
 * the logged-in user, fills the views from the offer, and builds a term spinner when the offer has
 * a finite term. The confirm button opens a PerformOperationFragment, and its OnConfirm starts
 * asyncContratarServico. That method calls the API on a worker thread and posts every UI change
 * back through Application.SynchronizationContext. An "unauthorized" reply clears the user and
 * starts MainActivity for a result, and OnActivityResult then either retries the request or closes
 * the screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using PriteMex.Api;
using PriteMex.Fragments;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fragment = AndroidX.Fragment.App.Fragment;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label="GetServiceConfirmActivity")]
    public class GetServiceConfirmActivity : AppCompatActivity
    {
        /// <summary>
        /// Shared by OnCreate, OnStart and the request callbacks; usuario and oferta are set once
        /// in OnCreate and read later without null checks.
        /// </summary>
        LoginHelper loginHelper;
        Usuario usuario;
        Servico oferta;
        AndroidX.AppCompat.Widget.AppCompatSpinner termSpinner;
        /// <summary>
        /// Upper bound of the term choices, read from the "maxPrazo" intent extra; it defaults to
        /// 0, which gives the spinner an empty list.
        /// </summary>
        int maxPrazo;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.serviceconfirm_activity);
            AndroidX.Core.Widget.NestedScrollView container = FindViewById<AndroidX.Core.Widget.NestedScrollView>(Resource.Id.serviceconfirmScrollView);

            View containerChild = (container.Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater).Inflate(Resource.Layout.serviceconfirm_content, null);
            container.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            container.AddView(containerChild);

            loginHelper = new LoginHelper(this);
            // Restores the user from the JSON written by OnSaveInstanceState. SetUsuario runs
            // before GetUsuario so the helper hands back the restored object.
            if (savedInstanceState != null) //tentativa de reconstruir objeto
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }
            usuario = loginHelper.GetUsuario();

            // Without a user the screen cannot run, so it sends the player to MainActivity. The
            // early return keeps the rest of OnCreate from dereferencing a null usuario.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.closePageBtn);
            var headerLogo = FindViewById<ImageView>(Resource.Id.headerLogo);
            var ofertaNome = FindViewById<TextView>(Resource.Id.serviceconfirmOfertaNome);
            var ofertaResumo = FindViewById<TextView>(Resource.Id.serviceconfirmOfertaResumo);
            var ofertaSinalLayout = FindViewById<LinearLayout>(Resource.Id.serviceconfirmOfertaSinalLayout);
            var ofertaSinal = FindViewById<TextView>(Resource.Id.serviceconfirmOfertaSinal);
            var ofertaValor = FindViewById<TextView>(Resource.Id.serviceconfirmOfertaValor);
            var ofertaPrazo = FindViewById<TextView>(Resource.Id.serviceconfirmOfertaPrazo);
            var ofertaDetalhes = FindViewById<TextView>(Resource.Id.serviceconfirmOfertaDetalhes);
            var ofertaSinalInfo = FindViewById<TextView>(Resource.Id.serviceconfirmOfertaSinalInfo);
            var ofertaCancelamento = FindViewById<TextView>(Resource.Id.serviceconfirmOfertaCancelamento);
            var ofertaPeriodoInfo = FindViewById<TextView>(Resource.Id.serviceconfirmOfertaPeriodoInfo);
            termSpinner = FindViewById<AndroidX.AppCompat.Widget.AppCompatSpinner>(Resource.Id.serviceconfirmSpinnerPrazo);
            var confirmBtn = FindViewById<Button>(Resource.Id.serviceconfirmConfirmBtn);
            var loader = FindViewById<ProgressBar>(Resource.Id.serviceconfirmLoaderProgressBar);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                Finish();
            };

            // The launching intent must carry "serviceJson"; every offer field shown below comes
            // from this object.
            oferta = JsonConvert.DeserializeObject<Servico>(Intent.GetStringExtra("serviceJson"));
            maxPrazo = Intent.GetIntExtra("maxPrazo", 0);

            ofertaNome.Text = oferta.dservico + " (" + oferta.dtipo_servico + ")";
            ofertaResumo.Text = oferta.resumo;
            // The per-round price is formatted with a "$ " prefix and gets "/round" appended.
            ofertaValor.Text = MaskHelper.ToMoney(oferta.vr_rodada, 10000, false, "$ ") + "/round";
            ofertaDetalhes.Text = oferta.descricao;

            // vr_sinal is nullable, and null means the offer has no down payment. In that case the
            // down-payment row is hidden and an explanatory sentence is shown instead.
            if (oferta.vr_sinal != null)
            {
                ofertaSinal.Text = MaskHelper.ToMoney((double)oferta.vr_sinal, 10000, false, "$ ");
                ofertaSinalLayout.Visibility = ViewStates.Visible;
                ofertaSinalInfo.Text = "This contract requires a down payment of " + MaskHelper.ToMoney((double)oferta.vr_sinal, 1000000, false, "$ ");
            } else
            {
                ofertaSinalLayout.Visibility = ViewStates.Gone;
                ofertaSinalInfo.Text = "This contract does not require down payment.";
            }

            // A null vr_cancelamento means early cancellation carries no fee.
            if (oferta.vr_cancelamento != null)
            {
                ofertaCancelamento.Text = "You may cancel this contract in advance for a fee of " + MaskHelper.ToMoney((double)oferta.vr_cancelamento, 1000000, false, "$ ");
            } else
            {
                ofertaCancelamento.Text = "You can cancel the service at any time without charge.";
            }
            if (oferta.prazo_indefinido == 0) //opções de prazo é válido
            {
                // Fills the "{rounds}" placeholder in the layout's text with "To N". The plural
                // word is appended to the end of the whole text, not placed right after the
                // placeholder. For example, maxPrazo 1 adds " round" and maxPrazo 3 adds "
                // rounds".
                ofertaPrazo.Text = ofertaPrazo.Text.Replace("{rounds}", "To " + maxPrazo) + (maxPrazo == 1 ? " round" : " rounds");
                ofertaPrazo.Visibility = ViewStates.Visible;

                ofertaPeriodoInfo.Text = "This contract will be valid for the period defined below:";
                List<string> prazoOptions = new List<string>();
                // Builds one option per allowed term, "1 round(s)" through "maxPrazo round(s)".
                // Position p therefore stands for p+1 rounds, which is why the callers send
                // SelectedItemPosition+1.
                for(int i = 1; i <= maxPrazo; i++)
                {
                    prazoOptions.Add(i + " round(s)");
                }
                termSpinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, prazoOptions);
            } else
            {
                ofertaPrazo.Visibility = ViewStates.Gone;
                ofertaPeriodoInfo.Text = "This agreement will be valid for an indefinite period.";
                // With the spinner hidden and no adapter set, SelectedItemPosition stays at -1, so
                // the confirm path sends 0 rounds for indefinite offers.
                termSpinner.Visibility = ViewStates.Gone;
            }

            confirmBtn.Click += (e, i) =>
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                // The amount charged in the confirmation dialog is the down payment when there is
                // one, otherwise the per-round value. The company balance is passed so the dialog
                // can compare it with that amount.
                var fragment = new PerformOperationFragment(this, usuario, "Get service", 1, oferta.vr_sinal != null ? (double)oferta.vr_sinal : oferta.vr_rodada, usuario.empresa.dinheiro, "Business Balance", "Legal Person", "Cash");
                fragment.Show(SupportFragmentManager, "performOperation");
                fragment.OnConfirm += () => {
                    // The confirm button is hidden and the loader shown before the request starts,
                    // so the request cannot be sent twice while one is running. The button stays
                    // hidden through every later dialog.
                    fragment.Dismiss();
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;
                    asyncContratarServico(usuario.empresa.id_empresa, oferta.id_servico, termSpinner.SelectedItemPosition+1);
                };
            };
        }

        /// <summary>
        /// Runs each time the screen becomes visible, so the header shows the current round, turns
        /// and company balance of usuario. It relies on OnCreate having returned early, and
        /// finished, when there was no user.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            var headerRound = FindViewById<TextView>(Resource.Id.headerRound);
            var headerTurns = FindViewById<TextView>(Resource.Id.headerTurns);
            var headerBalance = FindViewById<TextView>(Resource.Id.headerBalance);
            var headerUsuario = FindViewById<TextView>(Resource.Id.headerUsuario);

            headerRound.Text = usuario.rodada.ToString();
            headerTurns.Text = usuario.personagem.turnos.ToString();
            headerBalance.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            headerUsuario.Text = "Business $";
        }

        /// <summary>
        /// async void, so callers do not wait and exceptions raised outside the inner try are not
        /// observed by them. The whole body runs inside Task.Run, so the blocking .Result call ties
        /// up a pool thread rather than the UI thread.
        /// </summary>
        public async void asyncContratarServico(int id_empresa, int id_oferta, int rodadas)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                string retorno = api.ContratarServico(usuario, loginHelper, id_empresa, id_oferta, rodadas).Result;
                // If the screen was closed while the request was in flight, the reply is dropped
                // so no dialog is shown on a finishing activity.
                if (IsFinishing) return;
                try
                {
                    // Template for DeserializeAnonymousType. Fields missing from the reply keep
                    // these defaults, for example turnos 0.
                    var anonDef = new { retorno = "", dinheiro = 0.0f, turnos = 0 };
                    var response = JsonConvert.DeserializeAnonymousType(retorno, anonDef);
                    if (response.retorno == "unauthorized")
                    {
                        // Every UI change is posted to the application's main-thread context
                        // because this code runs on a worker thread.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            loginHelper.ClearUsuario();
                            // The login screen is opened for a result with RequestLogin, and
                            // OnActivityResult decides whether to resend this request.
                            StartActivityForResult(new Intent(this, typeof(MainActivity)), (int)RequestCode.RequestLogin);
                        }, null);
                    }
                    else if (response.retorno == "oferta-invalida")
                    {
                        // Each known refusal shows a dialog that cannot be dismissed by tapping
                        // outside it. Its only button closes this screen, so the user returns to
                        // the previous one.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("The selected offer is no longer available.");
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                    else if (response.retorno == "dinheiro-insuficiente")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("You don't have enough money.");
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                    else if (response.retorno == "turno-insuficiente")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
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
                    else if (response.retorno == "prazo-invalido")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("It's not possible to contract for the period informed.");
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                    else if (response.retorno == "ok")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            // Copies the new turns and balance from the reply into the local user
                            // and persists it through SetUsuario, so other screens read the
                            // updated values.
                            usuario.personagem.turnos = response.turnos;
                            usuario.empresa.dinheiro = response.dinheiro;
                            loginHelper.SetUsuario(usuario, true);
                            Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                            Intent intent = new Intent(this, typeof(ServicesActivity));
                            // ClearTop brings an existing ServicesActivity in the back stack
                            // forward and removes the activities above it, this one included.
                            intent.SetFlags(ActivityFlags.ClearTop);
                            StartActivity(intent);
                        }, null);
                    }
                    else
                    {
                        // An unrecognised reply is thrown into the catch below, so it gets the
                        // same retry dialog as a failed parse or a network error.
                        throw new Exception("Invalid return: " + response.retorno);
                    }
                }
                catch (Exception)
                {
                    Application.SynchronizationContext.Post(_ =>
                    {
                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        builder.SetTitle("Warning!");
                        builder.SetCancelable(false);
                        builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                        builder.SetPositiveButton("Try Again", (sender, e) =>
                        {
                            // Try Again resends the same company, offer and round count. The
                            // loader stays visible while the new attempt runs.
                            asyncContratarServico(id_empresa, id_oferta, rodadas);
                        });
                        builder.SetNegativeButton("Cancel", (sender, e) =>
                        {
                            Finish();
                        });
                        builder.Show();
                    }, null);
                }
            });
        }

        /// <summary>
        /// Stores the user as JSON under "savedUsuario", the key OnCreate reads when the activity
        /// is rebuilt. When usuario is null, nothing is written.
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

        /// <summary>
        /// Only login results are handled here; other request codes are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == (int)RequestCode.RequestLogin && resultCode == Result.Ok)
            {
                // After a successful login the request is resent, using the term currently
                // selected in the spinner.
                asyncContratarServico(usuario.empresa.id_empresa, oferta.id_servico, termSpinner.SelectedItemPosition+1);
            }
            else if (requestCode == (int)RequestCode.RequestLogin)
            {
                // Any other login outcome, such as the user backing out, closes this screen rather
                // than leaving the loader spinning.
                Finish();
            }
        }
    }

}
