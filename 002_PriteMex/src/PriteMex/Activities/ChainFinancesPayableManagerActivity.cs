/*
 * Lists a chain's bills to pay in tabs, lets the manager tick bills and pays the ticked bills of
 * the current tab. OnCreate restores or loads the user, wires the close and pay buttons and starts
 * the first load. Each API call runs on a pool thread, and its UI work is posted back to the main
 * thread, where the adapter and the selection list are rebuilt. The selection list holds (tab
 * index, "id_tipo_conta-ordem_rede") pairs, and UpdateVrContas sums the selected bills of one tab
 * into vr_contas, which sets the pay button. After a successful payment the header is refreshed
 * and the list reloads on the same tab.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.Tabs;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using PriteMex.Enums;

namespace PriteMex.Activities
{
    [Activity(Label = "ChainFinancesPayableManagerActivity")]
    public class ChainFinancesPayableManagerActivity : AppCompatActivity
    {
        /// <summary>
        /// Session helper that stores and returns the user; usuario is the copy this screen reads
        /// and updates.
        /// </summary>
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        TabLayout tabLayout;
        AndroidX.ViewPager.Widget.ViewPager viewPager;
        TextView turnsText, balanceText;
        Button confirmBtn;

        /// <summary>
        /// Rebuilt on every load, so event handlers attached to it belong to the newest list.
        /// </summary>
        ChainFinancesPayableManagerPageAdapter adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_chain_finances_payable_manager);

            loginHelper = new LoginHelper(this);

            // Restores the user saved by OnSaveInstanceState under "savedUsuario" before it is
            // read back, so a recreated activity keeps the session.
            if (savedInstanceState != null && savedInstanceState.GetString("savedUsuario") != null)
            {
                loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedInstanceState.GetString("savedUsuario")), true);
            }

            usuario = loginHelper.GetUsuario();
            // Without a user there is nothing to show; the return keeps the view wiring below from
            // running with a null usuario.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            viewPager = FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.viewPager);
            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));
                OnBackPressed();
            };

            confirmBtn.Click += (e, i) =>
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));

                // Opens the confirmation dialog with the current tab's selected total (vr_contas)
                // and the chain's money, along with label texts.
                PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Pay bills", EnumTipoRegistro.Pagar, vr_contas, usuario.rede.dinheiro, "Chain Box", "Legal Person", "Cash");
                fragment.Show(SupportFragmentManager, "performOperation");
                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();

                    // Hides the content while the payment runs; the reload that follows a
                    // successful payment shows it again.
                    loader.Visibility = ViewStates.Visible;
                    viewPager.Visibility = ViewStates.Gone;
                    tabLayout.Visibility = ViewStates.Gone;
                    confirmBtn.Visibility = ViewStates.Gone;

                    // The due round comes from the group behind the selected tab, and only that
                    // tab's keys are sent: with selections (0,"3-1") and (1,"5-2") and tab 1
                    // selected, contas_rodada is ["5-2"].
                    int rodada_vencto = contas[tabLayout.SelectedTabPosition].rodada_vencto;
                    List<string> contas_rodada = contas_selecionadas.Where(x => x.Key == tabLayout.SelectedTabPosition).Select(x => x.Value).ToList();

                    asyncPagarTipoContaRedeEmpresasGerente(rodada_vencto, contas_rodada);
                };
            };

            asyncGetRedeEmpresasContasAPagarGerente(usuario.rede.id_rede);
        }

        /// <summary>
        /// Runs the blocking .Result call inside Task.Run so the main thread is not blocked; async
        /// void means callers do not wait for it. reselectTab, when given, moves the pager back to
        /// that tab after the reload.
        /// </summary>
        public async void asyncGetRedeEmpresasContasAPagarGerente(int id_rede, int? reselectTab = null)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                //Api call
                GameApi api = new GameApi();
                string response = api.GetRedeEmpresasContasAPagarGerente(usuario, loginHelper, id_rede).Result;

                // Once the activity is finishing, the response is dropped and no UI is touched.
                if (!IsFinishing)
                {
                    try
                    {
                        // Anonymous template giving the expected JSON shape; assistentes is
                        // indexed by a bill's ordem_rede further down.
                        var definition = new { retorno = "", contas_a_pagar = new List<ContasAPagar>(), gerente_pg_atrasado = false, assistentes = new List<bool> { } };
                        var parsedResponse = JsonConvert.DeserializeAnonymousType(response, definition);

                        if (parsedResponse.retorno == "unauthorized")
                        {
                            // This code runs on a pool thread, so view and activity work is posted
                            // to the main thread's synchronization context.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                // An unauthorized answer clears the stored user and opens the
                                // login screen for a result.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (parsedResponse.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loader.Visibility = ViewStates.Gone;
                                viewPager.Visibility = ViewStates.Visible;
                                tabLayout.Visibility = ViewStates.Visible;
                                // When gerente_pg_atrasado is true the pay button stays hidden, so
                                // no payment can be started from this load.
                                confirmBtn.Visibility = parsedResponse.gerente_pg_atrasado ? ViewStates.Gone : ViewStates.Visible;

                                loginHelper.SetUsuario(usuario, true);

                                // Kept so the pay handler can read rodada_vencto for the selected
                                // tab index.
                                contas = parsedResponse.contas_a_pagar;
                                adapter = new ChainFinancesPayableManagerPageAdapter(this, parsedResponse.contas_a_pagar, parsedResponse.gerente_pg_atrasado, parsedResponse.assistentes);
                                viewPager.Adapter = adapter;

                                tabLayout.SetupWithViewPager(viewPager);

                                // The selection is rebuilt from scratch on each load. A bill
                                // starts selected when its ordem_rede is set and assistentes at
                                // that index is true: with assistentes [false, true], a bill with
                                // id_tipo_conta 4 and ordem_rede 1 on tab 0 adds (0,"4-1").
                                contas_selecionadas = new List<KeyValuePair<int, string>>();
                                for (int i = 0; i < parsedResponse.contas_a_pagar.Count; i++)
                                {
                                    // ForEach runs synchronously inside the loop, so the lambda
                                    // sees the current value of i.
                                    parsedResponse.contas_a_pagar[i].contas_a_pagar.ForEach(y =>
                                    {
                                        if (y.ordem_rede != null && parsedResponse.assistentes[y.ordem_rede.Value])
                                        {
                                            contas_selecionadas.Add(new KeyValuePair<int, string>(i, y.id_tipo_conta + "-" + y.ordem_rede));
                                        }
                                    });
                                }

                                // Sets the first total and button text for tab 0, the page shown
                                // right after binding.
                                UpdateVrContas(0, parsedResponse.contas_a_pagar);

                                // On a page change the adapter gets the current selection and the
                                // total is recomputed for the new page.
                                viewPager.PageSelected += (s, e) =>
                                {
                                    adapter.UpdateSelected(contas_selecionadas);
                                    UpdateVrContas(e.Position, parsedResponse.contas_a_pagar);
                                };

                                // A checkbox toggle adds or removes the pair for the current tab.
                                // KeyValuePair compares by value, so Remove finds a pair built
                                // again with the same tab and key.
                                adapter.CheckboxChecked += (isChecked, id_tipo_conta, ordem_rede) =>
                                {
                                    if (isChecked)
                                    {
                                        contas_selecionadas.Add(new KeyValuePair<int, string>(tabLayout.SelectedTabPosition, id_tipo_conta + "-" + ordem_rede));
                                    }
                                    else
                                    {
                                        contas_selecionadas.Remove(new KeyValuePair<int, string>(tabLayout.SelectedTabPosition, id_tipo_conta + "-" + ordem_rede));
                                    }

                                    UpdateVrContas(tabLayout.SelectedTabPosition, parsedResponse.contas_a_pagar);
                                };

                                // Set after a payment so the user stays on the tab they paid from;
                                // false means no scroll animation.
                                if (reselectTab != null)
                                {
                                    viewPager.SetCurrentItem((int)reselectTab, false);
                                }
                            }, null);
                        }
                        else
                        {
                            // Any other retorno is thrown so the catch below shows the same retry
                            // dialog as a parse failure.
                            throw new System.Exception("Invalid return: " + parsedResponse.retorno);
                        }
                    }
                    catch (System.Exception)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // Retrying reloads without reselectTab, so the pager starts at the
                                // first tab.
                                asyncGetRedeEmpresasContasAPagarGerente(id_rede);
                            });
                            alert.SetNegativeButton("Cancel", (sender, e) =>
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
        /// Resets the total, then adds valor for each bill of the given tab whose pair is selected.
        /// An out-of-range position gives null from ElementAtOrDefault, so the total stays 0.
        /// Example: bills "3-1" worth 100 and "4-2" worth 50 on tab 0 with only (0,"3-1") selected
        /// give 100.
        /// </summary>
        private void UpdateVrContas(int position, List<ContasAPagar> contas)
        {
            vr_contas = 0;
            contas.ElementAtOrDefault(position)?.contas_a_pagar.ForEach(y =>
            {
                if (contas_selecionadas.Any(x => new KeyValuePair<int, string>(position, y.id_tipo_conta + "-" + y.ordem_rede).Equals(x)))
                {
                    vr_contas += y.valor;
                }
            });

            confirmBtn.Text = "Pay - " + MaskHelper.ToMoney(vr_contas, 1000, false);
            // A zero total disables the button, so an empty selection cannot be paid.
            confirmBtn.Enabled = vr_contas > 0;
        }

        /// <summary>
        /// Sends the due round and the selected keys of one tab, then handles four retorno values;
        /// any other value goes to the retry dialog.
        /// </summary>
        public async void asyncPagarTipoContaRedeEmpresasGerente(int rodada_vencto, List<string> contas_rodada)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                //Api call
                GameApi api = new GameApi();
                string response = api.PagarTipoContaRedeEmpresasGerente(usuario, loginHelper, usuario.rede.id_rede, rodada_vencto, contas_rodada).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        var definition = new { retorno = "", dinheiro = 0f, turnos = 0 };
                        var parsedResponse = JsonConvert.DeserializeAnonymousType(response, definition);

                        if (parsedResponse.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (parsedResponse.retorno == "dinheiro-insuficiente")
                        {
                            // Not enough money: the dialog's only button closes the activity.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough money.");
                                alert.SetNegativeButton("Cancel", (sender, e) => { Finish(); });

                                alert.Show();
                            }, null);
                        }
                        else if (parsedResponse.retorno == "turno-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough turns.");
                                alert.SetNegativeButton("Cancel", (sender, e) => { Finish(); });

                                alert.Show();
                            }, null);
                        }
                        else if (parsedResponse.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                // Applies the money and turns returned by the server, saves the
                                // user and refreshes the header texts bound in OnStart.
                                usuario.rede.dinheiro = parsedResponse.dinheiro;
                                usuario.personagem.turnos = parsedResponse.turnos;

                                loginHelper.SetUsuario(usuario, true);

                                turnsText.Text = usuario.personagem.turnos.ToString();
                                balanceText.Text = MaskHelper.ToMoney(usuario.rede.dinheiro);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                // Reloads the bills and returns to the tab that was selected when
                                // the payment finished.
                                asyncGetRedeEmpresasContasAPagarGerente(usuario.rede.id_rede, tabLayout.SelectedTabPosition);
                            }, null);
                        }
                        else
                        {
                            throw new System.Exception("Invalid return: " + parsedResponse.retorno);
                        }
                    }
                    catch (System.Exception)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // Retrying resends the same round and keys.
                                asyncPagarTipoContaRedeEmpresasGerente(rodada_vencto, contas_rodada);
                            });
                            alert.SetNegativeButton("Cancel", (sender, e) =>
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
        /// Reports Result.Ok to the caller and closes; the close button goes through this too.
        /// </summary>
        public override void OnBackPressed()
        {
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// Saves the user as JSON so OnCreate can restore it when the activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                var serialized = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", serialized);
            }
        }

        /// <summary>
        /// Runs on every start, so the round, turns and chain balance are read again from usuario
        /// when the screen returns to view.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView roundText = FindViewById<TextView>(Resource.Id.roundText);
            turnsText = FindViewById<TextView>(Resource.Id.turnsText);
            balanceText = FindViewById<TextView>(Resource.Id.balanceText);
            TextView balanceTitle = FindViewById<TextView>(Resource.Id.balanceTitle);

            roundText.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            balanceText.Text = MaskHelper.ToMoney(usuario.rede.dinheiro);
            balanceTitle.Text = "Chain $";
        }

        /// <summary>
        /// Total value of the selected bills on the tab last passed to UpdateVrContas; passed to
        /// the confirmation dialog.
        /// </summary>
        private double vr_contas;
        /// <summary>
        /// Pairs of tab index and "id_tipo_conta-ordem_rede" key for every ticked bill across all
        /// tabs.
        /// </summary>
        private List<KeyValuePair<int, string>> contas_selecionadas;
        List<ContasAPagar> contas;
    }
}
