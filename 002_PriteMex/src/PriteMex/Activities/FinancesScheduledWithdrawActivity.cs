/*
 * Lets a signed-in player view and set a scheduled withdrawal amount for their company. OnCreate
 * restores or loads the cached user, wires the amount field and buttons, then calls
 * asyncGetEmpresaSaqueProgramado, which refreshes turns and balance and decides which panel to
 * show. Confirming opens PerformOperationFragment, and its OnConfirm sends the amount through
 * asyncSetEmpresaSaqueProgramado. Both network methods make the call inside Task.Run and post
 * every view change back through Application.SynchronizationContext. An "unauthorized" reply
 * clears the login and starts MainActivity for a result, and OnActivityResult repeats the request
 * that was interrupted.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Android.Graphics;
using AndroidX.CardView.Widget;
using CardView = AndroidX.CardView.Widget.CardView;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Android.Animation;
using Android.Views.Animations;
using Android.Text;

namespace PriteMex.Activities
{
    [Activity(Label = "FinancesScheduledWithdrawActivity")]
    public class FinancesScheduledWithdrawActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;
        ProgressBar loader;
        EditText transferValueEdt;
        TextView turnsText;
        TextView balanceText;
        LinearLayout earlyAccessInfo;
        TextView unavalaibleAssitantText;
        CardView withdrawCard;
        Button confirmBtn;
        /// <summary>
        /// The last amount parsed by the confirm handler, starting at 0. It is a field so that
        /// OnActivityResult can resend it after a re-login started under request code 2.
        /// </summary>
        float transferValue = 0;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.fragment_activity);
            // The shared fragment_activity shell supplies the header and a NestedScrollView. This
            // screen's own layout is inflated with no parent and then added into that scroll
            // container.
            NestedScrollView contentWrapper = FindViewById<NestedScrollView>(Resource.Id.contentWrapper);
            var inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            var contentView = inflater.Inflate(Resource.Layout.fragment_finances_scheduled_withdraw, null);
            contentWrapper.SetBackgroundColor(Android.Graphics.Color.ParseColor("#fcfcfc"));
            contentWrapper.AddView(contentView);
            loginHelper = new LoginHelper(this);
            // A user saved by OnSaveInstanceState is written back into LoginHelper first, so the
            // GetUsuario call below returns the saved copy when the activity is recreated.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario", null);
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(Newtonsoft.Json.JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();
            // Without a signed-in user the screen hands over to MainActivity and returns early, so
            // no views are wired and no request is made.
            if (usuario == null)
            {
                Intent intent = new Intent(this, typeof(MainActivity));
                StartActivity(intent);
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            TextView previewText = FindViewById<TextView>(Resource.Id.previewText);
            transferValueEdt = FindViewById<EditText>(Resource.Id.transferValueEdt);
            earlyAccessInfo = FindViewById<LinearLayout>(Resource.Id.earlyAccessInfo);
            unavalaibleAssitantText = FindViewById<TextView>(Resource.Id.unavalaibleAssitantText);
            withdrawCard = FindViewById<CardView>(Resource.Id.withdrawCard);
            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += delegate
                 {
                     closeBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                     OnBackPressed();
                 };

            // Updates the preview as the user types. Text that does not parse as a double,
            // including an empty field, blanks the preview instead of leaving an old value.
            transferValueEdt.TextChanged += delegate (object s, TextChangedEventArgs e)
            {
                if (double.TryParse(transferValueEdt.Text.Trim(), out double valor))
                {
                    previewText.Text = MaskHelper.ToMoney(valor, 10000, false);
                }
                else
                {
                    previewText.Text = "";
                }
            };

            confirmBtn.Click += delegate
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                // Rejects text that is not a float or that is negative; zero passes this check.
                // The parsed value goes into the transferValue field rather than a local because
                // the re-login path reads it later.
                if (!float.TryParse(transferValueEdt.Text.Trim(), out transferValue) || transferValue < 0)
                {
                    var dialog = new AlertDialog.Builder(this);
                    dialog.SetTitle("Warning!");
                    dialog.SetMessage($"Enter the amount to transfer.");
                    dialog.SetPositiveButton("OK", delegate(object s, DialogClickEventArgs x)
                    {
                        transferValueEdt.RequestFocus();
                    });
                    dialog.Show();
                } else 
                {
                    // The amount is sent only after the fragment raises OnConfirm. The button is
                    // then swapped for the loader, so it cannot be tapped again while the request
                    // runs.
                    PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Set scheduled withdrawal", 1);
                    fragment.Show(SupportFragmentManager, "performOperation");
                    fragment.OnConfirm += () => {
                        fragment.Dismiss();
                        confirmBtn.Visibility = ViewStates.Gone;
                        loader.Visibility = ViewStates.Visible;
                        asyncSetEmpresaSaqueProgramado(usuario.empresa.id_empresa, transferValue);
                    };
                }
            };

            // The confirm button stays hidden until the fetch decides the assistant is usable.
            loader.Visibility = ViewStates.Visible;
            confirmBtn.Visibility = ViewStates.Gone;
            asyncGetEmpresaSaqueProgramado(usuario.empresa.id_empresa);
        }

        /// <summary>
        /// Fills the header from the cached user so it is not blank while the fetch runs; the fetch
        /// later overwrites turns and balance with server values. It relies on OnCreate having set
        /// usuario.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            TextView roundText = FindViewById<TextView>(Resource.Id.roundText);
            this.turnsText = FindViewById<TextView>(Resource.Id.turnsText);
            balanceText = FindViewById<TextView>(Resource.Id.balanceText);
            TextView balanceTitleText = FindViewById<TextView>(Resource.Id.balanceTitleText);

            roundText.Text = usuario.rodada.ToString();
            this.turnsText.Text = usuario.personagem.turnos.ToString();
            balanceText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false);
            balanceTitleText.Text = "Business $";
        }

        /// <summary>
        /// Fetches turns, company money, the current scheduled amount, the assistant flag and the
        /// early access level. The API call is awaited with .Result inside Task.Run, so it blocks a
        /// pool thread rather than the UI thread. Results are applied only while the activity is
        /// not finishing.
        /// </summary>
        public async void asyncGetEmpresaSaqueProgramado(int id_empresa)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                string httpResponse = api.GetEmpresaSaqueProgramado(usuario, loginHelper, id_empresa).Result;

                    if (!IsFinishing)
            {
                try
                {
                    // Only the types in this template matter to DeserializeAnonymousType. A reply
                    // that lacks a field gets that type's default, so a missing retorno becomes
                    // null.
                    var defAnonType = new { retorno = "", turnos = 0, dinheiro = (double) 0, saque_programado = (double) 0, assistente_financeiro = false, acesso_antecipado = 0 };
                    var response = Newtonsoft.Json.JsonConvert.DeserializeAnonymousType(httpResponse, defAnonType);

                    // retorno chooses the branch. "unauthorized" sends the user to log in again,
                    // "ok" applies the data, and anything else, including null, is thrown into the
                    // catch below so that the retry dialog appears.
                    if (response.retorno == "unauthorized")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            loginHelper.ClearUsuario();
                            StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                    }
                    else if (response.retorno == "ok")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            loader.Visibility = ViewStates.Gone;
                            // Server values replace the cached ones and are written back through
                            // LoginHelper before the header is redrawn.
                            usuario.personagem.turnos = response.turnos;
                            usuario.empresa.dinheiro = response.dinheiro;
                            loginHelper.SetUsuario(usuario, true);

                            turnsText.Text = usuario.personagem.turnos.ToString();
                            balanceText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false);

                            // Exactly one panel is shown, checked in this order: the early access
                            // notice when the user's acesso_antecipado is below the reply's;
                            // otherwise the unavailable text when there is no financial assistant;
                            // otherwise the withdraw card and button. For example, user level 0
                            // with reply level 1 shows only the notice, and the confirm button
                            // stays hidden.
                            if (usuario.acesso_antecipado < response.acesso_antecipado) {
                                earlyAccessInfo.Visibility = ViewStates.Visible;
                            } else if (!response.assistente_financeiro) {
                                unavalaibleAssitantText.Visibility = ViewStates.Visible;
                            } else {
                                withdrawCard.Visibility = ViewStates.Visible;
                                confirmBtn.Visibility = ViewStates.Visible;

                                // An existing schedule is pre-filled, which also fires the
                                // TextChanged preview. A scheduled amount of 0 leaves the field
                                // empty.
                                if (response.saque_programado > 0) {
                                    transferValueEdt.Text = response.saque_programado.ToString();
                                }
                            }

                        }, null);

                    }
                    else
                    {
                        throw new Exception("Invalid return: " + response.retorno);
                    }

                }
                catch (Exception)
                {
                    // The dialog cannot be cancelled, so the user must choose: retry repeats the
                    // fetch with the same id, and cancel closes the screen.
                    Application.SynchronizationContext.Post(_ =>
                    {
                        var dialog = new AlertDialog.Builder(this);
                        dialog.SetTitle("Warning!");
                        dialog.SetCancelable(false);
                        dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                        dialog.SetPositiveButton("Try again", delegate (object sender, DialogClickEventArgs e)
                        {
                            asyncGetEmpresaSaqueProgramado(id_empresa);
                        });
                        dialog.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs e)
                        {
                            Finish();
                        });
                        dialog.Show();

                    }, null);
                }
            }

            });
        }

        /// <summary>
        /// Sends the chosen amount and, on "ok", shows a toast and leaves. Threading and error
        /// handling match the fetch. Its re-login uses request code 2, so OnActivityResult resends
        /// transferValue instead of fetching again.
        /// </summary>
        public async void asyncSetEmpresaSaqueProgramado(int id_empresa, float valor)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                string httpResponse = api.SetEmpresaSaqueProgramado(usuario, loginHelper, id_empresa, valor).Result;

                    if (!IsFinishing)
            {
                try
                {

                    var defAnonType = new { retorno = "" };
                    var response = Newtonsoft.Json.JsonConvert.DeserializeAnonymousType(httpResponse, defAnonType);

                    if (response.retorno == "unauthorized")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            loginHelper.ClearUsuario();
                            StartActivityForResult(new Intent(this, typeof(MainActivity)), 2);
                        }, null);
                    }
                    else if (response.retorno == "ok")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                            // Uses OnBackPressed rather than Finish, so the override below brings
                            // FinancesActivity back to the front.
                            OnBackPressed();
                        }, null);

                    }
                    else
                    {
                        throw new Exception("Invalid return: " + response.retorno);
                    }

                }
                catch (Exception)
                {
                    Application.SynchronizationContext.Post(_ =>
                    {
                        var dialog = new AlertDialog.Builder(this);
                        dialog.SetTitle("Warning!");
                        dialog.SetCancelable(false);
                        dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                        dialog.SetPositiveButton("Try again", delegate (object sender, DialogClickEventArgs e)
                        {
                            // Retry reuses the captured valor from the original call, not whatever
                            // the field holds now.
                            asyncSetEmpresaSaqueProgramado(id_empresa, valor);
                        });
                        dialog.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs e)
                        {
                            Finish();
                        });
                        dialog.Show();

                    }, null);
                }
            }
            });
        }

        /// <summary>
        /// After normal back handling closes this screen, FinancesActivity is started with
        /// ReorderToFront. That flag brings an existing instance forward instead of stacking a new
        /// one.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            StartActivity(new Intent(this, typeof(FinancesActivity)).SetFlags(ActivityFlags.ReorderToFront));
        }

        /// <summary>
        /// Keeps the user across recreation as JSON under the savedUsuario key that OnCreate reads.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                var serializedUsuario = Newtonsoft.Json.JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", serializedUsuario);
            }
        }

        /// <summary>
        /// RESULT_RELOGIN with Ok fetches again, and request code 2 with Ok resends the saved
        /// amount. Any other outcome, including a cancelled login, closes the screen.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncGetEmpresaSaqueProgramado(usuario.empresa.id_empresa);
            }
            else if (requestCode == 2 && resultCode == Result.Ok)
            {
                asyncSetEmpresaSaqueProgramado(usuario.empresa.id_empresa, transferValue);
            }
            else
            {
                Finish();
            }
        }
    }
}
