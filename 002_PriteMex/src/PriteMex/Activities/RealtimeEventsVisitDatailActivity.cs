/*
 * Shows one business visit, passed as JSON in the "visitJson" extra, with its visitor count, round
 * and local time, then loads that visit's feedback list. OnCreate restores the user from saved
 * state or sends the app to MainActivity, fills the header and calls asyncGetFeedbacksVisita. That
 * method calls GameApi on a worker thread and posts the result to the UI thread: "ok" fills the
 * ListView or shows the empty-list text, "unauthorized" clears the user and starts MainActivity
 * for a result, and anything else shows a retry dialog. OnSaveInstanceState stores the user as
 * JSON under "savedUsuario" for OnCreate to read back.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using PriteMex.Helpers;
using PriteMex.Api;
using PriteMex.Models;
using Newtonsoft.Json;
using PriteMex.Adapters;
using AndroidX.AppCompat.App;

namespace PriteMex.Activities
{
    [Activity(Label = "RealtimeEventsVisitDatailActivity")]
    public class RealtimeEventsVisitDatailActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        LoginHelper loginHelper;
        Models.Usuario usuario;

        /// <summary>
        /// These three views are kept in fields because the posted callbacks in
        /// asyncGetFeedbacksVisita change them after OnCreate has returned.
        /// </summary>
        ProgressBar loader;
        TextView emptyListText;
        ListView feedbackList;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.realtime_events_visit_datail);

            loginHelper = new LoginHelper(this);

            // The saved user is restored into LoginHelper before GetUsuario reads it.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");

                if (savedUsuario != null)
                {
                    var savedUsuarioObj = JsonConvert.DeserializeObject<Usuario>(savedUsuario);
                    loginHelper.SetUsuario(savedUsuarioObj, true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // Every later step needs usuario, so without one the screen redirects and stops.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.close_btn);
            var titleText = FindViewById<TextView>(Resource.Id.title_text);
            var roundText = FindViewById<TextView>(Resource.Id.round_text);
            var hourText = FindViewById<TextView>(Resource.Id.hour_text);
            emptyListText = FindViewById<TextView>(Resource.Id.empty_list_text);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            feedbackList = FindViewById<ListView>(Resource.Id.feedback_list);

            closeBtn.Click += (e, i) => {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                Finish();
            };

            // Get visit data
            var visit = JsonConvert.DeserializeObject<VisitaEmpresa>(Intent.GetStringExtra("visitJson"));

            // (1 or more) business visit
            titleText.Text = visit.qtde_visitantes == 1 ? "1 new visitor" : $"{visit.qtde_visitantes} visitors";
            // For example, 1 visitor gives "1 new visitor in your business." and 3 give "3
            // visitors in your business.".
            titleText.Text += " in your business.";

            // Round (1, 2, 3, ...)
            roundText.Text = $"Round {visit.rodada}";

            // Visit time (14:35, 08:40, ...)
            visit.datareg = DateTimeHelper.AdjustTimeZone(visit.datareg);
            // AdjustTimeZone's result overwrites visit.datareg, and "HH:mm" gives a 24-hour time
            // such as 14:35.
            hourText.Text = visit.datareg.ToString("HH:mm");

            // Async get visit feedbacks
            asyncGetFeedbacksVisita(visit.id_empresa, visit.id_visita);
        }

        /// <summary>
        /// async void running the blocking API call inside Task.Run; UI updates go through
        /// Application.SynchronizationContext.Post, and "Try Again" calls this method again with
        /// the same ids.
        /// </summary>
        public async void asyncGetFeedbacksVisita(int id_empresa, int id_visita) {
            var task = Task.Run(() => {
                var gameApi = new GameApi();
                var responseJson = gameApi.GetEmpresaFeedbacksVisita(usuario, loginHelper, id_empresa, id_visita).Result;

                // A finishing activity ignores the response.
                if (IsFinishing)
                    return;

                try {
                    var respDef = new { retorno = "", feedbacks = new System.Collections.Generic.List<FeedbackVisitaEmpresa>() };
                    var response = JsonConvert.DeserializeAnonymousType(responseJson, respDef);

                    if (response.retorno == "unauthorized") {
                        // User unauthorized
                        Application.SynchronizationContext.Post(e => {
                            loginHelper.ClearUsuario();
                            StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                    } else if (response.retorno == "ok") {
                        // Success!
                        Application.SynchronizationContext.Post(e => {
                            // The loader is hidden before the empty check so both outcomes remove
                            // it.
                            loader.Visibility = ViewStates.Gone;

                            // No feedbacks informed in visit
                            if (response.feedbacks.Count == 0) {
                                // With no feedbacks the list keeps no adapter and only the
                                // empty-list text is shown.
                                emptyListText.Visibility = ViewStates.Visible;
                                return;
                            }

                            feedbackList.Adapter = new RealtimeEventsVisitFeedbackAdapter(this, response.feedbacks);
                        }, null);
                    } else {
                        // Unknown retorno values fall into the catch below and get the same retry
                        // dialog as network errors.
                        throw new Exception("Invalid return: " + response.retorno);
                    }
                } catch (Exception ex) {
                    // Application generic error
                    Application.SynchronizationContext.Post(e => {
                        var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetCancelable(false);
                        // Not cancelable: the user must pick "Try Again" or "Cancel", and Cancel
                        // closes the screen.
                        alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");

                        alert.SetPositiveButton("Try Again", (sender, args) => {
                            asyncGetFeedbacksVisita(id_empresa, id_visita);
                        });

                        alert.SetNegativeButton("Cancel", (sender, args) => {
                            Finish();
                        });

                        alert.Show();
                    }, null);
                }
            });

            await task;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // usuario is null only when OnCreate redirected to login, and then nothing is saved.
            if (usuario != null)
            {
                var usuarioSerialized = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioSerialized);
            }
        }
    }
}
