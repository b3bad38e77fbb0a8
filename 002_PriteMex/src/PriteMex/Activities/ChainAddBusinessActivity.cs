/*
 * Lets the signed-in user pick one of their businesses and add it to a business chain. OnCreate
 * restores the user, reads the chain from the Intent and starts loading the player's businesses
 * that have no chain; only those in the chain's activity branch and not already in it are offered
 * in a spinner, after a blank first entry. Confirm asks for approval through
 * PerformOperationFragment and then sends the add request. Both requests run on the thread pool
 * and post every UI change back through Application.SynchronizationContext; an "unauthorized"
 * reply clears the session and opens MainActivity for re-login.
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
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.Snackbar;
using Newtonsoft.Json;
using static Android.Widget.AdapterView;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "ChainAddBusinessActivity")]
    public class ChainAddBusinessActivity : AppCompatActivity
    {
        /// <summary>
        /// Session user. OnCreate loads it, the API calls and OnStart read it, and
        /// OnSaveInstanceState serializes it.
        /// </summary>
        private Usuario usuario;
        private LoginHelper loginHelper;

        private ProgressBar loader;
        private Button confirmBtn;
        private TextView notFoundText;
        private LinearLayout divContent;
        private Spinner branchSpinner;

        /// <summary>
        /// The chain being extended, deserialized from the "json" Intent extra; IsPossibleBranch
        /// compares candidates against its branch and its current member list.
        /// </summary>
        private RedeEmpresa chain;
        /// <summary>
        /// Filtered candidates in spinner order. Spinner position p maps to possibleBranches[p - 1]
        /// because position 0 is the blank entry, so position 3 selects possibleBranches[2].
        /// </summary>
        private List<Empresa> possibleBranches;
        /// <summary>
        /// Chain id from the "id_rede" extra, 0 when the extra is absent; it is sent unchanged with
        /// the add request.
        /// </summary>
        private int id_rede;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_chain_add_business);

            loginHelper = new LoginHelper(this);

            // A saved user is written back through loginHelper before GetUsuario runs, so a
            // recreated activity sees the same session.
            if (savedInstanceState != null)
            {
                var savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }

            usuario = loginHelper.GetUsuario();

            // Without a session the activity hands off to MainActivity and returns before any view
            // lookup or API call.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.btnClose);

            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            notFoundText = FindViewById<TextView>(Resource.Id.notFoundText);
            divContent = FindViewById<LinearLayout>(Resource.Id.divContent);
            branchSpinner = FindViewById<Spinner>(Resource.Id.branchSpinner);

            // Close plays a short fade and finishes; no request is cancelled.
            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, .8f));
                Finish();
            };

            id_rede = Intent.GetIntExtra("id_rede", 0);
            chain = JsonConvert.DeserializeObject<RedeEmpresa>(Intent.GetStringExtra("json"));

            // The confirm and spinner handlers are attached only after this load succeeds, so
            // confirm does nothing until the list exists.
            asyncGetPersonagemEmpresasSemRede();
        }

        /// <summary>
        /// A business qualifies when its id_ramo_atividade equals the chain's and its id_empresa is
        /// not already in chain.empresas. For example, with chain branch 4 and members {10, 12},
        /// business 11 of branch 4 qualifies, while 12 and any business of branch 5 do not.
        /// </summary>
        private bool IsPossibleBranch(Empresa x) {
            return x.id_ramo_atividade == chain.id_ramo_atividade && !chain.empresas.Any(y => y.id_empresa == x.id_empresa);
        }

        /// <summary>
        /// Any selection enables confirm, including the blank entry; ConfirmBtn_Click checks for
        /// that case itself.
        /// </summary>
        void BranchSpinner_ItemSelected(object s, ItemSelectedEventArgs e) {
            confirmBtn.Enabled = true;
        }

        private void ConfirmBtn_Click(object e, EventArgs i)
        {
            confirmBtn.StartAnimation(new AlphaAnimation(1f, .8f));

            // Position 0 is the blank entry, so a warning is shown instead of a request.
            if (branchSpinner.SelectedItemPosition == 0)
            {
                Application.SynchronizationContext.Post(_ =>
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetCancelable(false);
                    alert.SetMessage("Select the business to continue.");
                    alert.SetPositiveButton("Got it", (sender, s) =>
                    {
                        return;
                    });
                    alert.Show();
                }, null);
            }
            else
            {
                // The add runs only when the fragment raises OnConfirm. Hiding the button and
                // showing the loader there blocks a second submit while the request runs.
                var fragment = new PerformOperationFragment(this, usuario, "Add business on the chain", 1);
                fragment.Show(SupportFragmentManager, "performOperation");
                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();
                    confirmBtn.Visibility = ViewStates.Gone;
                    loader.Visibility = ViewStates.Visible;
                    // Subtract 1 to skip the blank spinner entry.
                    int id_empresa = possibleBranches[branchSpinner.SelectedItemPosition - 1].id_empresa;
                    asyncAdicionarNegocioRedeEmpresa(id_empresa);
                };
            }
        }
        #region Async Functions
        /// <summary>
        /// async void runs the call on a worker thread, so the blocking .Result does not stall the
        /// UI. The IsFinishing check skips all follow-up once the activity is closing.
        /// </summary>
        public async void asyncGetPersonagemEmpresasSemRede()
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string res = gameApi.GetPersonagemEmpresasSemRede(usuario, loginHelper).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        // Template object for DeserializeAnonymousType, giving the expected reply
                        // shape: a retorno code plus a list of businesses.
                        var typeDef = new { retorno = "", empresas = new List<Empresa>() };
                        var response = JsonConvert.DeserializeAnonymousType(res, typeDef);

                        // Clears the stored user and opens MainActivity for result with
                        // RESULT_RELOGIN.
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
                                List<string> branchOptions = new List<string>();
                                possibleBranches = response.empresas.Where(IsPossibleBranch).ToList();

                                // The blank entry is added only when there are candidates. With
                                // none, the adapter is empty and notFoundText is shown.
                                if (possibleBranches.Count() > 0)
                                {
                                    branchOptions.Insert(0, "");
                                    possibleBranches.Select(x => x.nome_fantasia)
                                                .ToList()
                                                .ForEach(x => branchOptions.Add(x));

                                    notFoundText.Visibility = ViewStates.Gone;
                                }
                                else
                                {
                                    notFoundText.Visibility = ViewStates.Visible;
                                }

                                // The adapter is built from branchOptions, so names line up with
                                // possibleBranches shifted by one.
                                branchSpinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, branchOptions.ToArray());
                                branchSpinner.ItemSelected += BranchSpinner_ItemSelected;
                                confirmBtn.Click += ConfirmBtn_Click;

                                loader.Visibility = ViewStates.Gone;
                                divContent.Visibility = ViewStates.Visible;
                            }, null);
                        }
                        else throw new Exception("Invalid return: " + response.retorno);
                    }
                    catch (Exception)
                    {
                        // Reached on malformed JSON or an unknown retorno code. "Try again" reruns
                        // the whole load, and "Cancel" closes the screen.
                        Application.SynchronizationContext.Post(_ => {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, s) =>
                            {
                                asyncGetPersonagemEmpresasSemRede();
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
        /// Sends the add request for the chosen business. The known retorno codes are unauthorized,
        /// rede-invalida, turno-insuficiente and ok.
        /// </summary>
        public async void asyncAdicionarNegocioRedeEmpresa(int id_empresa)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string res = gameApi.AdicionarNegocioRedeEmpresa(usuario, loginHelper, id_rede, id_empresa).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        var typeDef = new { retorno = "" };
                        var response = JsonConvert.DeserializeAnonymousType(res, typeDef);

                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "rede-invalida")
                        {
                            // An invalid chain offers only Cancel, which closes the screen; there
                            // is no retry.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("The Business Chain is not valid. Verify the given informations and try again.");
                                alert.SetNegativeButton("Cancel", (sender, i) =>
                                {
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            // Not enough turns also ends the screen without retry.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough turns.");
                                alert.SetNegativeButton("Cancel", (sender, i) =>
                                {
                                    Finish();
                                });
                                alert.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // On success a toast is shown and the activity finishes.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                Finish();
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
                            alert.SetPositiveButton("Try again", (sender, i) =>
                            {
                                // The retry resends the same id_empresa.
                                asyncAdicionarNegocioRedeEmpresa(id_empresa);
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
        /// Fills the header with round, turns and the character's money from usuario, which
        /// OnCreate must already have set.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            var currentRound = FindViewById<TextView>(Resource.Id.currentRound);
            var currentTurns = FindViewById<TextView>(Resource.Id.currentTurns);
            var currentMoney = FindViewById<TextView>(Resource.Id.currentMoney);

            currentRound.Text = usuario.rodada.ToString();
            currentTurns.Text = usuario.personagem.turnos.ToString();
            currentMoney.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, 99999, false);
        }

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
    }
}
