/*
 * Shows one residence listing offer passed in as JSON and lets the player reject it, or pay to
 * have it evaluated and then accept it, through the game API. Each choice goes through a
 * PerformOperationFragment confirmation, then an async method that calls ImobApi on a pool thread
 * and posts every UI change back through the application synchronization context. An evaluation
 * result starts a timed four-step status animation, after which the score and prices fade in with
 * accept and reject buttons. The logged-in user comes from LoginHelper, or from the instance-state
 * bundle after recreation. An "unauthorized" reply sends the player to MainActivity, and a
 * successful relogin repeats the offer call with the stored avaliar flag.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using Newtonsoft.Json;
using Android.Views.Animations;
using Android.Animation;
using PriteMex.Fragments;
using System.Collections.Generic;
using PriteMex.Models;
using PriteMex.Api;
using PriteMex.Helpers;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    /// <summary>
    /// AdjustResize makes the window shrink rather than pan when the soft keyboard opens.
    /// </summary>
    [Activity(Label = "RealestateCaptationDetailActivity", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class RealestateCaptationDetailActivity : AppCompatActivity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;
        private TextView turnsText;
        private ResidenciaImobiliaria imovel;
        private Button rejectBtn;
        private Button reviewBtn;
        private ProgressBar loader;
        private ScrollView reviewLayout;
        /// <summary>
        /// Holds the last confirmed choice, true for evaluate and false for reject;
        /// OnActivityResult reuses it to repeat the same offer call after a relogin.
        /// </summary>
        private bool avaliar;
        /// <summary>
        /// The one pulsing colour animator for the current status icon; it is cancelled before a
        /// new one starts and when the animation is skipped.
        /// </summary>
        private ObjectAnimator anim1;
        /// <summary>
        /// Filled by toggleReviewStatus; index i in this list and in statusSeqsList refers to the
        /// same evaluation step, and skipReviewAnimation expects four entries in each.
        /// </summary>
        private List<ImageView> statusIconsList;
        private List<LinearLayout> statusSeqsList;
        private TextView reviewStatusText;
        private ProgressBar reviewStatusLoader;
        private Button skipAnimationBtn;
        /// <summary>
        /// Set by skipReviewAnimation and read by the background loop in toggleReviewStatus before
        /// each step; nothing in this class sets it back to false.
        /// </summary>
        private bool cancelResultAnim = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The generic game layout supplies the header and a NestedScrollView; the detail
            // layout is inflated without a root and appended, so later FindViewById calls on the
            // activity find views from both layouts.
            SetContentView(Resource.Layout.activity_game_generic);
            var container = FindViewById<AndroidX.Core.Widget.NestedScrollView>(Resource.Id.Container);
            View v = ((LayoutInflater)this.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.activity_realestate_captation_detail, null);

            container.SetBackgroundColor (Color.ParseColor("#fcfcfc"));
            container.AddView(v);

            this.loginHelper = new LoginHelper(this);
            // After recreation, the user serialized in OnSaveInstanceState is put back into
            // LoginHelper before it is read, so the screen keeps the same user.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");

                if (savedUsuario != null)
                {
                    this.loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            this.usuario = this.loginHelper.GetUsuario();

            // With no user, control returns to MainActivity; the return stops the rest of setup,
            // which dereferences usuario.
            if (this.usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.CloseBtn);

            var mainText = FindViewById<TextView>(Resource.Id.MainTxt);
            var typeText = FindViewById<TextView>(Resource.Id.TypeTxt);
            var regionText = FindViewById<TextView>(Resource.Id.RegionTxt);
            var areaText = FindViewById<TextView>(Resource.Id.AreaTxt);
            var bedsText = FindViewById<TextView>(Resource.Id.BedsTxt);
            var bathsText = FindViewById<TextView>(Resource.Id.BathsTxt);
            var noReviewText = FindViewById<TextView>(Resource.Id.NoReviewTxt);
            var starIcon = FindViewById<ImageView>(Resource.Id.StarIcon);
            var reviewText = FindViewById<TextView>(Resource.Id.ReviewTxt);
            var valueText = FindViewById<TextView>(Resource.Id.ValueTxt);

            reviewLayout = FindViewById<ScrollView> (Resource.Id.ReviewLayout);
            rejectBtn = FindViewById<Button> (Resource.Id.RejectBtn);
            reviewBtn = FindViewById<Button> (Resource.Id.ReviewBtn);
            loader = FindViewById<ProgressBar> (Resource.Id.Loader);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1, (float)0.8));
                this.Finish ();
            };

            // The residence arrives as JSON in the "buildingJson" extra and is kept for the API
            // calls, which send its id_residencia.
            imovel = JsonConvert.DeserializeObject<ResidenciaImobiliaria>(Intent.GetStringExtra("buildingJson"));

            // PadLeft pads to at least five digits: id 42 gives "Residence #00042", and longer ids
            // are unchanged.
            mainText.Text = "Residence #" + imovel.id_residencia.ToString ().PadLeft (5, '0');
            typeText.Text = imovel.dtipo_residencia;
            // Shortens the region label, so "Zona Sul" becomes "Zn Sul".
            regionText.Text = imovel.dregiao.Replace ("Zona", "Zn");
            areaText.Text = imovel.area_util_construida.ToString () + " m²";
            // The plural is used only above one, so 0 rooms reads "0 bed" and 3 reads "3 beds".
            bedsText.Text = imovel.qtde_quartos.ToString () + (imovel.qtde_quartos > 1 ? " beds" : " bed");
            bathsText.Text = imovel.qtde_banheiros.ToString () + (imovel.qtde_banheiros > 1 ? " baths" : " bath");
            // Shows a dash when the residence has no suggested price.
            valueText.Text = !imovel.preco_sugerido.HasValue ? "-" : MaskHelper.ToMoney((double)imovel.preco_sugerido.Value, 100000);

            // A score already on the residence means it was evaluated earlier, so the score badge
            // is shown and the review panel jumps straight to its final state with no step
            // animation.
            if (!imovel.pontuacao.HasValue)
            {
                noReviewText.Visibility = ViewStates.Visible;
                starIcon.Visibility = ViewStates.Gone;
                reviewText.Visibility = ViewStates.Gone;
            }
            else
            {
                noReviewText.Visibility = ViewStates.Gone;
                starIcon.Visibility = ViewStates.Visible;
                reviewText.Visibility = ViewStates.Visible;
                // N1 gives one decimal, so a score of 7.26 shows as "7.3".
                reviewText.Text = ((double)imovel.pontuacao.Value).ToString ("N1");
                reviewLayout.Visibility = ViewStates.Visible;
                this.toggleReviewStatus((double)imovel.pontuacao.Value, (double)imovel.preco_m2.Value, (double)imovel.preco_sugerido.Value, true);
            }

            // Rejecting needs confirmation first; the handler is attached after Show and runs only
            // when the player confirms in the fragment.
            rejectBtn.Click += (e, i) =>
            {
                rejectBtn.StartAnimation(new AlphaAnimation(1, (float)0.8));
                var fragment = new PerformOperationFragment(this, this.usuario, "Reject listing offer");

                fragment.Show (this.SupportFragmentManager, "performOperation");

                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss ();

                    // Both action buttons are hidden and the loader is shown, so the same request
                    // cannot be sent twice while it is pending.
                    reviewBtn.Visibility = ViewStates.Gone;
                    rejectBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    // Stored in the field, not only passed on, so that OnActivityResult can repeat
                    // this exact call after a relogin.
                    avaliar = false;

                    this.asyncSetImobOfertaCaptacao(this.usuario.empresa.id_empresa, avaliar);
                };
            };

            // Same flow as reject, but with avaliar set to true, so a successful reply opens the
            // review panel instead of closing the screen.
            reviewBtn.Click += (e, i) =>
            {
                reviewBtn.StartAnimation(new AlphaAnimation(1, (float)0.8));
                var fragment = new PerformOperationFragment(this, this.usuario, "Evaluate listing offer");

                fragment.Show (this.SupportFragmentManager, "performOperation");

                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss ();

                    reviewBtn.Visibility = ViewStates.Gone;
                    rejectBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    avaliar = true;

                    this.asyncSetImobOfertaCaptacao(this.usuario.empresa.id_empresa, avaliar);
                };
            };
        }

        /// <summary>
        /// The header is refilled each time the activity becomes visible; turnsText is kept in a
        /// field because a successful API reply also updates it.
        /// </summary>
        protected override void OnStart ()
        {
            base.OnStart ();

            var roundText = FindViewById<TextView>(Resource.Id.Round);
            turnsText = FindViewById<TextView>(Resource.Id.Turns);
            var mainMoneyText = FindViewById<TextView>(Resource.Id.MainMoney);
            var mainCompanyText = FindViewById<TextView>(Resource.Id.MainCompany);

            roundText.Text = this.usuario.rodada.ToString ();
            turnsText.Text = this.usuario.personagem.turnos.ToString ();
            mainMoneyText.Text = MaskHelper.ToMoney (this.usuario.empresa.dinheiro, 99999);
            mainCompanyText.Text = "$ Business";
        }

        /// <summary>
        /// The flag is set first so the background loop in toggleReviewStatus posts no further
        /// steps; then the running pulse is stopped, all four steps are marked done, and the values
        /// are shown at once.
        /// </summary>
        public void skipReviewAnimation(double pontuacao, double preco_m2, double preco_sugerido)
        {
            this.cancelResultAnim = true;

            if (this.anim1 != null)
            {
                if (this.anim1.IsRunning)
                {
                    this.anim1.Cancel();
                }
            }

            // Four matches the sizes of the lists built in toggleReviewStatus, which must run
            // before this method.
            for (int i = 0; i < 4; i++)
            {
                this.statusIconsList[i].SetImageResource(Resource.Drawable.circle);
                this.statusIconsList[i].SetColorFilter(Color.ParseColor("#B700CC"));
                this.statusSeqsList[i].Visibility = ViewStates.Visible;
            }

            this.skipAnimationBtn.Visibility = ViewStates.Gone;
            this.reviewStatusLoader.Visibility = ViewStates.Gone;
            this.reviewStatusText.Text = "Evaluation completed";

            this.showReviewValues(pontuacao, preco_m2, preco_sugerido);
        }

        /// <summary>
        /// Looks up the status views, keeps the text, loader, skip button and step lists in fields
        /// for skipReviewAnimation, and then either finishes at once or runs the timed steps.
        /// </summary>
        public void toggleReviewStatus(double pontuacao, double preco_m2, double preco_sugerido, bool skipAnimation = false)
        {
            var iconStatus1 = FindViewById<ImageView> (Resource.Id.IconStatus1);
            var iconStatus2 = FindViewById<ImageView> (Resource.Id.IconStatus2);
            var iconStatus3 = FindViewById<ImageView> (Resource.Id.IconStatus3);
            var iconStatus4 = FindViewById<ImageView> (Resource.Id.IconStatus4);
            var seqStatus1 = new LinearLayout (this);
            var seqStatus2 = FindViewById<LinearLayout> (Resource.Id.SeqStatus2);
            var seqStatus3 = FindViewById<LinearLayout> (Resource.Id.SeqStatus3);
            var seqStatus4 = FindViewById<LinearLayout> (Resource.Id.SeqStatus4);
            this.reviewStatusText = FindViewById<TextView> (Resource.Id.ReviewStatusTxt);
            this.reviewStatusLoader = FindViewById<ProgressBar> (Resource.Id.ReviewStatusLoader);
            this.skipAnimationBtn = FindViewById<Button> (Resource.Id.SkipAnimationBtn);

            // One message per step, in the order the icons are lit; index i of this list pairs
            // with index i of statusIconsList.
            var statusTexts = new List<string>();
            statusTexts.Add ("Going to the property");
            statusTexts.Add ("Evaluating the floor plan of the property");
            statusTexts.Add ("Evaluating structural conditions and finishes");
            statusTexts.Add ("Evaluating location and other aspects");

            this.statusIconsList = (new List<ImageView> () { iconStatus1, iconStatus2, iconStatus3, iconStatus4 });
            this.statusSeqsList = (new List<LinearLayout> () { seqStatus1, seqStatus2, seqStatus3, seqStatus4 });

            // The skip button's handler captures the three values so it can show the final result
            // without another request.
            this.skipAnimationBtn.Click += (e, i) =>
            {
                this.skipReviewAnimation(pontuacao, preco_m2, preco_sugerido);
            };

            // Used from OnCreate when the residence already has a score.
            if (skipAnimation)
            {
                this.skipReviewAnimation (pontuacao, preco_m2, preco_sugerido);
                return;
            }

            // Runs five ticks 1750 ms apart on a pool thread. Ticks 0 to 3 are posted to the UI
            // thread to show a step message, light that step's icon and start its pulse; tick 4
            // stops the pulse and shows the values, about 4 × 1750 = 7000 ms after the start.
            Task.Run(async () =>
            {
                for (int i = 0, im = 5; i < im; ++i)
                {
                    // Checked before each post, so pressing skip stops later steps; a step already
                    // posted to the UI thread still runs.
                    if (this.cancelResultAnim)
                    {
                        break;
                    }
                    
                    // View changes must happen on the UI thread, so each step is posted through
                    // the application's synchronization context rather than run on the pool
                    // thread.
                    Android.App.Application.SynchronizationContext.Post(_ =>
                    {
                        if (i > 3)
                        {
                            this.anim1.Cancel ();

                            this.skipAnimationBtn.Visibility = ViewStates.Gone;
                            this.reviewStatusLoader.Visibility = ViewStates.Gone;
                            this.reviewStatusText.Text = "Evaluation completed";

                            this.showReviewValues (pontuacao, preco_m2, preco_sugerido);
                            return;
                        }

                        this.reviewStatusText.Text = statusTexts[i];
               
                        this.statusIconsList[i].SetImageResource(Resource.Drawable.circle);
                        this.statusIconsList[i].SetColorFilter(Color.ParseColor("#B700CC"));
                        this.statusSeqsList[i].Visibility = ViewStates.Visible;

                        if (this.anim1 != null)
                        {
                            if (this.anim1.IsRunning)
                            {
                                this.anim1.Cancel();
                            }
                        }

                        // Animates the icon's colorFilter through four shades of purple;
                        // ArgbEvaluator blends them as colours rather than as plain integers.
                        this.anim1 = ObjectAnimator.OfInt (this.statusIconsList [i], "colorFilter", Color.ParseColor("#b700cc"), Color.ParseColor("#a400b7"), Color.ParseColor("#9200a3"), Color.ParseColor("#80008e"));
                        this.anim1.SetDuration (750);
                        this.anim1.SetEvaluator(new ArgbEvaluator());
                        // Reverse mode with an infinite repeat count makes the icon pulse back and
                        // forth until the animator is cancelled.
                        this.anim1.RepeatMode = ValueAnimatorRepeatMode.Reverse;
                        this.anim1.RepeatCount = ValueAnimator.Infinite;
                        this.anim1.Start ();

                    }, null);

                    await Task.Delay (1750);
                }
            });
        }

        /// <summary>
        /// Fills in the score, the price per m² and the suggested offer, fades the four result rows
        /// in one after another, and wires the accept and reject buttons.
        /// </summary>
        public void showReviewValues(double pontuacao, double preco_m2, double preco_sugerido)
        {
            var reviewLayout1 = FindViewById<LinearLayout> (Resource.Id.ReviewLayout1);
            var reviewLayout2 = FindViewById<LinearLayout> (Resource.Id.ReviewLayout2);
            var reviewLayout3 = FindViewById<LinearLayout> (Resource.Id.ReviewLayout3);
            var reviewLayout4 = FindViewById<LinearLayout> (Resource.Id.ReviewLayout4);
            var reviewValue = FindViewById<TextView> (Resource.Id.ReviewValue);
            var m2Value = FindViewById<TextView> (Resource.Id.M2Value);
            var offerValue = FindViewById<TextView> (Resource.Id.OfferValue);
            var rejectReviewBtn = FindViewById<Button> (Resource.Id.RejectReviewBtn);
            var acceptReviewBtn = FindViewById<Button> (Resource.Id.AcceptReviewBtn);
            var reviewLoader = FindViewById<ProgressBar> (Resource.Id.ReviewLoader);

            var layoutsList = new List<LinearLayout>();
            layoutsList.Add (reviewLayout1);
            layoutsList.Add (reviewLayout2);
            layoutsList.Add (reviewLayout3);
            layoutsList.Add (reviewLayout4);

            // N2 gives two decimals, so a score of 7.256 shows as "7.26".
            reviewValue.Text = pontuacao.ToString ("N2");
            m2Value.Text = MaskHelper.ToMoney (preco_m2, 1000, true);
            offerValue.Text = MaskHelper.ToMoney (preco_sugerido, 1000);

            // A new row starts fading every 700 ms and each fade lasts 1000 ms, so the fades
            // overlap; the fourth starts at about 2100 ms and ends at about 3100 ms.
            Task.Run(async () =>
            {
                for (int i = 0, im = 4; i < im; ++i)
                {
                    Android.App.Application.SynchronizationContext.Post(_ =>
                    {
                        var l = layoutsList [i];
                        // Alpha is set to zero before the row is made visible, so the row does not
                        // flash at full opacity before its fade starts.
                        l.Alpha = 0.0f;
                        l.Visibility = ViewStates.Visible;
                        // SetListener(null) clears any listener left on the view's animator, so
                        // none runs when this fade ends.
                        l.Animate().Alpha(1.0f).SetDuration(1000).SetListener(null);
                    }, null);

                    await Task.Delay (700);
                }
            });

            // Rejecting from the result panel reuses the first reject button; PerformClick runs
            // that button's handler even though the button is hidden, which opens the same
            // confirmation and sends avaliar false.
            rejectReviewBtn.Click += (e, i) =>
            {
                rejectReviewBtn.StartAnimation(new AlphaAnimation(1, (float)0.8));
                rejectReviewBtn.Visibility = ViewStates.Gone;
                acceptReviewBtn.Visibility = ViewStates.Gone;
                reviewLoader.Visibility = ViewStates.Visible;
                this.rejectBtn.PerformClick ();
            };

            // Accepting is confirmed in a fragment, then sent with asyncSetImobAceitarCaptacao,
            // which closes the screen when it succeeds.
            acceptReviewBtn.Click += (e, i) =>
            {
                acceptReviewBtn.StartAnimation(new AlphaAnimation(1, (float)0.8));
                var fragment = new PerformOperationFragment(this, this.usuario, "Accept listing offer");

                fragment.Show (this.SupportFragmentManager, "performOperation");

                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss ();

                    rejectReviewBtn.Visibility = ViewStates.Gone;
                    acceptReviewBtn.Visibility = ViewStates.Gone;
                    reviewLoader.Visibility = ViewStates.Visible;

                    this.asyncSetImobAceitarCaptacao(this.usuario.empresa.id_empresa);
                };
            };
        }

        /// <summary>
        /// Being async void, this is started without being awaited by any caller. The API call
        /// blocks on Result inside Task.Run, and its reply is handled only if the activity is not
        /// already finishing.
        /// </summary>
        public async void asyncSetImobOfertaCaptacao(int id_empresa, bool avaliar)
        {
            await Task.Run(() =>
            {
                var i = new ImobApi (new GameApi());
                string result = i.SetImobOfertaCaptacao(this.usuario, this.loginHelper, id_empresa, this.imovel.id_residencia, avaliar).Result;
                
                if (this.IsFinishing)
                {
                    return;
                }

                try
                {
                    // This anonymous object only serves as the type template for
                    // DeserializeAnonymousType; fields missing from the reply keep their zero
                    // defaults.
                    var definition = new
                    {
                        retorno = "",
                        turnos = 0,
                        pontuacao = (double)0,
                        preco_m2 = (double)0,
                        preco_sugerido = (double)0
                    };

                    var response = JsonConvert.DeserializeAnonymousType(result, definition);

                    // Clears the stored user and asks MainActivity for a login; OnActivityResult
                    // handles the result.
                    if (response.retorno == "unauthorized")
                    {
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            this.loginHelper.ClearUsuario();
                            this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);

                        return;
                    }

                    // Not enough turns: the dialog cannot be dismissed by tapping outside it, and
                    // its only button closes the screen.
                    if (response.retorno == "turno-insuficiente")
                    {
                        Android.App.Application.SynchronizationContext.Post (_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("You don't have enough turns.");
                            alert.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs e)
                            {
                                this.Finish();
                            });
                            alert.Show ();
                        }, null);

                        return;
                    }

                    // Throwing sends any status other than these, and any JSON parse error, to the
                    // catch below, which offers a retry.
                    if (response.retorno != "ok")
                    {
                        throw new Exception ("Retorno inválido: " + response.retorno);
                    }

                    Android.App.Application.SynchronizationContext.Post (_ =>
                    {
                        // The turn count from the server is written to the user, saved through
                        // LoginHelper, and shown in the header.
                        this.usuario.personagem.turnos = response.turnos;
                        this.loginHelper.SetUsuario (this.usuario, true);
                        turnsText.Text = response.turnos.ToString ();
             
                        // Uses the avaliar parameter, not the field, to choose between showing the
                        // evaluation and closing with a toast.
                        if (avaliar)
                        {
                            this.reviewLayout.Visibility = ViewStates.Visible;
                            this.toggleReviewStatus (response.pontuacao, response.preco_m2, response.preco_sugerido);
                        }
                        else
                        {
                            Toast.MakeText (this, "Operation successful.", ToastLength.Short).Show ();
                            this.Finish ();
                        }
                    }, null);
                }
                catch (Exception)
                {
                    // Try Again calls this method again with the same company id and flag; Cancel
                    // closes the screen.
                    Android.App.Application.SynchronizationContext.Post (_ =>
                    {
                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetCancelable(false);
                        alert.SetMessage("Unable to get data. Please, verify your connection and try again. If persists, contact us");
                        alert.SetPositiveButton("Try Again", (EventHandler<DialogClickEventArgs>)((object sender, DialogClickEventArgs e) =>
                        {
                            this.asyncSetImobOfertaCaptacao (id_empresa, avaliar);
                        }));
                        alert.SetNegativeButton("Cancel", (EventHandler<DialogClickEventArgs>)((object sender, DialogClickEventArgs e) =>
                        {
                            this.Finish ();
                        }));
                        alert.Show ();
                    }, null);
                }
            });
        }

        /// <summary>
        /// Works like asyncSetImobOfertaCaptacao, but the reply carries only the status and the
        /// turn count, and success always shows a toast and closes the screen.
        /// </summary>
        public async void asyncSetImobAceitarCaptacao(int id_empresa)
        {
            await Task.Run(() =>
            {
                var i = new ImobApi (new GameApi());
                string result = i.SetImobAceitarCaptacao (this.usuario, this.loginHelper, id_empresa, this.imovel.id_residencia).Result;
                
                if (this.IsFinishing)
                {
                    return;
                }

                try
                {
                    var definition = new
                    {
                        retorno = "",
                        turnos = 0
                    };

                    var response = JsonConvert.DeserializeAnonymousType(result, definition);

                    if (response.retorno == "unauthorized")
                    {
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            this.loginHelper.ClearUsuario();
                            this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);

                        return;
                    }

                    if (response.retorno == "turno-insuficiente")
                    {
                        Android.App.Application.SynchronizationContext.Post (_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("You don't have enough turns.");
                            // Choosing this button closes the screen, just as the cancel button in
                            // the offer flow does.
                            alert.SetNegativeButton("Cancelar", delegate (object sender, DialogClickEventArgs e)
                            {
                                this.Finish();
                            });
                            alert.Show ();
                        }, null);

                        return;
                    }

                    if (response.retorno != "ok")
                    {
                        throw new Exception ("Retorno inválido: " + response.retorno);
                    }

                    Android.App.Application.SynchronizationContext.Post (_ =>
                    {
                        this.usuario.personagem.turnos = response.turnos;
                        this.loginHelper.SetUsuario (this.usuario, true);

                        Toast.MakeText (this, "Operation successful.", ToastLength.Short).Show ();
                        this.Finish ();
                    }, null);
                }
                catch (Exception)
                {
                    Android.App.Application.SynchronizationContext.Post (_ =>
                    {
                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetCancelable(false);
                        alert.SetMessage("Unable to get data. Please, verify your connection and try again. If persists, contact us.");
                        alert.SetPositiveButton("Try Again", (EventHandler<DialogClickEventArgs>)((object sender, DialogClickEventArgs e) =>
                        {
                            // Try Again repeats the accept request with the same company id.
                            this.asyncSetImobAceitarCaptacao(id_empresa);
                        }));
                        alert.SetNegativeButton("Cancel", (EventHandler<DialogClickEventArgs>)((object sender, DialogClickEventArgs e) =>
                        {
                            this.Finish ();
                        }));
                        alert.Show ();
                    }, null);
                }
            });
        }

        /// <summary>
        /// Saves the user under "savedUsuario", the key OnCreate reads back after recreation.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (this.usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        /// <summary>
        /// Both API methods start the same relogin request. A successful relogin always repeats the
        /// offer call with the stored avaliar flag, any other relogin result closes the screen, and
        /// other request codes are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                this.asyncSetImobOfertaCaptacao(this.usuario.empresa.id_empresa, this.avaliar);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                this.Finish ();
            }
        }
    }
}
