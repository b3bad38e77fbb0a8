/*
 * Shows the visit options for one real estate brokerage, lets the player run a visit, plays a
 * short staged progress animation and then shows whether the deal closed. OnCreate restores the
 * user, then loads the visits through asyncGetImobOfertaCorretagemVisitacoes. Confirming a visit
 * in the list calls asyncSetImobCorretagemRealizarVisitacao. Its "ok" reply updates turns and
 * money, then runs toggleBrokerageStatus, which ends in showBrokerageResult. Closing a failed
 * result reloads the list, while an "unauthorized" reply sends the player to MainActivity and
 * OnActivityResult resumes or closes. The fields usuario, imovel, visitacoes, adapter, anim1 and
 * isBrokerageResultSuccess are shared between these steps and the UI callbacks posted from
 * background tasks.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Animation;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
	/// <summary>
	/// Screen for a single brokerage listing; it expects the listing as JSON in the "buildingJson"
	/// intent extra.
	/// </summary>
	[Activity(Label = "RealestateBrokerageDetailActivity")]
	public class RealestateBrokerageDetailActivity : AppCompatActivity
	{
		/// <summary>
		/// Owns the stored user; SetUsuario with save: true persists the user, and ClearUsuario
		/// drops it before a relogin.
		/// </summary>
		private LoginHelper loginHelper;
		/// <summary>
		/// Current player. It is non-null past the guard in OnCreate and is read by OnStart, both
		/// API calls and the visit click handler.
		/// </summary>
		private Usuario usuario;

		/// <summary>
		/// Kept as a field so a successful visit can update the header without looking it up again.
		/// </summary>
		private TextView turnsText;
		private TextView balanceText;

		/// <summary>
		/// Listing parsed from the intent. Its id_corretagem must have a value, because every API
		/// call reads .Value, which throws on an empty nullable.
		/// </summary>
		private ResidenciaImobiliaria imovel;

		/// <summary>
		/// Review overlay that holds the progress steps. It is shown when a visit is confirmed and
		/// hidden again when a failed result is closed.
		/// </summary>
		private ScrollView reviewLayout;

		private RecyclerView recyclerView;
		private RealestateBrokerageDetailAdapter adapter;
		/// <summary>
		/// Last list received from the server. The click handler indexes it by adapter position, so
		/// it must be replaced together with the adapter items.
		/// </summary>
		private List<ResidenciaImobiliariaVisitacao> visitacoes;

		/// <summary>
		/// Single pulsing animator shared by all progress steps. It is cancelled before a new step
		/// replaces it and when the sequence finishes.
		/// </summary>
		private ObjectAnimator anim1;

		/// <summary>
		/// Outcome of the latest result. The close button handler is attached only once, so it
		/// reads this field instead of capturing the first isSuccess value.
		/// </summary>
		private bool isBrokerageResultSuccess;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_realestate_brokerage_detail);

            loginHelper = new LoginHelper(this);
            // Restores the user written by OnSaveInstanceState before GetUsuario is called, so a
            // recreated activity finds the same player.
            if (savedInstanceState != null)
            {
                String savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), save: true);
                }
            }

            usuario = loginHelper.GetUsuario();
            // Without a user there is nothing to show. The return stops the lines below from
            // dereferencing a null usuario.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);

            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            reviewLayout = FindViewById<ScrollView>(Resource.Id.reviewLayout);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // Missing or malformed extras make imovel null, and the next line would then fail.
            imovel = JsonConvert.DeserializeObject<ResidenciaImobiliaria>(Intent.GetStringExtra("buildingJson"));

            // Starts the first load in the background. It is async void, so OnCreate returns
            // without waiting for it.
            this.asyncGetImobOfertaCorretagemVisitacoes(usuario.empresa.id_empresa, imovel.id_corretagem.Value);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Runs on every start, so the header always reflects the cached usuario, including
            // totals saved after a visit.
            TextView roundText = FindViewById<TextView>(Resource.Id.roundText);
            turnsText = FindViewById<TextView>(Resource.Id.turnsText);
            balanceText = FindViewById<TextView>(Resource.Id.balanceText);
            TextView moneyLabelText = FindViewById<TextView>(Resource.Id.businessText2);

            roundText.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            balanceText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, minValueToFormat: 99999);
            moneyLabelText.Text = "$ Business";
        }

        /// <summary>
        /// Plays the visit progress sequence, then hands isSuccess, vr_comissao and feedback_msg
        /// unchanged to showBrokerageResult.
        /// </summary>
        public void toggleBrokerageStatus(bool isSuccess, double vr_comissao, string feedback_msg)
        {
            ImageView statusIcon = FindViewById<ImageView>(Resource.Id.statusIcon);
            ImageView statusIcon2 = FindViewById<ImageView>(Resource.Id.statusIcon2);

            LinearLayout statusSeq = new LinearLayout(this);
            LinearLayout statusSeq2 = FindViewById<LinearLayout>(Resource.Id.statusSeq2);

            TextView reviewStatusText = FindViewById<TextView>(Resource.Id.reviewStatusText);
            ProgressBar reviewStatusLoader = FindViewById<ProgressBar>(Resource.Id.reviewStatusLoader);

            List<String> statusTexts = new List<string>() {
                "Going to the property",
                "Doing visitation"
            };

            List<ImageView> statusIconsList = new List<ImageView>()
            {
                statusIcon,
                statusIcon2
            };

            List<LinearLayout> statusSeqsList = new List<LinearLayout>()
            {
                statusSeq,
                statusSeq2
            };

            // Resets both step icons to a grey check and hides the second step row, so a repeated
            // visit starts from the same state.
            reviewStatusText.Text = "Preparing visitation";

            statusIconsList[0].SetImageResource(Resource.Drawable.correct_16);
            statusIconsList[0].SetColorFilter(Android.Graphics.Color.ParseColor("#333333"));

            statusIconsList[1].SetImageResource(Resource.Drawable.correct_16);
            statusIconsList[1].SetColorFilter(Android.Graphics.Color.ParseColor("#333333"));

            statusSeqsList[1].Visibility = ViewStates.Invisible;

            // The loop runs on a background task so its delays don't block the UI. Each view
            // change is posted to the main thread, because Android views may only be touched
            // there.
            System.Threading.Tasks.Task.Run(async () =>
            {
                // Each pass posts one callback and then waits 1750 ms, so the callbacks arrive
                // about 1.75 s apart. A callback that sees i above 1 ends the sequence.
                for (int i = 0; i < 3; i++)
                {
                    Application.SynchronizationContext.Post(_ =>
                    {
                        // Final step: stops the pulse, hides the loader and reveals the result
                        // panel.
                        if (i > 1)
                        {
                            anim1.Cancel();

                            reviewStatusLoader.Visibility = ViewStates.Gone;
                            reviewStatusText.Text = "Visitation completed";

                            showBrokerageResult(isSuccess, vr_comissao, feedback_msg);
                            return;
                        }

                        // Step text and icon are chosen by the same index, so statusTexts,
                        // statusIconsList and statusSeqsList must stay the same length and order.
                        reviewStatusText.Text = statusTexts[i];

                        statusIconsList[i].SetImageResource(Resource.Drawable.event_16);
                        statusIconsList[i].SetColorFilter(Android.Graphics.Color.ParseColor("#B700CC"));
                        statusSeqsList[i].Visibility = ViewStates.Visible;

                        // Stops the previous step's pulse, so only one icon animates at a time.
                        if (anim1 != null && anim1.IsRunning)
                        {
                            anim1.Cancel();
                        }

                        // Animates the icon's colorFilter through four purple shades. Because
                        // these are ARGB ints, ArgbEvaluator blends them per channel instead of as
                        // plain numbers.
                        anim1 = ObjectAnimator.OfInt(statusIconsList[i], "colorFilter", new int[] {
                                Color.ParseColor("#b700cc"),
                                Color.ParseColor("#a400b7"),
                                Color.ParseColor("#9200a3"),
                                Color.ParseColor("#80008e")
                            }
                        );
                        anim1.SetDuration(750);
                        anim1.SetEvaluator(new ArgbEvaluator());
                        anim1.RepeatMode = ValueAnimatorRepeatMode.Reverse;
                        // Reverse mode with infinite repeats makes the colour pulse back and forth
                        // until Cancel is called.
                        anim1.RepeatCount = ValueAnimator.Infinite;
                        anim1.Start();
                    }, null);

                    await System.Threading.Tasks.Task.Delay(1750);
                }
            });
        }

        /// <summary>
        /// Success shows a check, "Done Deal!" and the formatted commission. Failure shows a cross
        /// with the server's feedback_msg and hides both commission views.
        /// </summary>
        public void showBrokerageResult(bool isSuccess, double vr_comissao, string feedback_msg)
        {
            LinearLayout brokerageResultLayout = FindViewById<LinearLayout>(Resource.Id.brokerageResultLayout);

            ImageView brokerageResultIcon = FindViewById<ImageView>(Resource.Id.brokerageResultIcon);
            TextView brokerageResultFeedbackMsg = FindViewById<TextView>(Resource.Id.brokerageResultFeedbackMsg);

            TextView brokerageResultCommissionText = FindViewById<TextView>(Resource.Id.brokerageResultCommissionText);
            TextView brokerageResultCommissionValue = FindViewById<TextView>(Resource.Id.brokerageResultCommissionValue);

            Button brokerageResultCloseButton = FindViewById<Button>(Resource.Id.brokerageResultCloseButton);

            if (isSuccess)
            {
                brokerageResultIcon.SetImageResource(Resource.Drawable.correct_100);
                brokerageResultFeedbackMsg.Text = "Done Deal!";

                brokerageResultCommissionText.Visibility = ViewStates.Visible;
                brokerageResultCommissionValue.Visibility = ViewStates.Visible;
                brokerageResultCommissionValue.Text = MaskHelper.ToMoney(vr_comissao, minValueToFormat: 10000);
            }
            else
            {
                brokerageResultIcon.SetImageResource(Resource.Drawable.close_100);
                brokerageResultFeedbackMsg.Text = feedback_msg; 

                brokerageResultCommissionText.Visibility = ViewStates.Gone;
                brokerageResultCommissionValue.Visibility = ViewStates.Gone;
            }

            // Stored before the listener check, so an already attached close handler acts on this
            // outcome.
            isBrokerageResultSuccess = isSuccess;

            // Prevents a second Click handler from being added each time a result is shown, which
            // would run Finish or the reload twice.
            if (!brokerageResultCloseButton.HasOnClickListeners)
            {
                brokerageResultCloseButton.Click += delegate
                {
                    // A closed deal ends the screen. A failed one hides both overlays and reloads
                    // the visits so the player can try another.
                    if (isBrokerageResultSuccess)
                    {
                        Finish();
                    }
                    else
                    {
                        brokerageResultLayout.Visibility = ViewStates.Gone;
                        reviewLayout.Visibility = ViewStates.Gone;

                        this.asyncGetImobOfertaCorretagemVisitacoes(usuario.empresa.id_empresa, imovel.id_corretagem.Value);
                    }
                };
            }

            // Starts fully transparent and fades in over one second. SetListener(null) clears any
            // listener left on the view's animator.
            brokerageResultLayout.Alpha = 0f;
            brokerageResultLayout.Visibility = ViewStates.Visible;

            brokerageResultLayout.Animate()
                .Alpha(1f)
                .SetDuration(1000)
                .SetListener(null);
        }

        /// <summary>
        /// Fetches the visits on the thread pool by blocking on the API task with .Result. It
        /// parses the reply and posts UI work back. Besides "unauthorized" and "ok", any retorno,
        /// like any exception, ends in the retry dialog.
        /// </summary>
        public async void asyncGetImobOfertaCorretagemVisitacoes(int id_empresa, int id_corretagem)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                ImobApi imobApi = new ImobApi(new GameApi());
                var responseContent = imobApi.GetImobOfertasCorretagemVisitacoes(this.usuario, this.loginHelper, id_empresa, id_corretagem).Result;

                // A reply that arrives after the activity started finishing is ignored, and no
                // dialog or list update is posted.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template that gives DeserializeAnonymousType the expected shape. Only
                        // retorno and visitacoes are read from the reply.
                        var anonymousType = new
                        {
                            retorno = "",
                            visitacoes = new List<ResidenciaImobiliariaVisitacao>(),
                        };
                        var response = JsonConvert.DeserializeAnonymousType(responseContent, anonymousType);

                        if (response.retorno == "unauthorized")
                        {
                            // Drops the stored user and opens the login screen for a result.
                            // OnActivityResult then reloads the list or closes.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                this.loginHelper.ClearUsuario();

                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                this.visitacoes = response.visitacoes;

                                // The first successful load creates the adapter and wires the
                                // click handler. Later loads, after a failed visit or a relogin,
                                // only swap the items, so the handler is never attached twice.
                                if (this.adapter == null)
                                {
                                    this.adapter = new RealestateBrokerageDetailAdapter(this, this.imovel, response.visitacoes);
                                    
                                    recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                    recyclerView.SetAdapter(this.adapter);

                                    adapter.OnConfirmVisitationClick += (position) =>
                                    {
                                        // The visit is captured at click time, so a later list
                                        // refresh doesn't change which id_visitacao is sent on
                                        // confirm.
                                        var item = this.visitacoes[position];
                                        var fragment = new PerformOperationFragment(this, this.usuario, "Visit the property", 1, 0, null, null, null, null);

                                        fragment.Show(this.SupportFragmentManager, "performOperation");
                                        fragment.OnConfirm += delegate
                                        {
                                            fragment.Dismiss();

                                            // The review overlay is shown before the request
                                            // starts, so the progress area is visible while the
                                            // server replies.
                                            this.reviewLayout.Visibility = ViewStates.Visible;

                                            this.asyncSetImobCorretagemRealizarVisitacao(this.usuario.empresa.id_empresa, item.id_visitacao);
                                        };
                                    };
                                }
                                else
                                {
                                    this.adapter.UpdateItems(response.visitacoes);
                                    this.adapter.NotifyDataSetChanged();
                                }
                            }, null);
                        }
                        else
                        {
                            // Throwing sends unknown codes into the same catch as parse failures,
                            // so one dialog handles both.
                            throw new Exception("Retorno inválido: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be dismissed. "Try Again" repeats the load with the
                        // same ids, and "Cancel" closes the screen.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alertConfirmacao = new AlertDialog.Builder(this);
                            alertConfirmacao.SetTitle("Warning!");
                            alertConfirmacao.SetCancelable(false);
                            alertConfirmacao.SetMessage("Unable to get data. Please, verify your connection and try again. If persists, contact us.");
                            alertConfirmacao.SetPositiveButton("Try Again", (sender, e) =>
                            {
                                this.asyncGetImobOfertaCorretagemVisitacoes(id_empresa, id_corretagem);
                            });
                            alertConfirmacao.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            alertConfirmacao.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Runs the chosen visit on the server and follows the same background and post pattern as
        /// the load. An "ok" reply carries the new turns and money, whether a purchase happened,
        /// the commission and a feedback message.
        /// </summary>
        public async void asyncSetImobCorretagemRealizarVisitacao(int id_empresa, int id_visitacao)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                ImobApi imobApi = new ImobApi(new GameApi());
                var responseContent = imobApi.SetImobCorretagemRealizarVisitacao(this.usuario, this.loginHelper, id_empresa, this.imovel.id_corretagem.Value, id_visitacao).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        var anonymousType = new
                        {
                            retorno = "",
                            turnos = 0,
                            dinheiro = 0.0,
                            compra_realizada = false,
                            vr_comissao = 0.0,
                            feedback_msg = "",
                        };
                        var response = JsonConvert.DeserializeAnonymousType(responseContent, anonymousType);

                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                this.loginHelper.ClearUsuario();

                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alertOk = new AlertDialog.Builder(this);
                                alertOk.SetTitle("Warning!");
                                alertOk.SetCancelable(false);
                                alertOk.SetMessage("You don't have enough turns.");
                                alertOk.SetNegativeButton("Cancel", (sender, e) =>
                                {
                                    Finish();
                                });
                                alertOk.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                // The server's totals replace the cached values and are persisted,
                                // so the header here and the one shown by OnStart agree. The
                                // progress sequence starts only after this.
                                this.usuario.personagem.turnos = response.turnos;
                                this.usuario.empresa.dinheiro = response.dinheiro;
                                this.loginHelper.SetUsuario(this.usuario, save: true);

                                this.turnsText.Text = response.turnos.ToString();
                                this.balanceText.Text = MaskHelper.ToMoney(response.dinheiro, minValueToFormat: 99999);

                                this.toggleBrokerageStatus(response.compra_realizada, response.vr_comissao, response.feedback_msg);
                            }, null);
                        }
                        else
                        {
                            // Like the load, any other retorno falls through to the retry dialog.
                            // Retrying sends the same visit again.
                            throw new Exception("Retorno inválido: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alertConfirmacao = new AlertDialog.Builder(this);
                            alertConfirmacao.SetTitle("Warning!");
                            alertConfirmacao.SetCancelable(false);
                            alertConfirmacao.SetMessage("Unable to get data. Please, verify your connection and try again. If persists, contact us.");
                            alertConfirmacao.SetPositiveButton("Try Again", (sender, e) =>
                            {
                                this.asyncSetImobCorretagemRealizarVisitacao(id_empresa, id_visitacao);
                            });
                            alertConfirmacao.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            alertConfirmacao.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Saves the user as JSON under "savedUsuario", the key OnCreate reads when the activity is
        /// recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (this.usuario != null)
            {
                String serializedUsuario = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", serializedUsuario);
            }
        }

        /// <summary>
        /// Only the relogin request is handled. Result.Ok reloads the list with the stored company
        /// and brokerage ids, and any other result closes the screen.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                if (resultCode == Result.Ok)
                {
                    this.asyncGetImobOfertaCorretagemVisitacoes(this.usuario.empresa.id_empresa, this.imovel.id_corretagem.Value);
                }
                else
                {
                    Finish();
                }
            }
        }
	}
}
