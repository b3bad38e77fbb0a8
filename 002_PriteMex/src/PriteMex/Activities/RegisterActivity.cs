using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Widget;

namespace PriteMex.Activities
{
    /// <summary>
    /// Sign-up form for email accounts. When the "is_guest" extra is 1, it also upgrades the
    /// current guest user.
    /// </summary>
    [Activity(Label = "RegisterActivity")]
    public class RegisterActivity : Activity
    {
        /// <summary>
        /// Not null while a sign-up request is in flight. ResetSignUpState cancels it and sets it
        /// to null, and the worker then drops the late result.
        /// </summary>
        private CancellationTokenSource cts;
        private EditText usernameEdt;
        private EditText emailEdt;
        private EditText passwordEdt;
        private EditText repeatPasswordEdt;
        private Button signUpBtn;
        private ProgressBar signUpLoader;
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_register);

            usernameEdt = FindViewById<EditText>(Resource.Id.usernameEditText);
            emailEdt = FindViewById<EditText>(Resource.Id.emailEditText);
            passwordEdt = FindViewById<EditText>(Resource.Id.passwordEditText);
            repeatPasswordEdt = FindViewById<EditText>(Resource.Id.repeatpasswordEditText);
            signUpBtn = FindViewById<Button>(Resource.Id.signUpButton);
            signUpLoader = FindViewById<ProgressBar>(Resource.Id.signUpLoader);

