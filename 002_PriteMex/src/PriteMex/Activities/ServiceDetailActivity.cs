/*
 * Shows one service received as JSON in the "serviceJson" intent extra, including its title,
 * summary, per-round price, rounds left and cancellation terms. A cancel button appears only for
 * services that are not essential. A confirmation from PerformOperationFragment starts
 * asyncCancelServico, which calls GameApi on a background thread and posts every UI reaction back
 * to the main thread. An "unauthorized" reply clears the stored user and opens MainActivity for a
 * result, and OnActivityResult then either retries the cancellation or closes the screen. The user
 * is saved to and restored from instance state under "savedUsuario", as in the other activities.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Color = Android.Graphics.Color;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{

    [Activity(Label = "ServiceDetailActivity")]
    public class ServiceDetailActivity : AppCompatActivity
    {
        /// <summary>
        /// Request code that links the login launch in asyncCancelServico to the check in
        /// OnActivityResult.
        /// </summary>
        private const int ACTIVITY_RESULT_LOGIN_UNAUTHORIZED = 1;

        private LoginHelper loginHelper;
        private Usuario usuario;
        /// <summary>
        /// Set in OnCreate from the intent extra and read again by OnActivityResult when it
        /// retries.
        /// </summary>
        private Servico servico;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_loader);
            NestedScrollView bodyContainer = FindViewById<NestedScrollView>(Resource.Id.bodyContainer);
            View innerView = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.inner_service_detail, null);
            bodyContainer.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            bodyContainer.AddView(innerView);

            // === SUPPORT FUNCTIONS

            loginHelper = new LoginHelper(this);
            // After recreation, the user saved by OnSaveInstanceState is restored into LoginHelper
            // before it is read.
            if (savedInstanceState != null)
            {
                string usuarioJson = savedInstanceState.GetString("savedUsuario");
                if (usuarioJson != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(usuarioJson), true);
            }

            usuario = loginHelper.GetUsuario();
            // No logged-in user: go to MainActivity and return before any field is dereferenced.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            // === OBJECTS

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            ImageView profilePicAlly = FindViewById<ImageView>(Resource.Id.profilePicAlly);
            TextView tvTitulo = FindViewById<TextView>(Resource.Id.tvTitulo);
            TextView tvResumo = FindViewById<TextView>(Resource.Id.tvResumo);
            TextView tvValor = FindViewById<TextView>(Resource.Id.tvValor);
            TextView tvRoundsLeft = FindViewById<TextView>(Resource.Id.tvRoundsLeft);
            TextView tvTextCancel = FindViewById<TextView>(Resource.Id.tvTextCancel);
            Button cancelBtn = FindViewById<Button>(Resource.Id.cancelBtn);
            ProgressBar loader = FindViewById<ProgressBar>(Resource.Id.loader);

            // === LISTENERS

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // === DATA INSERTION

            servico = JsonConvert.DeserializeObject<Servico>(Intent.GetStringExtra("serviceJson"));

            tvTitulo.Text = servico.dservico + " (" + servico.dtipo_servico + ")";
            tvResumo.Text = servico.resumo;
            // Price is shown per round, for example "$ 150/round".
            tvValor.Text = MaskHelper.ToMoney(servico.vr_rodada, 10000d, false, "$ ") + "/round";
            // Essential services (is_essencial == 1) hide the cancel button entirely. Otherwise
            // the text depends on whether a cancellation fine exists.
            if (servico.is_essencial == 1)
            {
                tvTextCancel.Text = "This service is essential for the functioning of your business and, therefore, cannot be canceled.";
                cancelBtn.Visibility = ViewStates.Gone;
            } else
            {
                // vr_cancelamento is nullable. A value means an early-cancellation fine, and null
                // means the service can be cancelled for free.
                if (servico.vr_cancelamento != null)
                    tvTextCancel.Text = "You may cancel this contract in advance, paying a fine in the amount of" + " " + MaskHelper.ToMoney((double)(servico.vr_cancelamento), 1000000d, false, "$ ");
                else
                    tvTextCancel.Text = "You may cancel the service at any time without charge.";
            }

            if (servico.rodadas_restantes != null)
            {
                // Replaces the {roundsLeft} placeholder in the layout text and appends a singular
                // or plural word: 1 gives "…1 round", 3 gives "…3 rounds".
                tvRoundsLeft.Text = tvRoundsLeft.Text.Replace("{roundsLeft}", servico.rodadas_restantes.ToString()) + (servico.rodadas_restantes == 1 ? " round" : " rounds");
                tvRoundsLeft.Visibility = ViewStates.Visible;
            } else
            {
                tvRoundsLeft.Visibility = ViewStates.Gone;
            }


            // === BUTTON ACTIONS
            cancelBtn.Click += delegate
            {
                cancelBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                // The fine is passed as the amount (0 when vr_cancelamento is null), together with
                // the current business balance.
                PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Cancel service", 1, servico.vr_cancelamento ?? 0, usuario.empresa.dinheiro, "Business Balance", "Legal Person", "Cash");
                fragment.Show(this.SupportFragmentManager, "performOperation");
                // On confirm, the cancel button is hidden and the loader is shown so the request
                // cannot be sent twice while it is pending.
                fragment.OnConfirm += delegate
                {
                    fragment.Dismiss();
                    cancelBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;
                    asyncCancelServico(usuario.empresa.id_empresa, servico.id_servico);
                };
            };
        }

        protected override void OnStart()
        {
            base.OnStart();
            TextView tvRound = FindViewById<TextView>(Resource.Id.tvRound);
            TextView tvTurns = FindViewById<TextView>(Resource.Id.tvTurns);
            TextView tvMoneyInHand = FindViewById<TextView>(Resource.Id.tvMoneyInHand);
            TextView tvMoneyLegend = FindViewById<TextView>(Resource.Id.tvMoneyLegend);

            tvRound.Text = usuario.rodada.ToString();
            tvTurns.Text = usuario.personagem.turnos.ToString();
            tvMoneyInHand.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999d, false, "$ ");
            tvMoneyLegend.Text = "Business $";
        }

        /// <summary>
        /// async void, so callers do not wait for it. The body runs on a thread-pool thread and
        /// blocks on the API task's Result, so every view or dialog change is posted through
        /// Application.SynchronizationContext.
        /// </summary>
        public async void asyncCancelServico(int id_empresa, int id_servico)
        {
            await Task.Run(() => {
                GameApi api = new GameApi();
                string response = api.CancelarServico(usuario, loginHelper, id_empresa, id_servico).Result;
                // If the activity is already finishing, the response is dropped and nothing is
                // posted to the UI.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType that gives the expected fields and
                        // their types: the status string, the new money as float and the new turn
                        // count.
                        var definition = new { retorno = "", dinheiro = (float)0, turnos = 0 };
                        var responseContent = JsonConvert.DeserializeAnonymousType(response, definition);

                        if (responseContent.retorno == "unauthorized")
                        {
                            // Clears the stored user and opens MainActivity with the request code.
                            // The outcome is handled in OnActivityResult.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), ACTIVITY_RESULT_LOGIN_UNAUTHORIZED);
                            }, null);
                        }
                        else if (responseContent.retorno == "dinheiro-insuficiente")
                        {
                            // Non-cancelable dialog whose only button closes this screen. The
                            // server rejected the cancellation because the business lacks money.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough money.");
                                alert.SetNegativeButton("Cancel", (senderAlert, args) => {
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (responseContent.retorno == "turno-insuficiente")
                        {
                            // Same handling as the money case, but for missing turns.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough turns.");
                                alert.SetNegativeButton("Cancel", (senderAlert, args) => {
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (responseContent.retorno == "ok")
                        {
                            // Copies the new turns and money from the response into the user,
                            // stores it through LoginHelper, then returns to ServicesActivity.
                            // ClearTop closes the activities above an existing ServicesActivity in
                            // the task.
                            Application.SynchronizationContext.Post(_ => {
                                usuario.personagem.turnos = responseContent.turnos;
                                usuario.empresa.dinheiro = responseContent.dinheiro;
                                loginHelper.SetUsuario(usuario, true);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                Intent intent = new Intent(this, typeof(ServicesActivity));
                                intent.SetFlags(ActivityFlags.ClearTop);
                                StartActivity(intent);
                            }, null);
                        }
                        else
                        {
                            // Any unrecognised status is treated as a failure and ends up in the
                            // retry dialog below.
                            throw new Exception("Invalid return: " + responseContent.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        //if the content is invalid (exception thrown), display try again dialog
                        Application.SynchronizationContext.Post(_ =>
                        {
                            // "Try Again" calls the method again with the same ids. "Cancel"
                            // closes the screen.
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try Again", (senderAlert, args) => {
                                asyncCancelServico(id_empresa, id_servico);
                            });
                            alert.SetNegativeButton("Cancel", (senderAlert, args) => {
                                Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Saves the user under the key that OnCreate restores from.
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

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // After the login screen returns Ok, the cancellation is retried with the ids from the
            // usuario and servico fields. Any other result for this request code closes the
            // screen, and other request codes are ignored.
            if(requestCode == ACTIVITY_RESULT_LOGIN_UNAUTHORIZED && resultCode == Result.Ok)
            {
                asyncCancelServico(usuario.empresa.id_empresa, servico.id_servico);
            }
            else if (requestCode == ACTIVITY_RESULT_LOGIN_UNAUTHORIZED)
            {
                Finish();
            }
        }
    }
}
