/*
 * Loads one in-game email by id and shows its sender, subject, time, body and a sender avatar.
 * OnCreate restores the logged-in user, sends the app back to MainActivity if there is none, binds
 * the views and starts the fetch with the "id_email" extra. The fetch waits for the API on a
 * background thread, parses a reply made of a retorno status and an Email, and posts every view
 * change back to the UI thread. An "unauthorized" status clears the user and opens MainActivity
 * for relogin. An unknown status or a parsing failure shows a dialog that retries the fetch or
 * closes the screen.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "EmailMessageActivity")]
    public class EmailMessageActivity : Activity
    {
        /// <summary>
        /// Session state: usuario is set once in OnCreate, sent with the API request and written
        /// out in OnSaveInstanceState.
        /// </summary>
        private LoginHelper loginHelper;
        private Usuario usuario;

        private ProgressBar loader;
        private ScrollView scrollView;

        private ImageView senderImg;
        private TextView senderText;
        private TextView subjectText;
        private TextView registryText;
        private TextView messageText;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.email_message_activity);

            // Setta objeto de login
            loginHelper = new LoginHelper(this);
            // After the activity is recreated, the user saved by OnSaveInstanceState is put back
            // into the helper before GetUsuario reads it.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            // Resgata usuario logado
            usuario = loginHelper.GetUsuario();

            // Without a user the API cannot be called, so the screen hands over to MainActivity
            // and returns before any view is bound or any request starts.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            // Botao de voltar
            var closeBtn = FindViewById<ImageView>(Resource.Id.backButton);

            // Carregamento
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            scrollView = FindViewById<ScrollView>(Resource.Id.content);

            senderImg = FindViewById<ImageView>(Resource.Id.mail_sender_img);
            senderText = FindViewById<TextView>(Resource.Id.sender_txt);
            subjectText = FindViewById<TextView>(Resource.Id.mail_subject_txt);
            registryText = FindViewById<TextView>(Resource.Id.mail_registry_txt);
            messageText = FindViewById<TextView>(Resource.Id.mail_message_txt);

            // Fades the back button to 0.8 alpha as press feedback, then closes the screen.
            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1, 0.8f));

                Finish();
            };

            // Falls back to 0 when the extra is missing; the value is passed to the API unchanged.
            int id_email = Intent.GetIntExtra("id_email", 0);

            asyncGetPersonagemEmail(id_email);
            
        }

        /// <summary>
        /// This is async void, so callers cannot await it or catch its errors. Blocking on .Result
        /// inside Task.Run keeps the network wait off the UI thread.
        /// </summary>
        public async void asyncGetPersonagemEmail(int id_email)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string result = gameApi.GetPersonagemEmail(this.usuario, loginHelper, id_email).Result;
                // If the activity is closing while the request was in flight, parsing and all UI
                // work are skipped.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template object that gives DeserializeAnonymousType the shape of the
                        // reply; its values are replaced by the parsed ones.
                        var response = new { retorno = "", email = new Email() };
                        response = JsonConvert.DeserializeAnonymousType(result, response);

                        if (response.retorno == "unauthorized")
                        {
                            // Views and activity starts must run on the UI thread, so the work is
                            // posted to the application's synchronization context.
                            Application.SynchronizationContext.Post(e =>
                            {
                                loginHelper.ClearUsuario();

                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);

                            return;
                        } else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(e =>
                            {
                                // Shifts the registration time with DateTimeHelper before it is
                                // formatted for display.
                                response.email.datareg = DateTimeHelper.AdjustTimeZone(response.email.datareg);

                                loader.Visibility = ViewStates.Gone;
                                scrollView.Visibility = ViewStates.Visible;

                                senderText.Text = response.email.remetente;
                                subjectText.Text = response.email.assunto;
                                // Formats the time as, for example, "03/07/24, 14:05".
                                registryText.Text = response.email.datareg.ToString("MM/dd/yy, HH:mm");
                                messageText.Text = response.email.mensagem;
                                // Loads an avatar picked by the first two characters of the
                                // lowercased sender name, rounds its corners by 12 and puts it in
                                // senderImg.
                                Glide.With(this)
                                .Load("https://i0.wp.com/cdn.auth0.com/avatars/" + response.email.remetente.ToLower().Substring(0,2) + ".png?ssl=1")
                                .Transform(new RoundedCorners(12))
                                .Into(senderImg);

                            }, null);

                            return;
                        }
                        else
                            throw new Exception("Invalid return: " + response.retorno);
                    }
                    catch (Exception)
                    {
                        // Reached on a parsing failure or when the status is neither "ok" nor
                        // "unauthorized". The dialog cannot be cancelled, so the user must retry
                        // or leave.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try Again", (sender, e) => {
                                // Retry runs the whole fetch again with the same email id.
                                asyncGetPersonagemEmail(id_email);
                            });
                            builder.SetNegativeButton("Cancel", (sender, e) => {
                                Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
            
        }
        /// <summary>
        /// Stores the user as JSON under the key that OnCreate reads back, so a recreated screen
        /// keeps its session without asking LoginHelper alone.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (this.usuario != null)
            {
                var savedUsuario = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
