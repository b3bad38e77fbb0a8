/*
 * Lets the manager of the player's chain pick which company advertisement services to renew, and
 * pays for them in one request. OnCreate restores the user, wires the close and confirm buttons
 * and starts loading the service list. That load fills services and selectedServices, and the
 * adapter's checkbox events plus UpdateValores keep the vr_servicos total in step with the
 * selection. Confirming opens PerformOperationFragment with that total; on confirmation the
 * payment method runs, and its success path updates the cached user and reloads the list. Both
 * network methods run the request on a worker thread and post every view change back to the main
 * thread.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PriteMex.Activities
{
    [Activity(Label = "ChainMarketingManagerActivity")]
    public class ChainMarketingManagerActivity : AppCompatActivity
    {
        /// <summary>
        /// Holds the cached user; each successful response writes the user back through it, so
        /// later reads of the cache see the new values.
        /// </summary>
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        ListView listView;
        TextView turnsText;
        TextView balanceText;
        Button confirmBtn;

        /// <summary>
        /// services is the full list from the last load. selectedServices holds (id_servico,
        /// id_empresa) pairs and is sent as is to the payment request; it stays null until the
        /// first successful load.
        /// </summary>
        List<Servico> services;
        List<KeyValuePair<int, int>> selectedServices;

        /// <summary>
        /// Recomputed by UpdateValores and read by the confirm handler at click time, so the
        /// fragment always gets the total for the current selection.
        /// </summary>
        double vr_servicos;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.chain_marketing_manager_activity);

            loginHelper = new LoginHelper(this);

            // A bundle written by OnSaveInstanceState wins over the cache: its user is stored back
            // into LoginHelper before being read, so a recreated activity resumes with the same
            // data.
            if (savedInstanceState != null)
            {
                var usuarioData = savedInstanceState.GetString("savedUsuario");
                if (usuarioData != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(usuarioData));
                }
            }

            usuario = loginHelper.GetUsuario();

            // Without a cached user no request can be made, so control goes to MainActivity and
            // the return skips all setup below that would dereference usuario.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            listView = FindViewById<ListView>(Resource.Id.listView);
            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);

            closeBtn.Click += (e, o) => {
                closeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                OnBackPressed();
            };

            confirmBtn.Click += (e, o) => {
                confirmBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Renew advertisements", 1, vr_servicos, usuario.rede.dinheiro, "Chain Box", "Legal Person", "Cash");
                fragment.Show(SupportFragmentManager, "performOperation");
                // The handler is attached after Show. Once confirmed, the list and button are
                // hidden behind the loader until the payment response triggers a reload.
                fragment.OnConfirm += () => {
                    fragment.Dismiss();
                    loader.Visibility = Android.Views.ViewStates.Visible;
                    listView.Visibility = Android.Views.ViewStates.Gone;
                    confirmBtn.Visibility = Android.Views.ViewStates.Gone;
                    asyncPagarPublicidadesRedeEmpresasGerente();
                };
            };

            asyncGetRedeEmpresasPublicidadesGerente(usuario.rede.id_rede);
        }

        /// <summary>
        /// async void, so OnCreate, the retry button and the payment path do not wait for it. The
        /// request blocks on .Result inside Task.Run, so only a pool thread waits. If the activity
        /// is finishing when the data arrives, the response is dropped without any UI change.
        /// </summary>
        public async void asyncGetRedeEmpresasPublicidadesGerente(int id_rede)
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string data = gameApi.GetRedeEmpresasPublicidadesGerente(usuario, loginHelper, id_rede).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        // Anonymous-type template for DeserializeAnonymousType: only these four
                        // fields are read, and any absent in the JSON keep these defaults.
                        var definition = new { retorno = "", servicos = new List<Servico>(), gerente_pg_atrasado = false, assistentes = new List<bool>() };
                        var response = JsonConvert.DeserializeAnonymousType(data, definition);

                        // An expired session clears the cached user and opens MainActivity with
                        // the relogin request code.
                        if (response.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                loader.Visibility = Android.Views.ViewStates.Gone;
                                listView.Visibility = Android.Views.ViewStates.Visible;
                                // When gerente_pg_atrasado is true the confirm button stays
                                // hidden, so no renewal can be started from this screen.
                                confirmBtn.Visibility = response.gerente_pg_atrasado ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;

                                loginHelper.SetUsuario(usuario);

                                services = response.servicos;
                                // The selection is rebuilt on every load, so choices made before a
                                // reload are dropped.
                                selectedServices = new List<KeyValuePair<int, int>>();

                                // Preselection example: a service with rodadas_restantes 2,
                                // ordem_rede 1 and assistentes[1] true is added. One with
                                // rodadas_restantes 3, a null ordem_rede or a false flag at its
                                // index is not. The pair reads id_empresa.Value, so each
                                // preselected service needs a non-null id_empresa.
                                services.Where(x => (x.rodadas_restantes < 3 && x.ordem_rede != null && response.assistentes[x.ordem_rede.Value])).ToList().ForEach(x =>
                                {
                                    selectedServices.Add(new KeyValuePair<int, int>(x.id_servico, x.id_empresa.Value));
                                });

                                ChainMarketingManagerAdapter adapter = new ChainMarketingManagerAdapter(this, response.servicos, selectedServices, response.gerente_pg_atrasado, response.assistentes);
                                // KeyValuePair compares both key and value, so Remove drops the
                                // first entry equal to the unchecked service's pair. The total is
                                // recomputed after every change.
                                adapter.CheckboxChecked += (IsChecked, id_servico, id_empresa) => {
                                    if (IsChecked)
                                    {
                                        selectedServices.Add(new KeyValuePair<int, int>(id_servico, id_empresa));
                                    }
                                    else
                                    {
                                        selectedServices.Remove(new KeyValuePair<int, int>(id_servico, id_empresa));
                                    }

                                    UpdateValores();
                                };

                                listView.Adapter = adapter;
                                // Padding of 600 pixels at the bottom, with clipping off, lets the
                                // last rows scroll that far past the list's lower edge.
                                listView.SetPadding(0, 0, 0, 600);
                                listView.SetClipToPadding(false);

                                // Run once here so the button label and enabled state reflect the
                                // preselected services.
                                UpdateValores();
                            }, null);
                        }
                        else
                        {
                            // Any other retorno falls into the catch and gets the same dialog as
                            // an unreadable response.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Try again repeats the load for the same id_rede; Cancel closes the
                        // activity.
                        Android.App.Application.SynchronizationContext.Post(_ => {
                            AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", (sender, e) => {
                                asyncGetRedeEmpresasPublicidadesGerente(id_rede);
                            });
                            dialog.SetNegativeButton("Cancel", (sender, e) => {
                                Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Sums vr_sinal for every entry in services whose (id_servico, id_empresa) pair appears in
        /// selectedServices, then relabels the confirm button and enables it only for a positive
        /// total. Example: selected services with vr_sinal 150 and 250 give 400; an empty selection
        /// gives 0 and disables the button. Any is used per service, so a service is counted once
        /// even if its pair was added twice.
        /// </summary>
        public void UpdateValores()
        {
            vr_servicos = 0;

            // Before the first load selectedServices is null, so the total stays 0 and the button
            // is disabled.
            if (selectedServices != null)
            {
                services.ForEach(y =>
                {
                    if (selectedServices.Any(x => new KeyValuePair<int, int>(y.id_servico, y.id_empresa.Value).Equals(x)))
                    {
                        vr_servicos += y.vr_sinal.Value;
                    }
                });
            }

            confirmBtn.Text = "Renew - " + PriteMex.Helpers.MaskHelper.ToMoney(vr_servicos, 1000, false, "$ ");
            confirmBtn.Enabled = vr_servicos > 0;
        }
        /// <summary>
        /// Sends the current selectedServices for the user's chain, using the same worker-thread
        /// pattern and IsFinishing check as the load method.
        /// </summary>
        public async void asyncPagarPublicidadesRedeEmpresasGerente()
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string data = gameApi.PagarPublicidadesRedeEmpresasGerente(usuario, loginHelper, usuario.rede.id_rede, selectedServices).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        var definition = new { retorno = "", dinheiro = 0f, turnos = 0 };
                        var response = JsonConvert.DeserializeAnonymousType(data, definition);

                        if (response.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "dinheiro-insuficiente")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                dialog.SetTitle("Warning!");
                                dialog.SetCancelable(false);
                                dialog.SetMessage("You don't have enough money.");
                                dialog.SetNegativeButton("Cancel", (sender, e) => {
                                    Finish();
                                });
                                dialog.Show();
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                dialog.SetTitle("Warning!");
                                dialog.SetCancelable(false);
                                dialog.SetMessage("You don't have enough turns.");
                                dialog.SetNegativeButton("Cancel", (sender, e) => {
                                    Finish();
                                });
                                dialog.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // On success the returned money and turns go into the cached user and
                            // header. The loader is hidden, and the reload that follows makes the
                            // list and confirm button visible again and rebuilds the selection.
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                usuario.rede.dinheiro = response.dinheiro;
                                usuario.personagem.turnos = response.turnos;
                                loginHelper.SetUsuario(usuario);

                                turnsText.Text = usuario.personagem.turnos.ToString();
                                balanceText.Text = PriteMex.Helpers.MaskHelper.ToMoney(usuario.rede.dinheiro, 99999, false, "$ ");

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                loader.Visibility = Android.Views.ViewStates.Gone;
                                asyncGetRedeEmpresasPublicidadesGerente(usuario.rede.id_rede);
                            }, null);
                        }
                        else
                        {
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Try again re-sends whatever selectedServices holds at that moment.
                        Android.App.Application.SynchronizationContext.Post(_ => {
                            AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", (sender, e) => {
                                asyncPagarPublicidadesRedeEmpresasGerente();
                            });
                            dialog.SetNegativeButton("Cancel", (sender, e) => {
                                Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Reports Result.Ok to the activity that started this one, then closes without calling the
        /// base handler.
        /// </summary>
        public override void OnBackPressed()
        {

            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// Stores the user as JSON under "savedUsuario", the key OnCreate reads back.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                var usuarioData = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioData);
            }
        }

        /// <summary>
        /// Runs each time the activity becomes visible and fills the header from the cached user.
        /// turnsText and balanceText are kept in fields because the payment success path updates
        /// them.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView roundText = FindViewById<TextView>(Resource.Id.roundText);
            turnsText = FindViewById<TextView>(Resource.Id.turnsText);
            balanceText = FindViewById<TextView>(Resource.Id.balanceText);
            TextView chainCost = FindViewById<TextView>(Resource.Id.chainCost);

            roundText.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            balanceText.Text = PriteMex.Helpers.MaskHelper.ToMoney(usuario.rede.dinheiro, 99999, false, "$ ");
            chainCost.Text = "Chain $";
        }
    }
}
