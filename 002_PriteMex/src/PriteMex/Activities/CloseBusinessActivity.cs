/*
 * Closes the user's current business (usuario.empresa). OnCreate restores the session and loads
 * the accounts that must be settled; they are listed with their values. When the entry of type "T"
 * is positive, confirm is enabled at once; otherwise a bankruptcy checkbox appears and must be
 * checked first. Confirm asks for approval through PerformOperationFragment and then sends the
 * close request with the checkbox state. On success the new turns and money are saved into the
 * session before BusinessListActivity is opened. Network work runs on the thread pool, and UI
 * updates are posted through Application.SynchronizationContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using static Android.Widget.AdapterView;
using static Android.Widget.CompoundButton;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "CloseBusinessActivity")]
    public class CloseBusinessActivity : AppCompatActivity
    {
        /// <summary>
        /// Stores and restores the session user; also used to clear it on an "unauthorized" reply.
        /// </summary>
        private LoginHelper loginHelper;
        private Usuario usuario;

        /// <summary>
        /// View references bound in OnCreate and used by the async callbacks.
        /// </summary>
        ListView accountsList;
        CheckBox bankruptCheck;
        Button confirmBtn;
        ProgressBar loader;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_close_business);

            loginHelper = new LoginHelper(this);

            // A saved user is written back through loginHelper before GetUsuario reads it, so
            // recreation keeps the session.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            usuario = loginHelper.GetUsuario();

            // Without a session the activity hands off to MainActivity and returns before wiring
            // any view.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.btnClose);

            accountsList = FindViewById<ListView>(Resource.Id.accounts_list);
            bankruptCheck = FindViewById<CheckBox>(Resource.Id.bankruptCheck);
            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, .8f));
                Finish();
            };

            // Confirm follows the checkbox both ways, so unchecking disables it again.
            bankruptCheck.CheckedChange += (s, e) => { confirmBtn.Enabled = e.IsChecked; };

            // Unlike the chain screen, no selection is needed. OnConfirm hides the button and
            // shows the loader before sending, so a second submit is blocked.
            confirmBtn.Click += (e, i) =>
            {
               confirmBtn.StartAnimation(new AlphaAnimation(1f, .8f));
               var fragment = new PerformOperationFragment(this, usuario, "Close Business", 1);
               fragment.Show(SupportFragmentManager, "performOperation");
               fragment.OnConfirm += () =>
               {
                   fragment.Dismiss();
                   confirmBtn.Visibility = ViewStates.Gone;
                   loader.Visibility = ViewStates.Visible;
                   asyncFecharEmpresa();
               };
           };

            // Loading starts immediately; the loader stays visible until the account list arrives.
            asyncGetEmpresaContasParaFechar();
        }

        #region Async Functions
        /// <summary>
        /// Fetches the accounts of usuario.empresa to show before closing.
        /// </summary>
        public async void asyncGetEmpresaContasParaFechar()
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string res = gameApi.GetEmpresaContasParaFechar(usuario, loginHelper, usuario.empresa.id_empresa).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        // Template object for DeserializeAnonymousType: a retorno code plus the
                        // account list.
                        var typeDef = new { retorno = "", contas = new List<ContaParaFechar>() };
                        var response = JsonConvert.DeserializeAnonymousType(res, typeDef);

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

                                // SetDynamicHeight resizes the ListView after its adapter is set.
                                accountsList.Adapter = new CloseBusinessAccountsListAdapter(this, response.contas);
                                ListHelper.SetDynamicHeight(accountsList);

                                // Uses the first account whose tipo is "T". A value above 0, such
                                // as 250, enables confirm directly. A value of 0 or less, such as
                                // -150, shows the bankruptcy checkbox, and confirm stays disabled
                                // until it is checked.
                                if (response.contas.Where(x => x.tipo == "T").First().valor > 0)
                                {
                                    confirmBtn.Enabled = true;
                                }
                                else
                                {
                                    bankruptCheck.Visibility = ViewStates.Visible;
                                }

                            }, null);
                        }
                        else throw new Exception("Invalid return: " + response.retorno);
                    }
                    catch (Exception)
                    {
                        Application.SynchronizationContext.Post(_ => {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try Again", (sender, s) =>
                            {
                                asyncGetEmpresaContasParaFechar();
                            });
                            alert.SetNegativeButton("Cancel", (sender, x) =>
                            {
                                Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Sends the close request. The known retorno codes are unauthorized, turno-insuficiente
        /// and ok.
        /// </summary>
        public async void asyncFecharEmpresa()
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();

                // bankruptCheck.Checked is read here, on the worker thread. It stays false on the
                // positive-total path, where the checkbox is never shown.
                string res = gameApi.FecharEmpresa(usuario, loginHelper, usuario.empresa.id_empresa, bankruptCheck.Checked).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        // Template whose turnos and dinheiro carry the character's values after
                        // the close.
                        var typeDef = new { retorno = "", turnos = 0, dinheiro = 0.00d };
                        var response = JsonConvert.DeserializeAnonymousType(res, typeDef);

                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            // Not enough turns offers only Cancel, which closes the screen.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough turns.");
                                alert.SetNegativeButton("Cancel", (sender, s) =>
                                {
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // The reply's turns and money are copied into the session and
                            // persisted with SetUsuario, so later screens show them. NewTask |
                            // ClearTop then opens BusinessListActivity; if an instance already
                            // sits lower in the task, the activities above it, this one included,
                            // are removed.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                usuario.personagem.turnos = response.turnos;
                                usuario.personagem.dinheiro = response.dinheiro;
                                loginHelper.SetUsuario(usuario, true);
                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                                Intent intent = new Intent(this, typeof(BusinessListActivity));
                                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                                StartActivity(intent);
                            }, null);
                        }
                        else throw new Exception("Invalid return: " + response.retorno);
                    }
                    catch (Exception)
                    {
                        Application.SynchronizationContext.Post(_ => {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            // "Try Again" resends the close request with the current checkbox
                            // state.
                            alert.SetPositiveButton("Try Again", (sender, s) =>
                            {
                                asyncFecharEmpresa();
                            });
                            alert.SetNegativeButton("Cancel", (sender, x) =>
                            {
                                Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// Stores the user under "savedUsuario", the key OnCreate reads back.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                string serializedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", serializedUsuario);
            }
        }

        /// <summary>
        /// Fills the header from usuario, showing the business's own money
        /// (usuario.empresa.dinheiro) rather than the character's. The market value field gets
        /// fixed text.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            var currentRound = FindViewById<TextView>(Resource.Id.currentRound);
            var currentTurns = FindViewById<TextView>(Resource.Id.currentTurns);
            var currentMoney = FindViewById<TextView>(Resource.Id.currentMoney);
            var currentMarketValue = FindViewById<TextView>(Resource.Id.currentMarketValue);

            currentRound.Text = usuario.rodada.ToString();
            currentTurns.Text = usuario.personagem.turnos.ToString();
            currentMoney.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false);
            currentMarketValue.Text = "Business $";
        }
    }
}
