/*
 * Lets a logged-in user pick one company as headquarters and up to three companies from the same
 * activity sector as its branches, then passes that ordered choice to CreateChainConfirmActivity.
 * OnCreate restores or reads the user, sends the user to MainActivity if there is none, binds the
 * views and starts the background fetch. The fetch runs on a worker thread and posts all UI work
 * back through the application synchronization context. The spinner and button handlers are
 * attached only after the company list arrives. The handlers share selectedBranches and
 * possibleBranches, and BranchSelection keeps one entry per branch slot and rejects a company
 * already chosen in any slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using PriteMex.Api;
using PriteMex.Models;
using PriteMex.Helpers;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "CreateChainActivity")]
    public class CreateChainActivity : Activity
    {
        private Usuario usuario;
        private LoginHelper loginHelper;
        private ProgressBar loader;
        private Button confirmBtn;
        private TextView notFoundText;
        private LinearLayout divContent;
        private Spinner hqSpinner;
        private LinearLayout divBranches;
        private Spinner branch1Spinner;
        private Spinner branch2Spinner;
        private Spinner branch3Spinner;
        
        /// <summary>
        /// Key is the branch slot (0, 1 or 2 for branch1Spinner to branch3Spinner) and Value is the
        /// chosen company's id_empresa; the handlers and BranchSelection keep at most one pair per
        /// key, and a new headquarters choice replaces the whole list.
        /// </summary>
        List<KeyValuePair<int, int>> selectedBranches = new List<KeyValuePair<int, int>>();
        /// <summary>
        /// Names shown in all three branch spinners, with an empty first entry, so a branch spinner
        /// position indexes this list directly; it is set only once a headquarters is chosen.
        /// </summary>
        private List<string> possibleBranches;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_create_chain);

            loginHelper = new LoginHelper(this);
            // On recreation, the user JSON written by OnSaveInstanceState is pushed back into
            // loginHelper before GetUsuario reads it, so the recreated screen finds the same user.
            if (savedInstanceState != null) {
                string savedUsuarioJson = savedInstanceState.GetString("savedUsuario");
                if (savedUsuarioJson != null) {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), true);
                }
            }

            // get user
            usuario = loginHelper.GetUsuario();
            // Without a user the screen goes to MainActivity and closes; the return skips view
            // binding and the fetch.
            if (usuario == null) {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = this.FindViewById<ImageView>(Resource.Id.toolbar_back);
            confirmBtn = this.FindViewById<Button>(Resource.Id.confirmBtn);
            loader = this.FindViewById<ProgressBar>(Resource.Id.intermediaryLoader);
            notFoundText = FindViewById<TextView>(Resource.Id.notFoundText);
            divContent = this.FindViewById<LinearLayout>(Resource.Id.divContent);
            hqSpinner = this.FindViewById<Spinner>(Resource.Id.hqSpinner);
            divBranches = this.FindViewById<LinearLayout>(Resource.Id.divBranches);
            branch1Spinner = this.FindViewById<Spinner>(Resource.Id.branch1Spinner);
            branch2Spinner = this.FindViewById<Spinner>(Resource.Id.branch2Spinner);
            branch3Spinner = this.FindViewById<Spinner>(Resource.Id.branch3Spinner);

            // back btn
            closeBtn.Click += (e, i) => {
                closeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));
                Finish();
            };

            // Not awaited, so OnCreate returns at once and the fetch finishes later on its own.
            asyncGetPersonagemEmpresasSemRede();
            
        }

        /// <summary>
        /// Runs the API call inside Task.Run and waits on .Result there, so the UI thread is not
        /// blocked. Every outcome is posted back to the UI thread. The Try Again button in the
        /// error dialog also calls this method.
        /// </summary>
        public async void asyncGetPersonagemEmpresasSemRede()
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                
                // chamada da api
                string json = gameApi.GetPersonagemEmpresasSemRede(usuario, loginHelper).Result;
                // If the screen is closing by the time the response arrives, nothing is parsed or
                // posted.
                if (IsFinishing) return;

                // tenta 
                try 
                {
                    // variaveis
                    var definition = new { retorno = "", empresas = new List<Empresa>() };
                    // The anonymous template gives the expected shape: a retorno status string and
                    // an empresas list.
                    var response = JsonConvert.DeserializeAnonymousType(json, definition);
                    // On unauthorized, the stored user is cleared and MainActivity is started for
                    // RESULT_RELOGIN; the loader stays on screen and no handlers are attached.
                    if (response.retorno == "unauthorized") 
                    {
                        Application.SynchronizationContext.Post(_ => {
                            // expede token
                            loginHelper.ClearUsuario();

                            // vai para main activity
                            StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                    }
                    else if (response.retorno == "ok")
                    {
                        Application.SynchronizationContext.Post(_ => {
                            // get business string list
                            List<string> allBusiness = response.empresas.Select(x => x.nome_fantasia).ToList();
                            // The empty first item is the "nothing chosen" entry, so headquarters
                            // position p maps to response.empresas[p - 1]; for example, position 3
                            // selects empresas[2].
                            allBusiness.Insert(0, "");
                            hqSpinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, allBusiness.ToArray());
                            // Every headquarters change disables confirm and clears the chosen
                            // branches, because the old branches were matched to the previous
                            // headquarters' sector.
                            hqSpinner.ItemSelected += (s, e) => {
                                // reset botao
                                confirmBtn.Enabled = false;

                                // reset branches selected
                                selectedBranches = new List<KeyValuePair<int, int>>();
                                
                                // Candidates share the headquarters' id_ramo_atividade but have a
                                // different id_empresa. For example, with headquarters id 10 in
                                // sector 4, company 11 in sector 4 is listed and company 12 in
                                // sector 5 is not.
                                if (e.Position > 0) {
                                    // get selected hq info
                                    Empresa selectedHq = response.empresas[e.Position - 1];

                                    // find all possible branches
                                    possibleBranches = response.empresas.Where(x => x.id_ramo_atividade == selectedHq.id_ramo_atividade && x.id_empresa != selectedHq.id_empresa)
                                        .Select(x => x.nome_fantasia).ToList();

                                    // check if found any possibleBranches
                                    if (possibleBranches.Count() > 0) {
                                        // define layourt
                                        possibleBranches.Insert(0, "");
                                        // The branch area is shown only when at least one
                                        // candidate exists; otherwise the not-found text replaces
                                        // it.
                                        notFoundText.Visibility = ViewStates.Gone;
                                        divBranches.Visibility = ViewStates.Visible;

                                        // define spinners
                                        branch1Spinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, possibleBranches.ToArray());
                                        // Each spinner gets its own adapter over its own array
                                        // copy of the same list.
                                        branch2Spinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, possibleBranches.ToArray());
                                        branch3Spinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, possibleBranches.ToArray());
                                    } else {
                                        notFoundText.Visibility = ViewStates.Visible;
                                        divBranches.Visibility = ViewStates.Gone;
                                    }
                                } else {
                                    // With the empty headquarters entry chosen, both the branch
                                    // area and the not-found text are hidden.
                                    notFoundText.Visibility = ViewStates.Gone;
                                    divBranches.Visibility = ViewStates.Gone;
                                }
                            };
                            // The position is mapped to a name through possibleBranches, and the
                            // name back to an id through the first company with that
                            // nome_fantasia. Position 0 clears this slot's entry. Confirm is
                            // enabled whenever any slot holds a branch.
                            branch1Spinner.ItemSelected += (s, e) => {
                                if (e.Position > 0) {
                                    var selected = possibleBranches[e.Position];
                                    // If two companies share a nome_fantasia, the id of the first
                                    // one in the response is used.
                                    int selectedBranchId = response.empresas.Where(x => x.nome_fantasia == selected).Select(x => x.id_empresa).First();
                                    BranchSelection(0, selectedBranchId, branch1Spinner);
                                } else {
                                    if (selectedBranches.Any(x => x.Key == 0)) {
                                        selectedBranches.Remove(selectedBranches.Where(x => x.Key == 0).First());
                                    }
                                }
                                confirmBtn.Enabled = selectedBranches.Count > 0;
                            };
                            // Same as the first branch spinner, but for slot 1; the slot index
                            // decides where this branch appears in the final list.
                            branch2Spinner.ItemSelected += (s, e) => {
                                if (e.Position > 0) {
                                    var selected = possibleBranches[e.Position];
                                    int selectedBranchId = response.empresas.Where(x => x.nome_fantasia == selected).Select(x => x.id_empresa).First();
                                    BranchSelection(1, selectedBranchId, branch2Spinner);
                                } else {
                                    if (selectedBranches.Any(x => x.Key == 1)) {
                                        selectedBranches.Remove(selectedBranches.Where(x => x.Key == 1).First());
                                    }
                                }
                                confirmBtn.Enabled = selectedBranches.Count > 0;
                            };
                            // Same again for slot 2, the last branch position.
                            branch3Spinner.ItemSelected += (s, e) => {
                                if (e.Position > 0) {
                                    var selected = possibleBranches[e.Position];
                                    int selectedBranchId = response.empresas.Where(x => x.nome_fantasia == selected).Select(x => x.id_empresa).First();
                                    BranchSelection(2, selectedBranchId, branch3Spinner);
                                } else {
                                    if (selectedBranches.Any(x => x.Key == 2)) {
                                        selectedBranches.Remove(selectedBranches.Where(x => x.Key == 2).First());
                                    }
                                }
                                confirmBtn.Enabled = selectedBranches.Count > 0;
                            };

                            // Generate Chain Btn
                            confirmBtn.Click += (e, i) => {
                                confirmBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));
                                // Checks run in this order: a headquarters and at least one
                                // branch, then branch 3 needs branches 1 and 2, then branch 2
                                // needs branch 1. So only {1}, {1,2} and {1,2,3} get through. The
                                // checks read spinner positions, not selectedBranches.
                                if (hqSpinner.SelectedItemPosition == 0 || selectedBranches.Count < 1) {
                                    Application.SynchronizationContext.Post(_ => {
                                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                        alert.SetTitle("Warning!");
                                        alert.SetCancelable(false);
                                        alert.SetMessage("Choose the Headquarters and at least one branch to proceed.");
                                        alert.SetPositiveButton("OK", (sender, s) => { return; });
                                        alert.Show();
                                    }, null);
                                    return;
                                }
                                // selecionou o branch 03 sem o branch 01 e o branch 02
                                else if (branch3Spinner.SelectedItemPosition > 0 && (branch2Spinner.SelectedItemPosition == 0 || branch1Spinner.SelectedItemPosition == 0)) {
                                    Application.SynchronizationContext.Post(_ => {
                                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                        alert.SetTitle("Warning!");
                                        alert.SetCancelable(false);
                                        alert.SetMessage("Choose the branch 01 and branch 02 to proceed.");
                                        alert.SetPositiveButton("OK", (sender, s) => { return; });
                                        alert.Show();
                                    }, null);
                                    return;
                                }
                                // checar se selecionou o branch 01, caso selecionou o 02
                                else if (branch2Spinner.SelectedItemPosition > 0 && branch1Spinner.SelectedItemPosition == 0) {
                                    Application.SynchronizationContext.Post(_ => {
                                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                        alert.SetTitle("Warning!");
                                        alert.SetCancelable(false);
                                        alert.SetMessage("Choose the branch 01 to proceed.");
                                        alert.SetPositiveButton("OK", (sender, s) => { return; });
                                        alert.Show();
                                    }, null);
                                    return;
                                }
                                // tudo certo go go go
                                var returnList = new List<Empresa>();
                                returnList.Add(response.empresas[hqSpinner.SelectedItemPosition - 1]);
                                foreach (var selectedBranchId in selectedBranches.OrderBy(x => x.Key)) {
                                    returnList.Add(response.empresas.Where(x => x.id_empresa == selectedBranchId.Value).First());
                                }
                                Intent confirmIntent = new Intent(this, typeof(CreateChainConfirmActivity));
                                // The list is passed as JSON in the "selectedBusiness" extra.
                                confirmIntent.PutExtra("selectedBusiness", JsonConvert.SerializeObject(returnList));
                                StartActivity(confirmIntent);
                            };

                            // The loader is swapped for the content only after all handlers are
                            // attached, so no spinner is usable before its handler exists.
                            loader.Visibility = ViewStates.Gone;
                            divContent.Visibility = ViewStates.Visible;
                        }, null);
                    }
                    else 
                    {
                        // retorno invalido
                        throw new Exception("Invalid return: "+ response.retorno);
                    }
                }
                catch (Exception) {
                    // The retry dialog cannot be dismissed without a choice: Try Again starts a
                    // new fetch and Cancel closes the screen. A retry attaches a new set of
                    // handlers again.
                    Application.SynchronizationContext.Post(_ => {
                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetCancelable(false);
                        alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                        alert.SetPositiveButton("Try Again", (sender, s) => { 
                            asyncGetPersonagemEmpresasSemRede();
                        });
                        alert.SetNegativeButton("Cancel", (sender, x) => { Finish(); });
                        alert.Show();
                    }, null);
                    return;
                }
                
            });
        }

        /// <summary>
        /// If the id is already held by any slot, including this slot's current entry, an alert is
        /// shown. Its button resets the spinner to position 0, and that spinner's handler then
        /// removes this slot's old entry. Otherwise this slot's pair is replaced. For example, with
        /// {0:11}, picking 11 in slot 1 raises the alert, and picking 13 in slot 0 turns {0:11}
        /// into {0:13}.
        /// </summary>
        public void BranchSelection(int branchIdx, int selectedBranchId, Spinner spinner) {
            if (selectedBranches.Any(x => x.Value == selectedBranchId)) {
                Application.SynchronizationContext.Post(_ => {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetCancelable(false);
                    alert.SetMessage("This business has already been selected as a Branch.");
                    alert.SetPositiveButton("Cancel", (sender, i) => { 
                        spinner.SetSelection(0);
                    });
                    alert.Show();
                }, null);
                return;
            }
            
            if (selectedBranches.Any(x => x.Key == branchIdx)) {
                selectedBranches.Remove(selectedBranches.Where(x => x.Key == branchIdx).First());
            }
            selectedBranches.Add(new KeyValuePair<int, int>(branchIdx, selectedBranchId));
        }
        

        /// <summary>
        /// The user is saved under the same key OnCreate reads back; nothing is written when there
        /// is no user.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);

            if (usuario != null) {
                var savedUsuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuarioJson);
            }
        }
    }
}
