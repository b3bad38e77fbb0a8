/*
 * Moves one amount from each selected chain unit to the chain. OnCreate builds the form, restores
 * the saved user and starts asyncGetRedeEmpresasSaldoUnidades, which loads unit balances,
 * pre-selects every unit and refreshes the turns and chain balance. The confirm handler checks the
 * amount and the selection against each unit's loaded balance. It then shows a confirmation
 * fragment whose OnConfirm starts asyncTransferirValorRedeEmpresasUnidades. Both network methods
 * block on the API call on a worker thread and post UI changes to the main thread. An unauthorized
 * reply opens MainActivity for a result, and OnActivityResult repeats the request after a
 * successful re-login.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.App;
using Android.Text;
using Android.Provider;
using AndroidX.AppCompat.App;

using Newtonsoft.Json;

using Microsoft.AppCenter.Crashes;

using PriteMex.Api;
using PriteMex.Models;
using PriteMex.Helpers;
using PriteMex.Fragments;
using PriteMex.Adapters;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using AndroidX.Core.Widget;

namespace PriteMex.Activities
{
    [Activity(Label = "ChainFinancesUnitsTransferActivity")]
    public class ChainFinancesUnitsTransferActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        ListView unitsList;
        TextView turnsText, balanceText;
        Button confirmBtn;
        /// <summary>
        /// Balances from the last successful load; the confirm handler indexes it with the values
        /// held in selectedUnits.
        /// </summary>
        List<SaldoUnidade> saldos;
        /// <summary>
        /// Holds the ordem_rede values of the checked units and is sent as-is to the transfer API.
        /// </summary>
        List<int> selectedUnits;
        /// <summary>
        /// Last amount parsed by the confirm handler, kept in a field so OnActivityResult can
        /// resend the transfer after re-login.
        /// </summary>
        float transferValue;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_chain_finances_transfer);

            // nested scroll
            var main = FindViewById<NestedScrollView>(Resource.Id.activity_chain_finances_transfer_root);
            // The form is inflated separately and added inside the NestedScrollView, so the whole
            // form scrolls as one.
            var child = ((LayoutInflater)GetSystemService(Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.layout_chain_finances_transfer, null, false);
            main.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            main.AddView(child);

            loginHelper = new LoginHelper(this);
            // The user saved by OnSaveInstanceState is put back into the login store before
            // GetUsuario, so a recreated activity still finds it.
            if (savedInstanceState != null)
            {
                var usuarioStr = savedInstanceState.GetString("savedUsuario");
                if(usuarioStr != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(usuarioStr), true);
                }
            }
            usuario = loginHelper.GetUsuario();

            // Without a logged-in user the screen cannot load anything, so it hands over to
            // MainActivity and stops here.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.back_btn);
            unitsList = FindViewById<ListView>(Resource.Id.unitsList);
            TextView previewText = FindViewById<TextView>(Resource.Id.previewText);
            EditText transferValueEdt = FindViewById<EditText>(Resource.Id.transfer_value_edt);
            confirmBtn = FindViewById<Button>(Resource.Id.confirm_btn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                OnBackPressed();
            };

            // The money preview follows every keystroke; text that does not parse as a double,
            // such as "" or "abc", clears it.
            transferValueEdt.TextChanged += delegate (object s, TextChangedEventArgs e)
            {
                double value;
                previewText.Text = (Double.TryParse(transferValueEdt.Text.Trim(), out value)) ? previewText.Text = MaskHelper.ToMoney(value, 10000, false, "$ ") : previewText.Text = "";
            };


            confirmBtn.Click += delegate
            {
                confirmBtn.StartAnimation(new AlphaAnimation(1, 0.8f));

                // The amount must parse as a float and be at least 0.01, so "0", "-5" or "" show
                // this warning and the dialog's OK puts focus back on the field.
                if(!(float.TryParse(transferValueEdt.Text.Trim(), out transferValue) && transferValue >= 0.01))
                {
                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetMessage("Enter the amount to transfer.");
                        alert.SetPositiveButton("OK", (s, e) =>
                        {
                            transferValueEdt.RequestFocus();
                        });
                        alert.Show();

                        return;
                }
                
                // After a load every unit starts selected, so this fires only when the user has
                // unchecked all of them.
                if (selectedUnits.Count == 0)
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Warning!");
                    alert.SetMessage("Select the units to transfer.");
                    alert.SetPositiveButton("OK", (s, e) =>
                    {
                        return;
                    });
                    alert.Show();

                    return;
                }

                // Stops at the first selected unit whose balance is below the amount; with amount
                // 50 and balances 80 and 30, the second unit is named and nothing is sent.
                bool valid = true;
                foreach (int ordemRede in selectedUnits)
                {
                    if(saldos[ordemRede].dinheiro < transferValue)
                    {
                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetMessage("Insufficient balance in the unit "+ saldos[ordemRede].sigla_rede +".");
                        alert.SetPositiveButton("OK", (s, e) =>
                        {
                            return;
                        });
                        alert.Show();

                        valid = false;
                        break;
                    }
                }

                if (valid)
                {
                    // Nothing is sent until the fragment raises OnConfirm; the button is then
                    // swapped for the loader while the request runs.
                    var fragment = new PerformOperationFragment(this, usuario, "Transfer to the Chain",
                    (int)PerformOperationFragment.Tipo.transferencia_inter_rede, 0);
                    fragment.Show(SupportFragmentManager, "performOperation");

                    fragment.OnConfirm += delegate
                    {
                        fragment.Dismiss();

                        confirmBtn.Visibility = ViewStates.Gone;
                        loader.Visibility = ViewStates.Visible;
                        asyncTransferirValorRedeEmpresasUnidades(usuario.rede.id_rede, transferValue);
                    };
                }
            };

            // Created before the load starts, because the posted load callback clears and refills
            // it.
            selectedUnits = new List<int>();

            // The confirm button stays hidden until a load succeeds, so saldos is set before the
            // confirm handler can index it.
            loader.Visibility = ViewStates.Visible;
            confirmBtn.Visibility = ViewStates.Gone;
            asyncGetRedeEmpresasSaldoUnidades(usuario.rede.id_rede);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Header values come from the cached user; a successful load later overwrites turns
            // and balance with server values.
            var rodadaText = FindViewById<TextView>(Resource.Id.rodada_text);
            turnsText = FindViewById<TextView>(Resource.Id.turns_text_value);
            balanceText = FindViewById<TextView>(Resource.Id.balanceText);
            var currency = FindViewById<TextView>(Resource.Id.currency);

            rodadaText.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            balanceText.Text = MaskHelper.ToMoney(usuario.rede.dinheiro, 99999, false, "$ ");
           
            currency.Text = "Chain $";
        }

        /// <summary>
        /// Fetches the chain's turns, money and per-unit balances, stores them in the cached user
        /// and rebuilds the unit list with its selection.
        /// </summary>
        public async void asyncGetRedeEmpresasSaldoUnidades(int id_rede)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                // Blocking on Result is done inside Task.Run, so only the worker thread waits for
                // the network.
                string response = api.GetRedeEmpresasSaldosUnidades(usuario, loginHelper, id_rede).Result;

                // If the screen is closing, the reply is dropped and no dialog or view update is
                // attempted.
                if (!IsFinishing)
                {
                    try
                    {
                        // Template that gives DeserializeAnonymousType the shape and field types
                        // of the expected JSON reply.
                        var definition = new { retorno = "", turnos = 0, dinheiro = 0.0, saldos = new List<SaldoUnidade>() };
                        var json = JsonConvert.DeserializeAnonymousType(response, definition);

                        if (json.retorno == "unauthorized")
                        {
                            // On the main thread, the cached user is cleared and the login screen
                            // opened for a result; an Ok result makes OnActivityResult run this
                            // load again.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                            return;
                        }

                        // Any status other than "ok" is thrown and handled by the catch below,
                        // which offers a retry.
                        if (json.retorno != "ok")
                        {
                            throw new Exception("Invalid return: " + json.retorno);
                        }

                        Application.SynchronizationContext.Post(_ =>
                        {
                            loader.Visibility = ViewStates.Gone;
                            confirmBtn.Visibility = ViewStates.Visible;

                            usuario.personagem.turnos = json.turnos;
                            usuario.rede.dinheiro = json.dinheiro;
                            // Persists the fresh turns and chain money so other screens read the
                            // same values.
                            loginHelper.SetUsuario(usuario, true);

                            turnsText.Text = usuario.personagem.turnos.ToString();
                            balanceText.Text = MaskHelper.ToMoney(usuario.rede.dinheiro, 99999, false, "$ ");

                            // Each load resets the selection to all units; after that, the
                            // adapter's checkbox events add or remove single ordem_rede values.
                            selectedUnits.Clear();
                            json.saldos.ForEach(x => selectedUnits.Add(x.ordem_rede));

                            saldos = json.saldos;
                            var adapter = new ChainFinancesUnitsTransferAdapter(this, json.saldos);
                            unitsList.Adapter = adapter;
                            ListHelper.SetDynamicHeight(unitsList);

                            adapter.CheckboxChecked += delegate (bool IsChecked, int ordem_rede)
                            {
                                if (IsChecked)
                                    selectedUnits.Add(ordem_rede);
                                else
                                    selectedUnits.Remove(ordem_rede);
                            };
                        }, null);
                    }
                    catch (Exception ex)
                    {
                        // The dialog cannot be dismissed: "Try again" repeats the load with the
                        // same id and "Cancel" closes the screen.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (s, e) => { asyncGetRedeEmpresasSaldoUnidades(id_rede); });
                            alert.SetNegativeButton("Cancel", (s, e) => { Finish(); });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Sends the amount and the current selectedUnits list; on success it returns to
        /// ChainFinancesActivity.
        /// </summary>
        public async void asyncTransferirValorRedeEmpresasUnidades(int id_rede, float valor)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                string response = api.TransferirValorRedeEmpresasUnidades(usuario, loginHelper, id_rede, valor, selectedUnits).Result;

                if (!IsFinishing)
                {
                    try
                    {
                        var definition = new { retorno = "" };
                        var json = JsonConvert.DeserializeAnonymousType(response, definition);

                        if (json.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                // Request code 2 marks a re-login caused by the transfer, so
                                // OnActivityResult resends the transfer instead of reloading.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), 2);
                            }, null);
                            return;
                        }else if(json.retorno == "valor-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("The selected units do not have the amount required for the transfer.");
                                alert.SetNegativeButton("Refresh", (sender, e) => { asyncGetRedeEmpresasSaldoUnidades(id_rede); });
                                alert.Show();
                            }, null);
                            return;
                        }

                        if (json.retorno != "ok")
                        {
                            throw new Exception("Invalid return: " + json.retorno);
                        }

                        // The toast is shown before leaving through OnBackPressed.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();

                            OnBackPressed();
                        }, null);
                    }
                    catch (Exception ex)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (s, e) => { asyncTransferirValorRedeEmpresasUnidades(id_rede, valor); });
                            alert.SetNegativeButton("Cancel", (s, e) => { Finish(); });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// After base finishes this screen, ClearTop brings an existing ChainFinancesActivity to
        /// the front and removes the activities above it.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Intent intent = new Intent(this, typeof(ChainFinancesActivity));
            intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        /// <summary>
        /// The user is stored as JSON under "savedUsuario", the key OnCreate reads back.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (usuario != null)
            {
                var usuarioStr = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioStr);
            }
        }

        /// <summary>
        /// An Ok from the load's re-login reloads the data, and an Ok from code 2 resends the
        /// transfer with transferValue and the current selection. Any other result, including a
        /// cancelled login, closes the screen.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) // result unauthorized get data
                asyncGetRedeEmpresasSaldoUnidades(usuario.rede.id_rede);

            else if (requestCode == 2 && resultCode == Result.Ok) // result unauthorized transfer data
                asyncTransferirValorRedeEmpresasUnidades(usuario.rede.id_rede, transferValue);

            else
                Finish();
        }
    }
}
