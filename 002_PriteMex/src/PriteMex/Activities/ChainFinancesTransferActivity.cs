/*
 * Moves money between the user's personal vault and the chain box, in the direction given by the
 * "isDeposit" intent extra. OnCreate shows both balances from the cached user, previews the typed
 * amount, checks it against the source balance, and then asks for confirmation in a
 * PerformOperationFragment. Confirming sends the transfer to GameApi on a background thread. The
 * reply's balances and turns are written back to the user and persisted through LoginHelper on the
 * main thread. transferValue and transferType stay in fields so that OnActivityResult can resend
 * the same transfer after a relogin, and the back action reopens ChainFinancesActivity.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;

using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "ChainFinancesTransferActivity")]
    public class ChainFinancesTransferActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;
        ProgressBar loader;

        /// <summary>
        /// Transfer direction from the intent extra; it is false, meaning a withdrawal, when the
        /// extra is absent.
        /// </summary>
        bool isDeposit;
        /// <summary>
        /// Amount parsed when confirm is pressed; kept in a field so OnActivityResult can resend it
        /// after a relogin.
        /// </summary>
        float transferValue;
        /// <summary>
        /// Set to "D" for a deposit or "R" for a withdrawal just before the request, and reused by
        /// OnActivityResult.
        /// </summary>
        string transferType;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.nestedview);

            var contentFrame = FindViewById<NestedScrollView>(Resource.Id.contentFrame);
            // The transfer form is inflated on its own and added into the scroll container, so the
            // FindViewById lookups below only find its views after AddView.
            var layout = ((LayoutInflater)GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.chain_finances_transfer_layout, null);

            contentFrame.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            contentFrame.AddView(layout);

            loginHelper = new LoginHelper(this);
            // Restores the user serialized by OnSaveInstanceState into loginHelper before
            // GetUsuario reads it.
            if (savedInstanceState != null)
            {
                string jsonUser = savedInstanceState.GetString("savedUsuario");
                if (jsonUser != null) { loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(jsonUser), true); }
            }

            usuario = loginHelper.GetUsuario();
            // With no user there is no chain or balance to work with, so the screen hands off to
            // MainActivity and stops OnCreate.
            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }
            else
            {
                // Captured by the confirm handler, where each valid confirm assigns a new
                // fragment; the OnConfirm lambda uses it to dismiss that dialog.
                PerformOperationFragment fragment;

                var titleText = FindViewById<TextView>(Resource.Id.titleText);
                var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);

                var chainText = FindViewById<TextView>(Resource.Id.chainText);
                var personalText = FindViewById<TextView>(Resource.Id.personalText);
                var chainMoney = FindViewById<TextView>(Resource.Id.chainMoney);
                var personalMoney = FindViewById<TextView>(Resource.Id.personalMoney);
                var previewText = FindViewById<TextView>(Resource.Id.previewText);

                var transferValueEdt = FindViewById<EditText>(Resource.Id.transferValueEdt);
                var confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
                loader = FindViewById<ProgressBar>(Resource.Id.loader);

                closeBtn.Click += (object e, EventArgs i) =>
                {
                    closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                    // Goes through the overridden OnBackPressed, so closing also reopens
                    // ChainFinancesActivity.
                    OnBackPressed();
                };

                isDeposit = Intent.GetBooleanExtra("isDeposit", false);
                // The label and value pairs swap with the direction: the first pair shows where
                // the money comes from (personal vault on deposit, chain box on withdrawal) and
                // the second pair shows where it goes.
                if (isDeposit)
                {
                    titleText.Text = "Deposit Funds";
                    chainText.Text = "Personal Vault (Balance):";
                    chainMoney.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, 9999999, false, "$ ");
                    personalText.Text = "Chain Box (Balance):";
                    personalMoney.Text = MaskHelper.ToMoney(usuario.rede.dinheiro, 9999999, false, "$ ");
                }
                else
                {
                    titleText.Text = "Withdraw Funds";
                    chainText.Text = "Chain Box (Balance):";
                    chainMoney.Text = MaskHelper.ToMoney(usuario.rede.dinheiro, 9999999, false, "$ ");
                    personalText.Text = "Personal Vault (Balance):";
                    personalMoney.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, 9999999, false, "$ ");
                }

                transferValueEdt.TextChanged += (object s, Android.Text.TextChangedEventArgs e) => {

                    // Re-formats the preview on every text change; "12.5" shows as a formatted
                    // money value, while anything that doesn't parse, including an empty box,
                    // clears the preview.
                    previewText.Text = (Double.TryParse(transferValueEdt.Text.Trim(), out double value))
                        ? previewText.Text = MaskHelper.ToMoney(value, 10000, false, "$ ")
                        : previewText.Text = "";
                };

                confirmBtn.Click += (object e, EventArgs i) =>
                {
                    confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                    // Rejects text that doesn't parse as a float and any amount under 0.01, such
                    // as "0.005" or "-3"; "50" moves on to the balance checks.
                    if (!float.TryParse(transferValueEdt.Text.Trim(), out transferValue) || transferValue < 0.01)
                    {
                        AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                        alertDialog.SetTitle("Warning!");
                        alertDialog.SetMessage("Enter the amount to transfer.");
                        alertDialog.SetPositiveButton("OK", (object s, DialogClickEventArgs by) => {
                            transferValueEdt.RequestFocus();
                        });
                        alertDialog.Show();
                    }
                    else if (isDeposit && usuario.personagem.dinheiro < transferValue)
                    {
                        // A deposit draws on the personal money: with 100 there, an amount of 150
                        // is refused here before any request is sent.
                        AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                        alertDialog.SetTitle("Warning!");
                        alertDialog.SetMessage("You do not have the balance reported for the deposit.");
                        alertDialog.SetPositiveButton("OK", (object s, DialogClickEventArgs by) => {
                            transferValueEdt.RequestFocus();
                        });
                        alertDialog.Show();
                    }
                    else if (!isDeposit && usuario.rede.dinheiro < transferValue)
                    {
                        // A withdrawal draws on the chain's money and is checked the same way
                        // against usuario.rede.dinheiro.
                        AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                        alertDialog.SetTitle("Warning!");
                        alertDialog.SetMessage("The chain does not have the balance informed for the withdrawal.");
                        alertDialog.SetPositiveButton("OK", (object s, DialogClickEventArgs by) => {
                            transferValueEdt.RequestFocus();
                        });
                        alertDialog.Show();
                    }
                    else
                    {
                        if (isDeposit)
                        {
                            // Both branches pass the amount and the source balance; they differ
                            // only in the labels and in which balance is passed.
                            fragment = new PerformOperationFragment(
                                this,
                                usuario,
                                "Deposit funds",
                                1,
                                transferValue,
                                usuario.personagem.dinheiro,
                                "Safe Box",
                                "Personal",
                                "Cash"
                            );
                        }
                        else
                        {
                            fragment = new PerformOperationFragment(
                                this,
                                usuario,
                                "Withdraw funds",
                                1,
                                transferValue,
                                usuario.rede.dinheiro,
                                "Chain Box",
                                "Legal Person",
                                "Cash"
                            );
                        }
                        // OnConfirm is attached after Show; it only runs when the user confirms
                        // inside the dialog.
                        fragment.Show(SupportFragmentManager, "performOperation");
                        fragment.OnConfirm += () => {

                            fragment.Dismiss();
                            // Hiding the button while the loader shows keeps a second confirm from
                            // sending another request during this one.
                            confirmBtn.Visibility = ViewStates.Gone;
                            loader.Visibility = ViewStates.Visible;

                            transferType = (isDeposit) ? "D" : "R";
                            asyncTransferirValorRedeEmpresas(usuario.rede.id_rede, transferValue, transferType);
                        };
                    }
                    return;
                };
            }
        }

        /// <summary>
        /// Fills the header with the round, turns and chain money from the cached user each time
        /// the activity starts.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            var rodadaTv = FindViewById<TextView>(Resource.Id.rodadaTv);
            var turnosTv = FindViewById<TextView>(Resource.Id.turnosTv);
            var dinheiroTv = FindViewById<TextView>(Resource.Id.dinheiroTv);
            var tituloCaixaTv = FindViewById<TextView>(Resource.Id.tituloCaixaTv);

            rodadaTv.Text = usuario.rodada.ToString();
            turnosTv.Text = usuario.personagem.turnos.ToString();
            dinheiroTv.Text = MaskHelper.ToMoney(usuario.rede.dinheiro, 99999f, false, "$ ");
            tituloCaixaTv.Text = "Chain $";
        }
        /// <summary>
        /// Runs the blocking transfer call on the thread pool and maps the reply's "retorno" to
        /// relogin, insufficient funds, success, or the retry dialog.
        /// </summary>
        public async void asyncTransferirValorRedeEmpresas(int id_rede, float valor, string tipo_transferencia)
        {
            await Task.Run(() => {

                GameApi api = new GameApi();
                string response = api.TransferirValorRedeEmpresas(usuario, loginHelper, id_rede, valor, tipo_transferencia).Result;

                // Replies that arrive after the activity began finishing are dropped without
                // touching the UI.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType; only its property names and types
                        // matter, and they decide which JSON fields are read.
                        var jsonModel = new {
                            retorno = "",
                            turnos = 0,
                            dinheiro_personagem = 0.0,
                            dinheiro_rede = 0.0
                        };

                        var apiResponse = JsonConvert.DeserializeAnonymousType(response, jsonModel);

                        if (apiResponse.retorno == "unauthorized")
                        {
                            // Clears the stored user and requests a relogin; OnActivityResult
                            // resends this transfer if the relogin succeeds.
                            Application.SynchronizationContext.Post(_ => {

                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);

                            }, null);
                        }
                        else if (apiResponse.retorno == "valor-insuficiente")
                        {
                            // The server refused the transfer for lack of funds even though the
                            // local checks passed; the only choice is Cancel, which finishes the
                            // screen.
                            Application.SynchronizationContext.Post(_ => {

                                AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                                alertDialog.SetTitle("Warning!");
                                alertDialog.SetCancelable(false);
                                alertDialog.SetMessage("You do not have the amount informed for the deposit/transfer.");
                                alertDialog.SetNegativeButton("Cancel", (object sender, DialogClickEventArgs e) => { Finish(); });
                                alertDialog.Show();

                            }, null);
                        }
                        else if (apiResponse.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ => {

                                // Money and turns are overwritten with the server's values, not
                                // adjusted locally, and then persisted so other screens read the
                                // new figures.
                                usuario.personagem.dinheiro = apiResponse.dinheiro_personagem;
                                usuario.personagem.turnos = apiResponse.turnos;
                                usuario.rede.dinheiro = apiResponse.dinheiro_rede;
                                loginHelper.SetUsuario(usuario, true);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                // Closes this screen and reopens ChainFinancesActivity through the
                                // override below.
                                OnBackPressed();

                            }, null);
                        }
                        else { throw new Exception("Invalid return: " + apiResponse.retorno); }
                    }
                    catch (Exception)
                    {
                        // Reached by the throw for an unknown retorno or by a deserialization
                        // failure; "Try again" resends the same chain id, amount and type.
                        Application.SynchronizationContext.Post(_ => {

                            AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
                            alertDialog.SetTitle("Warning!");
                            alertDialog.SetCancelable(false);
                            alertDialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alertDialog.SetPositiveButton("Try again", (object sender, DialogClickEventArgs e) => { asyncTransferirValorRedeEmpresas(id_rede, valor, tipo_transferencia); });
                            alertDialog.SetNegativeButton("Cancel", (object sender, DialogClickEventArgs e) => { Finish(); });
                            alertDialog.Show();

                        }, null);
                    }
                }
            });
        }
        /// <summary>
        /// The base call finishes this activity; the ClearTop flag then removes any activities
        /// above an existing ChainFinancesActivity in the task instead of stacking a second copy.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            var intent = new Intent(this, typeof(ChainFinancesActivity));
            intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }
        /// <summary>
        /// Pairs with the restore in OnCreate under the same "savedUsuario" key.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                string jsonUser = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", jsonUser);
            }
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only the relogin request code is handled: a successful relogin resends the transfer
            // with the field values saved at confirm time, any other result for it closes the
            // screen, and other request codes are ignored.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncTransferirValorRedeEmpresas(usuario.rede.id_rede, transferValue, transferType);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN) { Finish(); }
        }
    }
}
