/*
 * Shows the company's bills to pay as one pager tab per group returned by the server, lets the
 * user tick which bills in the current tab to pay, and sends the payment for that tab's due round.
 * OnCreate restores or loads the user, wires the buttons and starts
 * asyncGetEmpresaContasAPagarAssistente; its posted result builds the adapter and marks every bill
 * selected. The selection is kept as (tab index, id_tipo_conta) pairs, which UpdateVrContas sums
 * for the visible tab into vr_contas; both the button label and the confirm fragment use that sum.
 * A successful payment updates money and turns, saves the user, and reloads the list on the same
 * tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ViewPager.Widget;
using PriteMex.Api;
using PriteMex.Adapters;
using PriteMex.Enums;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.Tabs;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    /// <summary>
    /// Needs a logged-in user; without one it opens MainActivity and finishes.
    /// </summary>
    [Activity(Label = "FinancesPayableAssistantActivity")]
    public class FinancesPayableAssistantActivity : AppCompatActivity
    {
        /// <summary>
        /// Supplies the user on create; every later change to usuario is pushed back through
        /// SetUsuario.
        /// </summary>
        private LoginHelper loginHelper;
        private Usuario usuario;
        private ProgressBar loader;
        private TabLayout tabLayout;
        private ViewPager viewPager;
        private TextView turnsText;
        private TextView balanceText;
        private Button confirmBtn;
        private FinancesPayableAssistantPageAdapter adapter;
        /// <summary>
        /// Sum of valor over the selected bills of the tab last passed to UpdateVrContas; it is the
        /// amount handed to the confirm fragment.
        /// </summary>
        private double vr_contas;
        /// <summary>
        /// Selected bills as (tab index, id_tipo_conta) pairs, keyed by tab because the same bill
        /// type id can appear in several tabs; rebuilt with every bill selected on each load.
        /// </summary>
        private List<KeyValuePair<int, int>> contas_selecionadas;
        /// <summary>
        /// Bill groups in tab order, so SelectedTabPosition indexes straight into this list.
        /// </summary>
        private List<ContasAPagar> contas;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.SetContentView(Resource.Layout.activity_finances_payable_assistant);

            this.loginHelper = new LoginHelper(this);

            // After a process restart, the JSON saved in OnSaveInstanceState is put back into the
            // helper before GetUsuario reads it.
            if (savedInstanceState != null)
            {
                var savedUsuarioJson = savedInstanceState.GetString("savedUsuario");

                if (savedUsuarioJson != null)
                {
                    this.loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), true);
                }
            }

            this.usuario = this.loginHelper.GetUsuario();

            // Returning here stops the rest of OnCreate, which dereferences usuario.
            if (this.usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));

                this.Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.financesPayableAssistantCloseBtn);
            this.loader = FindViewById<ProgressBar>(Resource.Id.financesPayableAssistantLoading);
            this.tabLayout = FindViewById<TabLayout>(Resource.Id.financesPayableAssistantTabLayout);
            this.viewPager = FindViewById<ViewPager>(Resource.Id.financesPayableAssistantViewPager);
            this.confirmBtn = FindViewById<Button>(Resource.Id.financesPayableAssistantConfirmBtn);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                OnBackPressed();
            };

            // Each click builds a new fragment using the current tab's vr_contas at that moment,
            // and subscribes to its OnConfirm after showing it.
            confirmBtn.Click += delegate
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                var fragment = new PerformOperationFragment(
                this,
                this.usuario,
                "Pay bills",
                EnumTipoRegistro.Pagar,
                this.vr_contas,
                this.usuario.empresa.dinheiro,
                "Business Balance",
                "Legal Person",
                "Cash");

                fragment.Show(this.SupportFragmentManager, "performOperation");

                //Ao confirmar operação
                fragment.OnConfirm += delegate {
                    fragment.Dismiss();

                    //Monta o loading
                    this.loader.Visibility = ViewStates.Visible;
                    this.viewPager.Visibility = ViewStates.Gone;
                    this.tabLayout.Visibility = ViewStates.Gone;
                    this.confirmBtn.Visibility = ViewStates.Gone;

                    // Only the current tab is paid: its due round plus the ids of the pairs with
                    // that tab's index. Example: pairs (0,3), (0,5), (1,3) on tab 0 send ids
                    // [3,5].
                    var rodadaVencto = this.contas[this.tabLayout.SelectedTabPosition].rodada_vencto;

                    var contasRodada = this.contas_selecionadas.Where(x => x.Key == this.tabLayout.SelectedTabPosition).Select(x => x.Value).ToList();

                    asyncPagarTipoContaEmpresaAssistente(rodadaVencto, contasRodada);
                };
            };

            asyncGetEmpresaContasAPagarAssistente(this.usuario.empresa.id_empresa);
        }

        /// <summary>
        /// Fetches the bill groups off the UI thread, blocking the worker on the API task with
        /// Result. Every outcome is posted to the main thread through
        /// Application.SynchronizationContext because views may only be touched there. reselectTab
        /// is passed through to the response handler so that a reload after payment stays on the
        /// same page.
        /// </summary>
        public async void asyncGetEmpresaContasAPagarAssistente(int id_empresa, int? reselectTab = null)
        {
            //Spin off a new thread to do our work
            await Task.Run(() =>
            {
                GameApi game = new GameApi();

                var response = game.GetEmpresaContasAPagarAssistente(this.usuario, this.loginHelper, id_empresa).Result;

                // If the user closed the app while the task was running, don't do anything.
                if (this.IsFinishing)
                    return;

                // A parse failure, or any unknown retorno through the throw below, lands in the
                // catch and shows the retry dialog.
                try
                {
                    var definition = new { retorno = "", contas_a_pagar = new List<ContasAPagar>() };
                    var jsonResponse = JsonConvert.DeserializeAnonymousType(response, definition);

                    if (jsonResponse.retorno == "unauthorized")
                    {
                        // The session was rejected, so the stored user is cleared and login is
                        // opened for a result.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            this.loginHelper.ClearUsuario();

                            this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                    }
                    else if (jsonResponse.retorno == "ok")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            ResponseGetEmpresaContasAPagarAssistente(reselectTab, jsonResponse.contas_a_pagar);
                        }, null);
                    }
                    else
                    {
                        throw new Exception("Invalid return: " + jsonResponse.retorno);
                    }
                }
                catch (Exception ex)
                {
                    Application.SynchronizationContext.Post(_ =>
                    {
                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetCancelable(false);
                        alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");

                        // Retrying passes no reselectTab, so the reloaded pager opens on its first
                        // page.
                        alert.SetPositiveButton("Try Again", (sender, e) => asyncGetEmpresaContasAPagarAssistente(id_empresa));
                        alert.SetNegativeButton("Cancel", (sender, e) => this.Finish());

                        alert.Show();
                    }, null);
                }
            });
        }

        /// <summary>
        /// Recomputes vr_contas for one tab by adding valor for each bill whose (position,
        /// id_tipo_conta) pair is in the selection; KeyValuePair equality compares both key and
        /// value. Example: tab 0 with bill 3 worth 100 and bill 5 worth 50, after pair (0,5) is
        /// removed, gives 100. A position with no group leaves 0, which disables the button.
        /// </summary>
        private void UpdateVrContas(int position, List<ContasAPagar> contas)
        {
            this.vr_contas = 0;

            contas.ElementAtOrDefault(position)?.contas_a_pagar.ForEach(y =>
            {
                if (this.contas_selecionadas.Any(x => new KeyValuePair<int, int>(position, y.id_tipo_conta).Equals(x)))
                {
                    this.vr_contas += y.valor;
                }
            });

            this.confirmBtn.Text = "Pay - " + MaskHelper.ToMoney(this.vr_contas, 1000, false, "$ ");
            this.confirmBtn.Enabled = (this.vr_contas > 0);
        }

        /// <summary>
        /// Pays the given bill type ids for one due round, using the same threading pattern as the
        /// fetch. The two insufficiency answers show a dialog whose only button closes the
        /// activity; the loader stays visible until then.
        /// </summary>
        public async void asyncPagarTipoContaEmpresaAssistente(int rodada_vencto, List<int> contas_rodada)
        {
            // Spin off a new thread to do our work
            await Task.Run(() =>
            {
                GameApi game = new GameApi();

                var response = game.PagarTipoContaEmpresaAssistente(this.usuario, this.loginHelper, this.usuario.empresa.id_empresa, rodada_vencto, contas_rodada).Result;

                // If the user closed the app while the task was running, don't do anything.
                if (this.IsFinishing)
                    return;

                try
                {
                    var definition = new { retorno = "", dinheiro = 0f, turnos = 0 };
                    var jsonResponse = JsonConvert.DeserializeAnonymousType(response, definition);

                    if (jsonResponse.retorno == "unauthorized")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            this.loginHelper.ClearUsuario();

                            this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                    }
                    else if (jsonResponse.retorno == "dinheiro-insuficiente")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("You don't have enough money.");

                            alert.SetNegativeButton("Cancel", (sender, e) => this.Finish());

                            alert.Show();
                        }, null);
                    }
                    else if (jsonResponse.retorno == "turno-insuficiente")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("You don't have enough turns.");

                            alert.SetNegativeButton("Cancel", (sender, e) => this.Finish());

                            alert.Show();
                        }, null);
                    }
                    else if (jsonResponse.retorno == "ok")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            this.pagarTipoContaEmpresaAssistenteResonse(jsonResponse.dinheiro, jsonResponse.turnos);
                        }, null);
                    }
                    else
                    {
                        // Unknown answers go to the catch, whose Try Again repeats the payment
                        // with the same round and ids.
                        throw new Exception("Invalid return: " + jsonResponse.retorno);
                    }
                }
                catch (Exception ex)
                {
                    Application.SynchronizationContext.Post(_ =>
                    {
                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetCancelable(false);
                        alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                        alert.SetPositiveButton("Try Again", (sender, e) => asyncPagarTipoContaEmpresaAssistente(rodada_vencto, contas_rodada));
                        alert.SetNegativeButton("Cancel", (sender, e) => this.Finish());

                        alert.Show();
                    }, null);
                }
            });
        }

        /// <summary>
        /// Runs on the main thread with a fresh list. It shows the content, saves the user, and
        /// replaces the adapter and tabs. Every bill starts selected, and the button is computed
        /// for page 0 before any reselection.
        /// </summary>
        private void ResponseGetEmpresaContasAPagarAssistente(int? reselectTab, List<ContasAPagar> contas)
        {
            // Update UI
            this.loader.Visibility = ViewStates.Gone;
            this.viewPager.Visibility = ViewStates.Visible;
            this.tabLayout.Visibility = ViewStates.Visible;
            this.confirmBtn.Visibility = ViewStates.Visible;

            this.loginHelper.SetUsuario(this.usuario, true);

            this.contas = contas;

            this.adapter = new FinancesPayableAssistantPageAdapter(this, contas);

            this.viewPager.Adapter = this.adapter;
            this.tabLayout.SetupWithViewPager(this.viewPager);

            this.contas_selecionadas = new List<KeyValuePair<int, int>>();

            for (var i = 0; i < contas.Count; i++)
            {
                int idx = i;

                // ForEach runs this lambda immediately, so each pair records the tab index of the
                // loop pass that added it.
                contas[i].contas_a_pagar.ForEach(y =>
                {
                    this.contas_selecionadas.Add(new KeyValuePair<int, int>(idx, y.id_tipo_conta));
                });
            }

            UpdateVrContas(0, contas);

            // Changing page first hands the selection to the adapter so that page's checkboxes
            // match it, then recalculates the total for the new page.
            this.viewPager.PageSelected += (s, e) =>
            {
                this.adapter.UpdateSelected(this.contas_selecionadas);
                this.UpdateVrContas(e.Position, contas);
            };

            // Checkbox changes apply to the selected tab; Remove drops only the first equal pair.
            this.adapter.CheckboxChecked += delegate (Boolean isChecked, int id_tipo_conta)
            {
                if (isChecked)
                {
                    this.contas_selecionadas.Add(new KeyValuePair<int, int>(this.tabLayout.SelectedTabPosition, id_tipo_conta));
                }
                else
                {
                    this.contas_selecionadas.Remove(new KeyValuePair<int, int>(this.tabLayout.SelectedTabPosition, id_tipo_conta));
                }

                this.UpdateVrContas(this.tabLayout.SelectedTabPosition, contas);
            };

            // Page 0 was already totalled above; moving to another page fires PageSelected, which
            // totals that page.
            if (reselectTab != null)
            {
                this.viewPager.SetCurrentItem(reselectTab.Value, false);
            }
        }

        /// <summary>
        /// Applies the money and turns returned by the server to the user, saves it, refreshes the
        /// header, and reloads the bills on the current tab, which also rebuilds the selection. It
        /// relies on turnsText and balanceText having been looked up in OnStart.
        /// </summary>
        private void pagarTipoContaEmpresaAssistenteResonse(float newValueMoney, int newValueTurns)
        {
            //Atualiza o usuário
            this.usuario.empresa.dinheiro = newValueMoney;
            this.usuario.personagem.turnos = newValueTurns;
            this.loginHelper.SetUsuario(this.usuario, true);
            
            this.turnsText.Text = this.usuario.personagem.turnos.ToString();
            this.balanceText.Text = MaskHelper.ToMoney(this.usuario.empresa.dinheiro, 99999, false, "$ ");

            Toast toast = Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short);
            toast.Show();

            this.asyncGetEmpresaContasAPagarAssistente(this.usuario.empresa.id_empresa, this.tabLayout.SelectedTabPosition);
        }

        /// <summary>
        /// Both the close button and system back end here, reporting Result.Ok to the caller.
        /// </summary>
        public override void OnBackPressed()
        {
            SetResult(Result.Ok);

            this.Finish();
        }

        /// <summary>
        /// The user is saved as JSON under the same key that OnCreate reads back.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (this.usuario != null)
            {
                string usuarioJson = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }

        /// <summary>
        /// Fills the header from usuario each time the activity starts, and looks up turnsText and
        /// balanceText, which the payment handler updates later.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            var rodadaText = FindViewById<TextView>(Resource.Id.financesPayableAssistantRodadaText);
            this.turnsText = FindViewById<TextView>(Resource.Id.financesPayableAssistantTurnsText);
            this.balanceText = FindViewById<TextView>(Resource.Id.financesPayableAssistantBalanceText);
            var balanceTitle = FindViewById<TextView>(Resource.Id.financesPayableAssistantBalanceTitle);

            rodadaText.Text = this.usuario.rodada.ToString();
            this.turnsText.Text = this.usuario.personagem.turnos.ToString();
            this.balanceText.Text = MaskHelper.ToMoney(this.usuario.empresa.dinheiro, 99999, false, "$ ");
            balanceTitle.Text = "Business $";
        }
    }
}
