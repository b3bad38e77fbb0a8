/*
 * Shows the entry screen and runs the guest login. Tapping the guest link creates cts, swaps the
 * link for a progress bar and starts asyncLoginGuest. That method reads a device identifier, calls
 * GameApi.LoginGuest on a pool thread and parses the JSON reply. An "ok" reply becomes a Usuario
 * that is handed to LoginHelper before HomeActivity opens; any other reply posts a retry/cancel
 * dialog. CancelLoginGuest cancels and nulls cts, and the background task drops its reply once cts
 * is null.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using System.Threading;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using Android.Provider;

namespace PriteMex
{
    /// <summary>
    /// SplashScreen starts this activity when no UsuarioJson preference is saved.
    /// </summary>
    [Activity(Theme = "@style/AppTheme")]
    public class MainActivity : AppCompatActivity
    {
        /// <summary>
        /// Null while no guest login runs; CancelLoginGuest cancels it and clears it.
        /// </summary>
        CancellationTokenSource cts;
        TextView guestLink;
        ProgressBar guestLoader;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            // Login Buttons
            Button loginButton = FindViewById<Button>(Resource.Id.loginButton);
            Button registerButton = FindViewById<Button>(Resource.Id.registerButton);
            guestLink = FindViewById<TextView>(Resource.Id.guestLink);
            guestLoader = FindViewById<ProgressBar>(Resource.Id.guestLoader);

            loginButton.Click += (e, i) =>
            {
                // Stops a pending guest login, so a later reply is dropped by the cts check.
                if (cts != null)
                {
                    CancelLoginGuest();
                }
                loginButton.StartAnimation(new AlphaAnimation(1f, 0.8f));
                StartActivity(typeof(Activities.LoginActivity));
            };

            registerButton.Click += (e, i) =>
            {
                if (cts != null)
                {
                    CancelLoginGuest();
                }
                registerButton.StartAnimation(new AlphaAnimation(1f, 0.8f));
                StartActivity(typeof(Activities.RegisterActivity));
            };

            guestLink.Click += (e, i) =>
            {
                // Each attempt gets a fresh source; the hidden link cannot be tapped again until
                // CancelLoginGuest shows it.
                cts = new CancellationTokenSource();
                guestLink.Visibility = ViewStates.Gone;
                guestLoader.Visibility = ViewStates.Visible;
                asyncLoginGuest();
            };
        }

        /// <summary>
        /// Declared async void, so the click handler returns at the first await; all UI changes are
        /// posted back to the main context.
        /// </summary>
        protected async void asyncLoginGuest()
        {
            // get device serial
            string serial;
            // Either value is the identifier sent to LoginGuest.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 28) // Android 9
            {
                serial = Settings.Secure.GetString(Application.ContentResolver, Settings.Secure.AndroidId);
            }
            else
            {
                serial = Android.OS.Build.Serial;
            }

            // async http request
            await System.Threading.Tasks.Task.Run(() =>
            {
                // resolve login
                LoginHelper loginHelper = new LoginHelper(this);
                PriteMex.Api.GameApi api = new Api.GameApi();
                // Blocks the pool thread, not the UI thread; cts lets CancelLoginGuest signal the
                // request.
                var result = api.LoginGuest(serial, cts).Result;

                // Drops the reply if the user cancelled meanwhile (cts is null) or the activity is
                // closing.
                if (cts != null && !IsFinishing)
                {
                    // Try to convert server return to valid json
                    try
                    {
                        // Its names and types define the expected JSON; properties absent from the
                        // reply get defaults, so personagem can be null.
                        var jsonTypeResponse = new
                        {
                            retorno = "",
                            access_token = "",
                            refresh_token = "",
                            email = "",
                            usuario = "",
                            rodada = 0,
                            personagem = new Personagem()
                        };
                        var response = JsonConvert.DeserializeAnonymousType(result, jsonTypeResponse);
                        // Like a parse failure, this lands in the catch and shows the retry
                        // dialog.
                        if (response.retorno != "ok")
                        {
                            throw new System.Exception("Invalid return: " + response.retorno);
                        }

                        // on Login success
                        Application.SynchronizationContext.Post((e) =>
                        {
                            Usuario usuario = new Usuario
                            {
                                accessToken = response.access_token,
                                refreshToken = response.refresh_token,
                                email = response.email,
                                usuario = response.usuario,
                                rodada = response.rodada
                            };
                            if (response.personagem != null)
                            {
                                usuario.personagem = response.personagem;
                            }
                            // Passes true, where SplashScreen passes false when restoring the
                            // saved UsuarioJson.
                            loginHelper.SetUsuario(usuario, true);

                            Intent intent = new Intent(this, typeof(Activities.HomeActivity));
                            // Empties the back stack, so Back from HomeActivity does not return
                            // here.
                            intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                            StartActivity(intent);
                        }, null);
                    }
                    catch (System.Exception)
                    {
                        Application.SynchronizationContext.Post((ex) =>
                        {
                            AndroidX.AppCompat.App.AlertDialog.Builder alertDialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            alertDialog.SetTitle("Warning!");
                            // Not cancelable: Try Again reruns asyncLoginGuest with the same cts
                            // and the loader still shown; Cancel restores the link.
                            alertDialog.SetCancelable(false);
                            alertDialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alertDialog.SetPositiveButton("Try Again", (sender, e) =>
                            {
                                asyncLoginGuest();
                            });
                            alertDialog.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                CancelLoginGuest();
                            });
                            alertDialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Needs a non-null cts: the buttons check it first, and the dialog only follows a passed
        /// cts != null test.
        /// </summary>
        protected void CancelLoginGuest()
        {
            cts.Cancel();
            // A reply still in flight then fails the null check and is ignored.
            cts = null;
            guestLink.Visibility = ViewStates.Visible;
            guestLoader.Visibility = ViewStates.Gone;
        }
    }
}