            // Quando teclado em "Concluído" no repetir senha.
            repeatPasswordEdt.EditorAction += (object s, TextView.EditorActionEventArgs e) =>
            {
                // Routing Go through PerformClick makes the keyboard action run the same
                // validations and animation as a tap.
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Go)
                {
                    signUpBtn.PerformClick(); // Ir para botão de cadastro.
                    e.Handled = true;
                }
            };

            // Checks run in this order and stop at the first failure: username length (trimmed, at
            // least 4), username format, email, password length (trimmed, at least 5), then
            // password match. Only when all pass is the request sent.
            signUpBtn.Click += delegate
            {
                // Animação do botão.
                signUpBtn.StartAnimation(new AlphaAnimation(1, 0.8f));

                // Validar usuário quando cadastro.
                if(usernameEdt.Text.Trim().Length < 4)
                {
                    // Alerta para preencher nome do usuário no mínimo com 4 caracteres!
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage("Enter a username with at least 4 characters.");
                    alert.SetPositiveButton("OK", (sender, e) =>
                    {
                        passwordEdt.RequestFocus();
                    });
                    alert.Show();

                    return; // Sair caso haja erro.
                }

                // Validar caracteres do usuário quando cadastro.
                if (!RegexValidations.IsValidUsername(usernameEdt.Text.Trim()))
                {
                    // Alerta para insirir usuário somente no formato desejado.
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage("The user can only contain letters (A to Z), numbers (0 to 9) and underscore (_). Replace spaces with underline.");
                    alert.SetPositiveButton("OK", (sender, e) =>
                    {
                        emailEdt.RequestFocus();
                    });
                    alert.Show();

                    return; // Sair do botão caso usuário inválido!
                }

                // Validar email quando cadastro.
                if (!RegexValidations.IsValidEmail(emailEdt.Text.Trim()))
                {
                    // Alerta para preencher o login de forma correta.
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage("Enter a valid email.");
                    alert.SetPositiveButton("OK", (sender, e) =>
                    {
                        emailEdt.RequestFocus();
                    });
                    alert.Show();

                    return; // Sair do botão caso email inválido!
                }

                // Validar senha quando cadastro.
                if (passwordEdt.Text.Trim().Length < 5)
                {
                    // Alerta para preencher senha com no mínimo X caracteres!
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage("Enter a password with at least 5 characters.");
                    alert.SetPositiveButton("OK", (sender, e) =>
                    {
                        passwordEdt.RequestFocus();
                    });
                    alert.Show();

                    return; // Sair do botão caso senha inválida!
                }

                // Validar se a senha repetida é igual à senha!
                if(repeatPasswordEdt.Text.Trim() != passwordEdt.Text.Trim())
                {
                    // Alerta para senhas diferentes!
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage("Password Confirmation must be the same as the Password entered.");
                    alert.SetPositiveButton("OK", (sender, e) =>
                    {
                        passwordEdt.RequestFocus();
                    });
                    alert.Show();

                    return; // Sair do botão caso senha inválida para cadastro!
                }

                // Iniciar token de cancelamento. 
                cts = new CancellationTokenSource();

                // Mostrar loader e esconder botão.
                signUpBtn.Visibility = ViewStates.Gone;
                signUpLoader.Visibility = ViewStates.Visible;

                // ESCONDER KEYBOARD CASO ABERTO!
                SoftInputKeyboard kbHelper = new SoftInputKeyboard(this);
                // Only the password and email fields are checked for focus before hiding the
                // keyboard.
                if (passwordEdt.HasFocus)
                {
                    kbHelper.HideForced(passwordEdt);
                }
                if (emailEdt.HasFocus)
                {
                    kbHelper.HideForced(emailEdt);
                }

                // Iniciar processo de tentar fazer o cadastro.
                asyncCadastroEmail();
            };
        }

        /// <summary>
        /// async void that blocks a worker thread on the API result. All UI work is posted back to
        /// the main thread.
        /// </summary>
        protected async void asyncCadastroEmail()
        {
            await Task.Run(() =>
            {
                // Caso seja cadastro de convidado, a plataforma enviará a key de acordo com o aparelho como senha segura.
                string senha = null;
                // A guest account sends a device identifier as the password: the Android ID on API
                // 28 and later, Build.Serial before that. A normal sign-up leaves this null.
                if (this.Intent.GetIntExtra("is_guest", 0) == 1)
                {
                    // Cadastro de usuário convidado.
                    senha = Build.VERSION.SdkInt >= BuildVersionCodes.P ?
                    Android.Provider.Settings.Secure.GetString(this.Application.ContentResolver, Android.Provider.Settings.Secure.AndroidId) :
                    Build.Serial;
                }

                // Fazer a requisição para a API, agurdando o resultado.
                LoginHelper LoginHelper = new LoginHelper(this);
                GameApi gameApi = new GameApi();
                // Sends the fields as typed, not trimmed. The stored user below keeps the trimmed
                // username and email.
                string r = gameApi.CadastroEmail(usernameEdt.Text, emailEdt.Text, passwordEdt.Text, senha, cts).Result;

                // Se ainda está valido (usuário não cancelou e saiu da activy)
                if (cts != null && !this.IsFinishing)
                {
                    try
                    {
                        // Transforma a resposta da string para bool ou valor retornado.
                        var anonymousType = new
                        {
                            retorno = "",
                            access_token = "",
                            refresh_token = ""
                        };
                        // The anonymous template's property names must match the JSON keys for
                        // DeserializeAnonymousType to fill them.
                        var response = JsonConvert.DeserializeAnonymousType(r, anonymousType);

                        // Caso retorno's sejam tratados.
                        if (response.retorno == "email-existe")
                        {
                            // Tratar opção de email já cadastrado!
                            Application.SynchronizationContext.Post(_ =>
                            {
                                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("The email informed is already registered.");
                                alert.SetPositiveButton("OK", (sender, e) =>
                                {
                                    // Brings the button back and cancels the token so the form can
                                    // be submitted again.
                                    ResetSignUpState();
                                    emailEdt.RequestFocus();
                                });
                                alert.Show();

                                return;
                            }, null);
                        }

                        else if (response.retorno == "usuario-existe")
                        {
                            // Tratar opção de usuário já cadastrado!
                            Application.SynchronizationContext.Post(_ =>
                            {
                                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("The user entered is already being used. Inform another user.");
                                alert.SetPositiveButton("OK", (sender, e) =>
                                {
                                    ResetSignUpState();
                                    usernameEdt.RequestFocus();
                                });
                                alert.Show();

                                return;
                            }, null);
                        }

                        else if (response.retorno == "ok")
                        {
                            // Tratar opção de cadastro efetuado!
                            Application.SynchronizationContext.Post(_ =>
                            {
                                // Processo de cadastro de convidado e usuário padrão.
                                // Caso processo de cadastro de convidado.
                                if (this.Intent.GetIntExtra("is_guest", 0) == 1)
                                {
                                    // Atualizar método de login para email!
                                    Usuario currentUsuario = LoginHelper.GetUsuario();
                                    currentUsuario.accessToken = response.access_token;
                                    currentUsuario.refreshToken = response.refresh_token;
                                    currentUsuario.email = emailEdt.Text.Trim();
                                    currentUsuario.usuario = usernameEdt.Text.Trim();
                                    LoginHelper.SetUsuario(currentUsuario, true);

                                    // Login do usuário e ir para a Home!
                                    Intent i = new Intent(this, typeof(HomeActivity));
                                    // ClearTask with NewTask drops this screen and everything
                                    // under it, so Back cannot return to registration after login.
                                    i.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                                    StartActivity(i);
                                    return;
                                }

                                // Caso processo de cadastro de usuário novo.
                                Usuario newUser = new Usuario
                                {
                                    accessToken = response.access_token,
                                    refreshToken = response.refresh_token,
                                    email = emailEdt.Text.Trim(),
                                    usuario = usernameEdt.Text.Trim()
                                };

                                // A brand new account has no character yet, so it goes to
                                // CreateCharacterActivity instead of Home.
                                LoginHelper.SetUsuario(newUser, true);

                                // Login do usuário e ir para a criação de personagem!
                                Intent intent = new Intent(this, typeof(CreateCharacterActivity));
                                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                                StartActivity(intent);
                            }, null);
                        }

                        // Caso a busca dê erro.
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
                            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try Again", (sender, e) =>
                            {
                                // Retry reuses the current cts and keeps the loader showing, since
                                // the button was never restored.
                                asyncCadastroEmail();
                            });
                            alert.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                ResetSignUpState();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }


        /// <summary>
        /// Cancels and clears the pending token so a late API result is dropped, then shows the
        /// button again in place of the loader.
        /// </summary>
        protected void ResetSignUpState()
        {
            if (cts != null)
            {
                cts.Cancel();
                cts = null;
            }

            signUpBtn.Visibility = ViewStates.Visible;
            signUpLoader.Visibility = ViewStates.Gone;
        }
    }
}
