/*
 * Collects a first and last name, checks them, and asks the game API to create the player's
 * character. On success it stores the returned character on the signed-in user and opens
 * HomeActivity. The user comes from LoginHelper. On recreation it is first restored from the JSON
 * copy that OnSaveInstanceState writes to the bundle. A confirm tap validates both names, swaps
 * the button for a loader, hides the keyboard and calls asyncCriarPersonagem. That method runs the
 * request on a pool thread and posts every UI change back through the application's
 * synchronization context.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "CreateCharacterActivity")]
    public class CreateCharacterActivity : Activity
    {
        /// <summary>
        /// These are nullable because they are only assigned in OnCreate; the later async code
        /// dereferences them with the null-forgiving operator.
        /// </summary>
        private LoginHelper? loginHelper;
        private Usuario? usuario;
        private EditText? firstNameEdt;
        private EditText? lastNameEdt;
        private Button? confirmBtn;
        private ProgressBar? loader;

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.createCharacter);

            loginHelper = new LoginHelper(this);

            // Putting the saved copy back into LoginHelper before GetUsuario lets a recreated
            // activity read the same user it held when its state was saved.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario is not null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            usuario = loginHelper.GetUsuario();

            // With no user there is nothing to attach a character to, so control goes back to
            // MainActivity and this activity is finished.
            if (usuario is null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
            }

            firstNameEdt = FindViewById<EditText>(Resource.Id.firstName);
            lastNameEdt = FindViewById<EditText>(Resource.Id.lastName);
            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);

            confirmBtn.Click += (object? e, EventArgs i) =>
            {
                // Dims the button to 0.8 alpha as tap feedback.
                confirmBtn.StartAnimation(new AlphaAnimation(1, (float)0.8));

                // First name, then last name, are each checked for length before the regex, on
                // trimmed text. For example, "  Ana  " trims to "Ana", length 3, so it passes this
                // check and goes on to IsValidPersonName. Every failure shows one dialog, focuses
                // the offending field on OK and returns before any request is made.
                if (firstNameEdt.Text.Trim().Length < 3)
                {
                    AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                    alertDialog.SetTitle("Warning!");
                    alertDialog.SetMessage("Enter a first name with at least 3 characters.");
                    alertDialog.SetPositiveButton("OK", delegate (object? sender, DialogClickEventArgs e)
                    {
                        firstNameEdt.RequestFocus();
                    });
                    alertDialog.Show();
                    return;

                }
                else if (!RegexValidations.IsValidPersonName(firstNameEdt.Text.Trim()))
                {
                    AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                    alertDialog.SetTitle("Warning!");
                    alertDialog.SetMessage("The first name can only contain letters (A to Z), no numbers and no spaces.");
                    alertDialog.SetPositiveButton("OK", delegate (object? sender, DialogClickEventArgs e)
                    {
                        firstNameEdt.RequestFocus();
                    });
                    alertDialog.Show();
                    return;
                }

                if (lastNameEdt.Text.Trim().Length < 3)
                {
                    AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                    alertDialog.SetTitle("Warning!");
                    alertDialog.SetMessage("Enter a last name with at least 3 characters.");
                    alertDialog.SetPositiveButton("OK", delegate (object? sender, DialogClickEventArgs e)
                    {
                        lastNameEdt.RequestFocus();
                    });
                    alertDialog.Show();
                    return;

                }
                else if (!RegexValidations.IsValidPersonName(lastNameEdt.Text.Trim()))
                {
                    AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                    alertDialog.SetTitle("Warning!");
                    alertDialog.SetMessage("The last name can only contain letters (A to Z), no numbers and no spaces.");
                    alertDialog.SetPositiveButton("OK", delegate (object? sender, DialogClickEventArgs e)
                    {
                        lastNameEdt.RequestFocus();
                    });
                    alertDialog.Show();
                    return;
                }

                // The button is hidden while the request runs, so it cannot be tapped again until
                // ResetSignUpState shows it.
                confirmBtn.Visibility = ViewStates.Gone;
                loader.Visibility = ViewStates.Visible;

                // Only the field that currently has focus owns the keyboard, so only that one is
                // asked to hide it.
                SoftInputKeyboard softInputKeyboard = new SoftInputKeyboard(this);
                if (firstNameEdt.HasFocus) softInputKeyboard.HideForced(firstNameEdt);
                if (lastNameEdt.HasFocus) softInputKeyboard.HideForced(lastNameEdt);

                // Fire-and-forget: the async void method returns to the click handler at its first
                // await.
                asyncCriarPersonagem();
            };
        }

        /// <summary>
        /// Sends the raw field texts, not the trimmed ones used in validation. It then handles the
        /// API reply, where "retorno" selects re-login, success, or the retry dialog.
        /// </summary>
        protected async void asyncCriarPersonagem()
        {
            await Task.Run(() =>
            {
                var api = new GameApi();
                // .Result blocks the pool thread, not the UI thread, until the request completes.
                var jsonReturn = api.CriarPersonagem(usuario!, loginHelper!, firstNameEdt!.Text, lastNameEdt!.Text).Result;
                // If the activity is already finishing, the reply is dropped and no UI is touched.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType: only the status string and the
                        // created Personagem are read from the reply.
                        var anonymousType = new
                        {
                            retorno = "",
                            personagem = new Personagem()
                        };

                        var response = JsonConvert.DeserializeAnonymousType(jsonReturn, anonymousType);

                        if (response!.retorno == "unauthorized")
                        {
                            // UI work and activity starts must run on the main thread, hence the
                            // post.
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper!.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                // The new character is kept on the cached user and saved through
                                // LoginHelper before HomeActivity opens.
                                usuario!.personagem = response.personagem;
                                loginHelper!.SetUsuario(usuario!, true);

                                var intent = new Intent(this, typeof(HomeActivity));
                                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                                this.StartActivity(intent);
                            }, null);
                        }
                        else throw new Exception($"Invalid return: {response.retorno}");
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be dismissed by tapping outside, so the user must
                        // choose. Try Again reruns the whole request with the fields' current
                        // text, and Cancel restores the confirm button.
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            var alertDialog = new AlertDialog.Builder(this);
                            alertDialog.SetTitle("Warning!");
                            alertDialog.SetCancelable(false);
                            alertDialog.SetMessage("Unable to get data. Please check your internet connection and try again. " +
                                "If it persists, get in touch.");
                            alertDialog.SetPositiveButton("Try Again", delegate (object? sender, DialogClickEventArgs e)
                            {
                                asyncCriarPersonagem();
                            });
                            alertDialog.SetNegativeButton("Cancel", delegate (object? sender, DialogClickEventArgs e)
                            {
                                ResetSignUpState();
                            });
                            alertDialog.Show();
                        }, null);
                    }

                }
            });
        }

        /// <summary>
        /// Undoes the button/loader swap from the click handler so the user can edit and confirm
        /// again.
        /// </summary>
        protected void ResetSignUpState()
        {
            confirmBtn!.Visibility = ViewStates.Visible;
            loader!.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Writes the user as JSON under "savedUsuario", the key OnCreate reads back.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario is not null)
            {
                var savedUsuario = JsonConvert.SerializeObject(usuario!);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
