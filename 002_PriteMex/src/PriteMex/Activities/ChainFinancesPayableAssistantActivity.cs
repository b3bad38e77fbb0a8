/*
 * Lets a logged-in user choose which payable bills of their company chain to pay, one tab per
 * group of bills that share a due round, and pays the chosen bills from the chain's cash. OnCreate
 * restores or loads the user, wires the close and confirm buttons and starts the first load. The
 * load runs the API call on a background task, then posts to the UI thread to build the pager, the
 * selection list and the handlers. The list of (tab, bill type) pairs is shared by the page,
 * checkbox and confirm handlers and by UpdateVrContas, which keeps vr_contas as the selected total
 * of the shown tab. After a successful payment, the cash and turns are stored, the header texts
 * found in OnStart are refreshed, and the bills are reloaded on the same tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ViewPager.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.Tabs;
using Newtonsoft.Json;
using Microsoft.AppCenter.Analytics;
using Java.Util.Functions;
using AndroidX.Fragment.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using PriteMex.Enums;

namespace PriteMex.Activities
{
    [Activity(Label = "ChainFinancesPayableAssistantActivity")]
    public class ChainFinancesPayableAssistantActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// loginHelper stores the session user; usuario is the working copy, which payment results
        /// change and which is written back through SetUsuario.
        /// </summary>
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        TabLayout tabLayout;
        ViewPager viewPager;

        TextView turnsText;
        TextView balanceText;
        Button confirmBtn;

        FinancesPayableAssistantPageAdapter adapter;

        /// <summary>
        /// Sum of the selected bills on the current tab only; UpdateVrContas rebuilds it, and the
        /// confirm button passes it as the operation amount.
        /// </summary>
        double vr_contas;
        /// <summary>
        /// Each pair is (tab index, id_tipo_conta). For example, if tab 0 holds types 3 and 5 and
        /// tab 1 holds type 3, a fresh load gives [(0,3),(0,5),(1,3)], because every bill starts
        /// selected.
        /// </summary>
        List<KeyValuePair<int, int>> contas_selecionadas;
        /// <summary>
        /// Last loaded groups, indexed by tab position when the confirm handler reads the due
        /// round.
        /// </summary>
        List<ContasAPagar> contas;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.empresa_chain_finances_payable_assistant);

            loginHelper = new LoginHelper(this);

            // The user is restored from the bundle before GetUsuario, so a recreated activity
            // keeps the session; the key matches the one written in OnSaveInstanceState.
            if (savedInstanceState != null)
            {
                if (savedInstanceState.GetString("savedUsuario") is string rawSavedUsuario)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(rawSavedUsuario));
                }
            }

            usuario = loginHelper.GetUsuario();
            // With no user, the app goes back to MainActivity, and the return stops the view setup
            // below from dereferencing a null user.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.empresa_chain_finances_payable_assistant_close_btn);
            loader = FindViewById<ProgressBar>(Resource.Id.empresa_chain_finances_payable_assistant_loader);
            tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);
            confirmBtn = FindViewById<Button>(Resource.Id.empresa_chain_finances_payable_assistant_confirm_btn);

            closeBtn.Click += (object e, EventArgs i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                OnBackPressed();
            };

            confirmBtn.Click += (object e, EventArgs i) =>
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));

                // The dialog receives the selected total as the amount and the chain's current
                // cash as the available balance.
                PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Pay bills", EnumTipoRegistro.Pagar, vr_contas, usuario.rede.dinheiro, "Chain Box", "Legal Person", "Cash");
                fragment.Show(SupportFragmentManager, "performOperation");
                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();

                    // Hides the content and shows the loader while the payment runs; only an "ok"
                    // reload makes the content visible again.
                    loader.Visibility = ViewStates.Visible;
                    viewPager.Visibility = ViewStates.Gone;
                    tabLayout.Visibility = ViewStates.Gone;
                    confirmBtn.Visibility = ViewStates.Gone;

                    // The due round comes from the shown tab's group, and only pairs keyed to that
                    // tab are sent, so selections on other tabs are not paid in this call.
                    int rodada_vencto = contas[tabLayout.SelectedTabPosition].rodada_vencto;
                    List<int> contas_rodada = contas_selecionadas.Where(x => x.Key == tabLayout.SelectedTabPosition).Select(x => x.Value).ToList();
                    asyncPagarTipoContaRedeEmpresasAssistente(rodada_vencto, contas_rodada);
                };
            };

            asyncGetRedeEmpresasContasAPagarAssistente(usuario.rede.id_rede);
        }
        /// <summary>
        /// Fetches the bill groups and rebuilds the whole screen from them; reselectTab is given
        /// after a payment so the user lands back on the tab they paid from.
        /// </summary>
        public async void asyncGetRedeEmpresasContasAPagarAssistente(int id_rede, int? reselectTab = null)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                var response = gameApi.GetRedeEmpresasContasAPagarAssistente(usuario, loginHelper, id_rede).Result;
                // Once the activity is finishing, the response is dropped and no UI work is
                // posted.
                if (!IsFinishing)
                {
                    try
                    {
                        var anonymousType = new
                        {
                            retorno = "",
                            contas_a_pagar = new List<ContasAPagar>()
                        };
                        // The anonymous object only gives the expected shape; fields missing from
                        // the JSON keep their default values.
                        var data = JsonConvert.DeserializeAnonymousType(response, anonymousType);

                        if (data.retorno == "unauthorized")
                        {
                            // An expired session clears the stored user and opens the login screen
                            // for a relogin result.
                            Application.SynchronizationContext.Post(e =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (data.retorno == "ok")
                        {
                            // UI updates must run on the main thread, so all view work is posted
                            // to the application's synchronization context.
                            Application.SynchronizationContext.Post(e =>
                            {
                                loader.Visibility = ViewStates.Gone;
                                viewPager.Visibility = ViewStates.Visible;
                                tabLayout.Visibility = ViewStates.Visible;
                                confirmBtn.Visibility = ViewStates.Visible;

                                loginHelper.SetUsuario(usuario);

                                contas = data.contas_a_pagar;

                                adapter = new FinancesPayableAssistantPageAdapter(this, data.contas_a_pagar);
                                viewPager.Adapter = adapter;
                                tabLayout.SetupWithViewPager(viewPager);

                                // The selection is rebuilt from scratch on each load, so after a
                                // payment every remaining bill starts selected again. ForEach runs
                                // at once, so each pair gets the current value of i.
                                contas_selecionadas = new List<KeyValuePair<int, int>>();
                                for (int i = 0; i < data.contas_a_pagar.Count; i++)
                                {
                                    data.contas_a_pagar[i].contas_a_pagar.ForEach(y =>
                                    {
                                        contas_selecionadas.Add(new KeyValuePair<int, int>(i, y.id_tipo_conta));
                                    });
                                }

                                // The pager opens on its first page, so the first total is
                                // computed for tab 0.
                                UpdateVrContas(0, data.contas_a_pagar);

                                // On a page change, the shared selection is pushed to the adapter
                                // so its checkboxes match, and the total is recomputed for the new
                                // page.
                                viewPager.PageSelected += (object s, ViewPager.PageSelectedEventArgs e) =>
                                {
                                    adapter.UpdateSelected(contas_selecionadas);
                                    UpdateVrContas(e.Position, data.contas_a_pagar);
                                };
                                // The pair is keyed to the tab that is shown; Remove deletes the
                                // first pair with equal key and value, since KeyValuePair compares
                                // by its fields.
                                adapter.CheckboxChecked += (isChecked, id_tipo_conta) =>
                                {
                                    if (isChecked)
                                    {
                                        contas_selecionadas.Add(new KeyValuePair<int, int>(tabLayout.SelectedTabPosition, id_tipo_conta));
                                    }
                                    else
                                    {
                                        contas_selecionadas.Remove(new KeyValuePair<int, int>(tabLayout.SelectedTabPosition, id_tipo_conta));
                                    }
                                    UpdateVrContas(tabLayout.SelectedTabPosition, data.contas_a_pagar);
                                };

                                // Jumps without animation to the tab used before the reload.
                                if (reselectTab != null)
                                {
                                    viewPager.SetCurrentItem((int)reselectTab, false);
                                }
                            }, null);
                        }
                        else
                        {
                            // An unknown status is thrown so the catch below shows the same retry
                            // dialog as a parse or data error.
                            throw new Exception("Invalid return: " + data.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        Application.SynchronizationContext.Post(e =>
                        {
                            new AlertDialog.Builder(this)
                                .SetTitle("Warning!")
                                .SetCancelable(false)
                                .SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.")
                                .SetPositiveButton("Try again", (sender, e) => asyncGetRedeEmpresasContasAPagarAssistente(id_rede))
                                .SetNegativeButton("Cancel", (sender, e) => Finish())
                                .Show();
                        }, null);
                    }
                }
            });
        }
        /// <summary>
        /// Adds up valor for each bill of the tab at position whose (position, id_tipo_conta) pair
        /// is selected. For example, with tab 0 bills of type 3 worth 200 and type 5 worth 150 and
        /// only (0,3) selected, the result is 200. ElementAtOrDefault with ?. gives 0 for an empty
        /// list or an out-of-range position.
        /// </summary>
        private void UpdateVrContas(int position, List<ContasAPagar> contas)
        {
            vr_contas = 0;
            contas.ElementAtOrDefault(position)?.contas_a_pagar.ForEach(y =>
            {
                if (contas_selecionadas.Any(x => new KeyValuePair<int, int>(position, y.id_tipo_conta).Equals(x)))
                {
                    vr_contas += y.valor;
                }
            });
            confirmBtn.Text = "Pay - " + MaskHelper.ToMoney(vr_contas, 1000d, false, "$ ");
            // A zero total disables the button, so a payment is never started with nothing
            // selected.
            confirmBtn.Enabled = vr_contas > 0;
        }
        /// <summary>
        /// Sends the payment for one due round and the chosen bill types, then handles the server
        /// status: session expired, not enough money, not enough turns, ok, or anything else.
        /// </summary>
        public async void asyncPagarTipoContaRedeEmpresasAssistente(int rodada_vencto, List<int> contas_rodada)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                var response = gameApi.PagarTipoContaRedeEmpresasAssistente(usuario, loginHelper, usuario.rede.id_rede, rodada_vencto, contas_rodada).Result;
                if (!IsFinishing)
                {
                    try
                    {
                        var anonymousType = new
                        {
                            retorno = "",
                            dinheiro = (float)0,
                            turnos = 0
                        };
                        var data = JsonConvert.DeserializeAnonymousType(response, anonymousType);

                        if (data.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(e =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (data.retorno == "dinheiro-insuficiente")
                        {
                            // The only button closes the activity, so the user leaves the
                            // assistant instead of changing the selection.
                            Application.SynchronizationContext.Post(e =>
                            {
                                new AlertDialog.Builder(this)
                                    .SetTitle("Warning!")
                                    .SetCancelable(false)
                                    .SetMessage("You don't have enough money.")
                                    .SetNegativeButton("Cancel", (sender, e) => Finish())
                                    .Show();
                            }, null);
                        }
                        else if (data.retorno == "turno-insuficiente")
                        {
                            Application.SynchronizationContext.Post(e =>
                            {
                                new AlertDialog.Builder(this)
                                    .SetTitle("Warning!")
                                    .SetCancelable(false)
                                    .SetMessage("You don't have enough turns.")
                                    .SetNegativeButton("Cancel", (sender, e) => Finish())
                                    .Show();
                            }, null);
                        }
                        else if (data.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(e =>
                            {
                                // The server returns the new cash and turns; they are copied into
                                // the user, persisted, and shown in the header fields that OnStart
                                // assigned.
                                usuario.rede.dinheiro = data.dinheiro;
                                usuario.personagem.turnos = data.turnos;
                                loginHelper.SetUsuario(usuario);

                                turnsText.Text = usuario.personagem.turnos.ToString();
                                balanceText.Text = MaskHelper.ToMoney(usuario.rede.dinheiro, 99999d, false, "$ ");

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                // Reloads with the current tab so the paid bills drop out and the
                                // user stays on the same due round.
                                asyncGetRedeEmpresasContasAPagarAssistente(usuario.rede.id_rede, tabLayout.SelectedTabPosition);
                            }, null);
                        }
                        else
                        {
                            throw new Exception("Invalid return: " + data.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        Application.SynchronizationContext.Post(e =>
                        {
                            new AlertDialog.Builder(this)
                                .SetTitle("Warning!")
                                .SetCancelable(false)
                                .SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.")
                                .SetPositiveButton("Try again", (sender, e) => asyncPagarTipoContaRedeEmpresasAssistente(rodada_vencto, contas_rodada))
                                .SetNegativeButton("Cancel", (sender, e) => Finish())
                                .Show();
                        }, null);
                    }
                }
            });
        }
        public override void OnBackPressed()
        {
            // Back and the close button always report Ok to the caller before closing.
            SetResult(Result.Ok);
            Finish();
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // The user is saved as JSON under the key that OnCreate reads back.
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                string serializedUsuario = JsonConvert.SerializeObject(usuario);

                outState.PutString("savedUsuario", serializedUsuario);
            }
        }
        /// <summary>
        /// Fills the header with round, turns and cash; turnsText and balanceText stay in fields so
        /// a payment can update them later.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            TextView rounds = FindViewById<TextView>(Resource.Id.rounds);
            turnsText = FindViewById<TextView>(Resource.Id.turnsText);
            balanceText = FindViewById<TextView>(Resource.Id.balanceText);
            TextView categoryText = FindViewById<TextView>(Resource.Id.category);

            rounds.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            balanceText.Text = MaskHelper.ToMoney(usuario.rede.dinheiro, 99999d, false, "$ ");
            categoryText.Text = "Chain $";
        }
    }
}
