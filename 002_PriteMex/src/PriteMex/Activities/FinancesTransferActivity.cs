/*
 * Lets the signed-in user move money between their personal balance and their business balance, in
 * the direction set by the "isDeposit" extra. OnCreate restores the user through LoginHelper,
 * fills the balance labels, checks the typed amount against the source balance and then opens a
 * PerformOperationFragment, whose OnConfirm callback calls asyncTransferirValorEmpresa. That
 * method queries GameApi on a worker thread and posts each outcome to the UI thread: "ok" copies
 * the server's balances and turns into the stored user, while "unauthorized" opens MainActivity
 * for a result that OnActivityResult uses to resend the same transfer. transferValue and
 * transferType live in fields so that retry can reuse them. OnSaveInstanceState writes the user as
 * JSON under "savedUsuario", the key OnCreate reads back.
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
using PriteMex.Fragments;
using PriteMex.Api;
using PriteMex.Models;
using Newtonsoft.Json;
using AndroidX.AppCompat.App;

namespace PriteMex.Activities
{
    [Activity(Label = "FinancesTransferActivity")]
    public class FinancesTransferActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// loginHelper owns the stored user; usuario is the copy this screen reads and later
        /// updates after a successful transfer.
        /// </summary>
        LoginHelper loginHelper;
        Models.Usuario usuario;

        ProgressBar loader;

        bool isDeposit;
        /// <summary>
        /// Assigned by the TryParse in the confirm handler and reused by OnActivityResult, so a
        /// retry after re-login sends the amount last entered.
        /// </summary>
        float transferValue;
        string transferType;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.finances_transfer);

            // The footer layout is inflated without a parent and appended to the scroll view at
            // runtime.
            var container = FindViewById<AndroidX.Core.Widget.NestedScrollView>(Resource.Id.transfer_funds_content);
            var layoutInflater = (LayoutInflater) GetSystemService(Context.LayoutInflaterService);
            var view = layoutInflater.Inflate(Resource.Layout.raised_bottom_navigation_footer, null);

            container.SetBackgroundColor(Android.Graphics.Color.ParseColor("#fcfcfc"));
            container.AddView(view);

            loginHelper = new LoginHelper(this);

            // The saved user is pushed back into LoginHelper before GetUsuario, so a recreated
            // activity reads the same user it had before.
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

            // Everything below dereferences usuario, so without a user the screen hands over to
            // MainActivity and stops here.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var titleText = FindViewById<TextView>(Resource.Id.title_text);
            var closeBtn = FindViewById<ImageView>(Resource.Id.close_btn);
            var leftLabel = FindViewById<TextView>(Resource.Id.left_label);
            var leftBalance = FindViewById<TextView>(Resource.Id.left_balance);
            var rightLabel = FindViewById<TextView>(Resource.Id.right_label);
            var rightBalance = FindViewById<TextView>(Resource.Id.right_balance);

            var previewText = FindViewById<TextView>(Resource.Id.preview_text);
            var transferValueEdt = FindViewById<EditText>(Resource.Id.transfer_value_edt);
            var confirmBtn = FindViewById<Button>(Resource.Id.confirm_btn);

            loader = FindViewById<ProgressBar>(Resource.Id.loader);

            // Close view
            closeBtn.Click += (e, i) => {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                OnBackPressed();
            };

            // A missing extra yields false, so the screen then behaves as a withdrawal.
            isDeposit = Intent.GetBooleanExtra("isDeposit", false);

            // Set title
            if (isDeposit) {
                titleText.Text = "Deposit Funds";
                leftLabel.Text = "Personal Balance:";
                leftBalance.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, 9999999d, false, "$ ");
                rightLabel.Text = "Business Balance";
                rightBalance.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 9999999d, false, "$ ");
            } else {
                titleText.Text = "Withdraw Funds";
                leftLabel.Text = "Business Balance:";
                leftBalance.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 9999999d, false, "$ ");
                rightLabel.Text = "Personal Balance:";
                rightBalance.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, 9999999d, false, "$ ");
            }

            // Runs on every edit; text that fails to parse blanks the preview, otherwise e.g.
            // "12.5" is shown formatted with a "$ " prefix.
            transferValueEdt.TextChanged += (s, e) => {
                double dblValue;
                previewText.Text = double.TryParse(transferValueEdt.Text.Trim(), out dblValue)
                    ? previewText.Text = MaskHelper.ToMoney(dblValue, 10000d, false, "$ ")
                    : "";
            };

            confirmBtn.Click += (e, i) => {
                confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                // Invalid value
                if (!float.TryParse(transferValueEdt.Text.Trim(), out transferValue) || transferValue < 0.01) {
                    var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage($"Enter the amount to transfer.");

                    alert.SetPositiveButton("OK", (s, args) => {
                        transferValueEdt.RequestFocus();
                    });

                    alert.Show();
                    return;
                }

                // Validate if current value is available
                if (isDeposit && usuario.personagem.dinheiro < transferValue) {
                    var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage($"You do not have the balance entered for the deposit.");

                    alert.SetPositiveButton("OK", (s, args) => {
                        transferValueEdt.RequestFocus();
                    });

                    alert.Show();
                    return;
                }

                // A withdrawal takes money from the business balance, so that is the one compared
                // here.
                if (!isDeposit && usuario.empresa.dinheiro < transferValue) {
                    var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage($"The business does not have the balance informed for the withdrall.");

                    alert.SetPositiveButton("OK", (s, args) => {
                        transferValueEdt.RequestFocus();
                    });

                    alert.Show();
                    return;
                }

                // Pop up modal confirmation fragment
                PerformOperationFragment performOperationFragment;

                // The fragment receives the source account's balance and a cost of one turn plus
                // the transfer amount.
                if (isDeposit) {
                    performOperationFragment = new PerformOperationFragment(
                        this,
                        usuario,
                        operationName: "Deposit funds",
                        costTurns: 1,
                        costMoney: transferValue,
                        balance: usuario.personagem.dinheiro,
                        accountType: "Safe Box",
                        holderType: "Personal",
                        paymentType: "Cash"
                    );
                } else {
                    performOperationFragment = new PerformOperationFragment(
                        this,
                        usuario,
                        operationName: "Withdraw funds",
                        costTurns: 1,
                        costMoney: transferValue,
                        balance: usuario.empresa.dinheiro,
                        accountType: "Business Balance",
                        holderType: "Legal Person",
                        paymentType: "Cash"
                    );
                }

                performOperationFragment.Show(SupportFragmentManager, "performOperation");

                // Confirm callback
                performOperationFragment.OnConfirm += () => {
                    // Hiding the confirm button while the loader shows keeps a second tap from
                    // sending another request for the same transfer.
                    performOperationFragment.Dismiss();

                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;

                    // 'D' - Deposit; 'R' - Withdraw
                    transferType = isDeposit ? "D" : "R";
                    // The business id always comes from the current user.
                    asyncTransferirValorEmpresa (usuario.empresa.id_empresa, transferValue, transferType);
                };
            };
        }

        /// <summary>
        /// Runs each time the screen becomes visible, so the header shows round, turns and business
        /// balance from the current usuario.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            var roundText = FindViewById<TextView>(Resource.Id.round_text);
            var turnsText = FindViewById<TextView>(Resource.Id.turns_text);
            var busTotalBalance = FindViewById<TextView>(Resource.Id.bussiness_total_balance);
            var busTotalBalanceDesc = FindViewById<TextView>(Resource.Id.bussiness_total_balance_desc);

            roundText.Text = $"{usuario.rodada}";
            turnsText.Text = $"{usuario.personagem.turnos}";

            busTotalBalance.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999d, false, "$ ");
            busTotalBalanceDesc.Text = $"Business $";
        }

        /// <summary>
        /// async void with the network call inside Task.Run: the worker blocks on Result, not the
        /// UI thread, and every view change is posted through Application.SynchronizationContext
        /// because views may only be touched on the UI thread. The "Try Again" button re-enters
        /// this method with the same arguments.
        /// </summary>
        public async void asyncTransferirValorEmpresa(int id_empresa, float valor, string tipo_transferencia) {
            var task = Task.Run(() => {
                var gameApi = new GameApi();
                var responseJson = gameApi.TransferirValorEmpresa(usuario, loginHelper, id_empresa, valor, tipo_transferencia).Result;

                // Once the activity is finishing, the response is dropped and no dialog or
                // navigation is attempted.
                if (IsFinishing)
                    return;

                try{
                    // Anonymous template giving DeserializeAnonymousType the field names and types
                    // expected in the response.
                    var respDef = new {
                        retorno = "",
                        turnos = 0,
                        dinheiro_personagem = 0.0,
                        dinheiro_empresa = 0.0
                    };

                    var response = JsonConvert.DeserializeAnonymousType(responseJson, respDef);

                    if (response.retorno == "unauthorized") {
                        // User unauthorized
                        Application.SynchronizationContext.Post(e => {
                            loginHelper.ClearUsuario();
                            // The result of this request is handled in OnActivityResult, which
                            // retries or closes the screen.
                            StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);

                    } else if (response.retorno == "valor-insuficiente") {
                        // Insufficient balance
                        Application.SynchronizationContext.Post(e => {
                            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            // Not cancelable, so the only way out is Cancel, which closes the
                            // screen.
                            alert.SetCancelable(false);
                            alert.SetMessage("You do not have the quantity entered for the deposit/withdraw.");

                            alert.SetNegativeButton("Cancel", (sender, args) => {
                                Finish();
                            });

                            alert.Show();
                        }, null);

                    } else if (response.retorno == "ok") {
                        // Success!
                        Application.SynchronizationContext.Post(e => {
                            // The balances and turns are replaced with the server's values instead
                            // of being computed locally from the transfer amount.
                            usuario.personagem.dinheiro = response.dinheiro_personagem;
                            usuario.personagem.turnos = response.turnos;
                            usuario.empresa.dinheiro = response.dinheiro_empresa;
                            loginHelper.SetUsuario(usuario, true);

                            Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                            // Goes through the overridden OnBackPressed, which restarts
                            // FinancesActivity or ManageBusinessActivity.
                            OnBackPressed();
                        }, null);
                    } else throw new Exception("Invalid return: " + response.retorno);

                } catch (Exception ex) {
                    // Application generic error
                    Application.SynchronizationContext.Post(e => {
                        // Reached for an unknown retorno value as well as for parse or other
                        // exceptions, all shown with the same message.
                        var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetCancelable(false);
                        alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");

                        alert.SetPositiveButton("Try Again", (sender, args) => {
                            asyncTransferirValorEmpresa(id_empresa, valor, tipo_transferencia);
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

        public override void OnBackPressed()
        {
            // The base call finishes this screen; a target activity is then started in both
            // branches.
            base.OnBackPressed();

            // Only the presence of "isInitialDeposit" is checked, its value is never read; the
            // target gets ClearTop with NewTask and a "shouldRefresh" flag.
            if (Intent.HasExtra("isInitialDeposit")) {
                var intent = new Intent(this, typeof(ManageBusinessActivity));
                intent.PutExtra("shouldRefresh", true);
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                StartActivity(intent);
            } else {
                var intent = new Intent(this, typeof(FinancesActivity));
                intent.SetFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// usuario is null only when OnCreate redirected to login, and then nothing is saved.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                var usuarioSerialized = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioSerialized);
            }
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            // User tried to log in
            // Call the same function again to retry transfer
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) {
                // Reuses the amount and type stored from the confirmed operation.
                asyncTransferirValorEmpresa(usuario.empresa.id_empresa, transferValue, transferType);
            } else if (requestCode == RequestActivityResults.RESULT_RELOGIN) {
                // A canceled or failed re-login closes the screen; results for other request codes
                // are ignored.
                Finish();
            }
        }
    }
}
