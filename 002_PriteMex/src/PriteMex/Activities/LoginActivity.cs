/*
 * Runs the email sign-in screen. A sign-in click checks the typed email and password, puts a
 * loader in place of the button and link, and calls the game API on a thread-pool task. The reply
 * is then posted back to the main thread, which either saves the user and opens the home screen or
 * shows an alert. The forgot-password link opens a recovery dialog, and the email confirmed there
 * is sent the same way. One cancellation source ties each login request to ResetLoginState, which
 * cancels the source, clears it and restores the controls. A login reply that arrives after the
 * source has been cleared is ignored.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views.Animations;
using AndroidX.AppCompat.App;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Widget;
using Android.Views;
using Android.Content.PM;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "LoginActivity")]
    public class LoginActivity : AppCompatActivity
    {
        /// <summary>
        /// Made anew for each sign-in click and passed to the API call. Null means no login is
        /// running or the running one was abandoned, and asyncLoginEmail checks for that before
        /// acting on a reply.
        /// </summary>
        private CancellationTokenSource cts;
        private EditText emailEdt;
        private EditText passwordEdt;
        private TextView forgotPasswordLink;
        private Button signInBtn;
        /// <summary>
        /// Takes the place of both the sign-in button and the recovery link while either request
        /// runs. ResetLoginState swaps them back.
        /// </summary>
        private ProgressBar guestLoader;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_login);

            emailEdt = FindViewById<EditText>(Resource.Id.emailEditText);
            passwordEdt = FindViewById<EditText>(Resource.Id.passwordEditText);
            forgotPasswordLink = FindViewById<TextView>(Resource.Id.forgotPasswordTextView);
            signInBtn = FindViewById<Button>(Resource.Id.signInButton);
            guestLoader = FindViewById<ProgressBar>(Resource.Id.guestLoader);

            // Resetting first cancels any pending login, so its reply is ignored once the recovery
            // dialog is open.
            forgotPasswordLink.Click += delegate
            {
                // Ao fazer um novo acesso ou atualizar, ir para o estado inicial da tela de login!
                ResetLoginState();

                // Animação do botão.
                forgotPasswordLink.StartAnimation(new AlphaAnimation(1, 0.8f));

                // Mostrar fragment para resetar senha.
                RecoverPasswordFragment confirmationFragment = new RecoverPasswordFragment(this);
                // Each click creates a new fragment and subscribes to its OnConfirm, which hands
                // back the email entered in the dialog.
                confirmationFragment.Show(SupportFragmentManager, "performOperation");

                // Pegar retorno do fragment, quando botão de ok clicado.
                confirmationFragment.OnConfirm += (email) =>
                {
                    // Fechar fragment.
                    confirmationFragment.Dismiss();

                    // Envio do email ao backend.
                    signInBtn.Visibility = ViewStates.Gone;
                    forgotPasswordLink.Visibility = ViewStates.Gone;
                    guestLoader.Visibility = ViewStates.Visible;

                    // No cancellation source is created here, so ResetLoginState cannot abandon
                    // this request. Only the activity finishing stops its reply being shown.
                    asyncRedefinirSenha(email);
                };
            };

            signInBtn.Click += delegate
            {
                // Animação do botão.
                signInBtn.StartAnimation(new AlphaAnimation(1, 0.8f));

                // The checks run in order and stop at the first failure, so only one alert
                // appears. The email is trimmed for this check, but the untrimmed text is what
                // gets sent to the API.
                if (!RegexValidations.IsValidEmail(emailEdt.Text.Trim()))
                {
                    // Alerta para preencher o login de forma correta.
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage("Enter a valid email address.");
                    alert.SetPositiveButton("OK", (sender, e) =>
                    {
                        emailEdt.RequestFocus();
                    });
                    alert.Show();

                    return; // Sair do botão caso email inválido!
                }

                // Length is counted after trimming, so " abcd " counts as 4 and is rejected, while
                // "abcde" passes.
                if (passwordEdt.Text.Trim().Length < 5)
                {
                    // Alerta para preencher senha com no mínimo X caracteres!
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage("Enter a valid password.");
                    alert.SetPositiveButton("OK", (sender, e) =>
                    {
                        passwordEdt.RequestFocus();
                    });
                    alert.Show();

                    return; // Sair do botão caso senha inválida!
                }

                // Iniciar token de cancelamento.
                cts = new CancellationTokenSource();

                // Mostrar loader e esconder botão.
                signInBtn.Visibility = ViewStates.Gone;
                forgotPasswordLink.Visibility = ViewStates.Gone;
                guestLoader.Visibility = ViewStates.Visible;

                // ESCONDER KEYBOARD CASO ABERTO!
                SoftInputKeyboard kbHelper = new SoftInputKeyboard(this);
                // The keyboard is closed through whichever of the two fields holds focus, since
                // that field owns the open input.
                if (passwordEdt.HasFocus)
                {
                    kbHelper.HideForced(passwordEdt);
                }
                if (emailEdt.HasFocus)
                {
                    kbHelper.HideForced(emailEdt);
                }

                // Iniciar processo de tentar fazer o login.
                asyncLoginEmail();
            };
        }

        /// <summary>
        /// This is async void, so the click handler does not wait for it. The field text is read
        /// inside Task.Run, on a worker thread. The reply's "retorno" value picks the outcome:
        /// "unauthorized", "ok", or anything else, which goes to the generic error alert.
        /// </summary>
        protected async void asyncLoginEmail()
        {
            await Task.Run(() =>
            {
                // Fazer a requisição para a API, agurdando o resultado.
                LoginHelper LoginHelper = new LoginHelper(this);
                GameApi gameApi = new GameApi();
                // .Result blocks the worker until the API answers. Passing cts lets
                // ResetLoginState's Cancel reach the request.
                string r = gameApi.LoginEmail(emailEdt.Text, passwordEdt.Text, cts).Result;

                // Se ainda está valido (usuário não cancelou e saiu da activy)
                if (cts != null && !IsFinishing)
                {
                    try
                    {
                        // Transforma a resposta da string para bool ou valor retornado.
                        var anonymousType = new
                        {
                            retorno = "",
                            access_token = "",
                            refresh_token = "",
                            usuario = "",
                            rodada = 0,
                            personagem = new Personagem()
                        };
                        // Json.NET fills the template's properties by matching JSON field names.
                        // Missing fields keep their defaults: null strings, 0 for rodada.
                        // Malformed JSON throws and lands in the generic catch below.
                        var response = JsonConvert.DeserializeAnonymousType(r, anonymousType);

                        // Caso retorno's sejam tratados.
                        if (response.retorno == "unauthorized")
                        {
                            // Tratar opção de valor não encontrado na API.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                // Dialogs and views must be touched on the main thread, so every
                                // outcome is posted through the application's synchronization
                                // context. The dialog can't be dismissed by tapping outside, so OK
                                // is the only way back to the form.
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("Email/Password invalid. Check the data and try again.");
                                alert.SetPositiveButton("OK", (sender, e) =>
                                {
                                    ResetLoginState();
                                });
                                alert.Show();
                            }, null);
                        }

                        else if (response.retorno == "ok")
                        {
                            // Tratar opção de login efetuado com sucesso.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                Usuario usuario = new Usuario
                                {
                                    accessToken = response.access_token,
                                    refreshToken = response.refresh_token,
                                    email = emailEdt.Text.Trim(),
                                    usuario = response.usuario,
                                    rodada = response.rodada
                                };

                                // Caso resposta tenha personagem, passar para dentro da model.
                                if (response.personagem != null)
                                {
                                    // The character is copied only when the reply contains one;
                                    // otherwise the model keeps its own default.
                                    usuario.personagem = response.personagem;
                                }

                                // The user is saved before the home screen starts. ClearTask
                                // together with NewTask then empties the task, so Back cannot
                                // return to this screen.
                                LoginHelper.SetUsuario(usuario, true);
                                
                                // Login do usuário e ir para a Home!
                                Intent i = new Intent(this, typeof(HomeActivity));
                                i.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                                StartActivity(i);
                            }, null);
                        }

                        // Caso a busca dê erro.
                        else
                        {
                            // Any other value, including a missing "retorno" (null), is sent to
                            // the generic error alert by this throw.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Alerta de erro genérico.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try Again", (sender, e) =>
                            {
                                // The retry reuses the current cts and the current field text,
                                // without running the validation again.
                                asyncLoginEmail();
                            });
                            alert.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                ResetLoginState();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Follows the login pattern with three differences: the reply only needs "retorno", no
        /// cancellation source is involved, and the result is still applied even after
        /// ResetLoginState has run.
        /// </summary>
        protected async void asyncRedefinirSenha(string email)
        {
            await Task.Run(() =>
            {
                // Fazer a requisição para a API, agurdando o resultado.
                GameApi gameApi = new GameApi();
                string r = gameApi.RedefinirSenha(email).Result;

                // Se ainda está valido (usuário não cancelou e saiu da activy)
                if (!IsFinishing)
                {
                    try
                    {
                        // Transforma a resposta da string para bool ou valor retornado.
                        var anonymousType = new
                        {
                            retorno = "",
                        };
                        var response = JsonConvert.DeserializeAnonymousType(r, anonymousType);

                        // Caso retorno's sejam tratados.
                        if (response.retorno == "invalid-email")
                        {
                            // Tratar opção de valor não encontrado na API.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("The email provided is not registered. Check the email provided.");
                                alert.SetPositiveButton("Try again", (sender, e) =>
                                {
                                    // Clicking the link again resets the screen and opens a fresh
                                    // recovery dialog.
                                    forgotPasswordLink.PerformClick(); // Indo para o botão de redefinição de senha novamente.
                                });
                                alert.Show();
                            }, null);
                        }
                        
                        else if (response.retorno == "ok")
                        {
                            // Tratar opção e-mail enviado para nova senha.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Email sent");
                                alert.SetCancelable(false);
                                alert.SetMessage("We've sent you an email with instructions for you to reset your password. Check your Inbox and Spam/Trash.");
                                // This button only closes the alert. The form is already restored
                                // by the ResetLoginState call right after Show.
                                alert.SetNegativeButton("OK", (sender, e) =>
                                {
                                    // Não fazer nada ao clicar em OK.
                                    return;
                                });
                                alert.Show();

                                // Called while the alert is showing, so the button and link come
                                // back behind it.
                                ResetLoginState();
                            }, null);
                        }
                        
                        else
                        {
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Alerta de erro genérico.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // The retry resends the same email that was confirmed in the
                                // dialog.
                                asyncRedefinirSenha(email);
                            });
                            alert.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                ResetLoginState();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Can be called any number of times. Cancel runs only when a source exists, and clearing
        /// it makes a login reply still in flight fail the cts check. The visibility changes undo
        /// what the sign-in and recovery handlers set.
        /// </summary>
        protected void ResetLoginState()
        {
            if (cts != null)
            {
                cts.Cancel();
                cts = null;
            }

            signInBtn.Visibility = ViewStates.Visible;
            forgotPasswordLink.Visibility = ViewStates.Visible;
            guestLoader.Visibility = ViewStates.Gone;
        }
    }
}
