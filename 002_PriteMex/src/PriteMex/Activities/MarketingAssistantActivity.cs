/*
 * Shows a company's advertising services, lets the player choose which to renew, and pays for them
 * through the game API. OnCreate restores or loads the logged-in user, wires the buttons and
 * starts the fetch on a background task, and every UI change from a reply is posted back through
 * the application's synchronization context. Checkbox events and an automatic preselection fill
 * selectedServices, and UpdateValores turns that selection into vr_servicos, which sets the
 * confirm button's label and enabled state. Confirming opens an operation fragment whose confirm
 * event starts the payment, and a successful reply updates the stored user's money and turns
 * before the activity closes with Result.Ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "MarketingAssistantActivity")]
    public class MarketingAssistantActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        ListView listView;
        TextView turnsText;
        TextView balanceText;
        Button confirmBtn;

        /// <summary>
        /// services holds the list from the last successful fetch and stays null until then;
        /// selectedServices holds the chosen id_servico values; vr_servicos is the total recomputed
        /// by UpdateValores.
        /// </summary>
        List<Servico> services;
        List<int> selectedServices;
        double vr_servicos;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.marketing_assistant);

            loginHelper = new LoginHelper(this);

            // A user saved by OnSaveInstanceState is handed back to the helper first, so the
            // GetUsuario call below returns the restored user rather than whatever the helper held
            // before.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }
            usuario = loginHelper.GetUsuario();

            // Without a user there is nothing to show, so the screen hands over to MainActivity;
            // the return keeps the remaining setup from reading usuario.empresa on a null user.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.action_bar_close);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            listView = FindViewById<ListView>(Resource.Id.listView);
            confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);

            // The alpha animation from 1 to 0.8 only gives click feedback before the shared back
            // handling runs.
            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));
                OnBackPressed();
            };

            confirmBtn.Click += (e, i) =>
            {
                confirmBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));

                // The cost passed is vr_servicos and the balance is the company's money, both read
                // at the moment of the click, so the fragment reflects the selection as it was
                // when Renew was tapped.
                var fragment = new PerformOperationFragment(this, usuario, "Renew advertisements", 1,
                vr_servicos, usuario.empresa.dinheiro, "Business Balance","Legal Person", "Cash");
                fragment.Show(SupportFragmentManager, "performOperation");

                // The handler is attached after Show; on confirm the list and button are hidden
                // behind the loader until the payment reply arrives and decides what follows.
                fragment.OnConfirm += () =>
                {
                    fragment.Dismiss();

                    loader.Visibility = Android.Views.ViewStates.Visible;
                    listView.Visibility = Android.Views.ViewStates.Gone;
                    confirmBtn.Visibility = Android.Views.ViewStates.Gone;

                    asyncPagarPublicidadesEmpresaAssistente();
                };
            };

            // The list is created before the fetch because both the checkbox handler and the
            // preselection add to it once the reply arrives.
            selectedServices = new List<int>();
            asyncGetEmpresaPublicidadesAssistente(usuario.empresa.id_empresa);
        }

        public async void asyncGetEmpresaPublicidadesAssistente(int id_empresa)
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                string responseString = api.GetEmpresaPublicidadesAssistente(usuario, loginHelper, id_empresa).Result;

                // If the activity is already finishing, the reply is dropped and no UI work is
                // posted.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // The anonymous object is only a shape for DeserializeAnonymousType: a
                        // retorno string plus a list of Servico under servicos.
                        var defModel = new
                        {
                            retorno = "",
                            servicos = new List<Servico>()
                        };
                        var response = JsonConvert.DeserializeAnonymousType(responseString, defModel);

                        if (response.retorno == "unauthorized")
                        {
                            // The relogin intent is started for a result with RESULT_RELOGIN after
                            // the stored user is cleared, so MainActivity starts without a saved
                            // login.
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
                                loader.Visibility = Android.Views.ViewStates.Gone;
                                listView.Visibility = Android.Views.ViewStates.Visible;
                                confirmBtn.Visibility = Android.Views.ViewStates.Visible;

                                // Atualiza o usuario salvo:
                                loginHelper.SetUsuario(usuario, true);

                                services = response.servicos;

                                // The adapter receives the same list object that is stored in
                                // services, so UpdateValores sums over exactly the rows the list
                                // shows.
                                MarketingAssistantAdapter adapter = new MarketingAssistantAdapter(this, response.servicos);
                                // Checking adds the id; unchecking removes one occurrence only if
                                // the id is present; either way the total is rebuilt from scratch.
                                adapter.CheckboxChecked += (IsChecked, id_servico) =>
                                {
                                    if (IsChecked)
                                    {
                                        selectedServices.Add(id_servico);
                                    }
                                    else if (selectedServices.Any(x => x == id_servico))
                                    {
                                        selectedServices.Remove(id_servico);
                                    }
                                    UpdateValores();
                                };

                                listView.Adapter = adapter;

                                // Services with fewer than 3 rounds left are added directly,
                                // without going through the checkbox event: with 2 rounds
                                // remaining a service is selected, with 3 it is not.
                                services.Where(x => x.rodadas_restantes < 3).ToList().ForEach(x =>
                                {
                                    selectedServices.Add(x.id_servico);
                                });

                                // Called here so the button shows the preselected total (and is
                                // enabled) as soon as the list appears.
                                UpdateValores();
                            }, null);
                        }
                        else throw new Exception("Invalid return: " + response.retorno);
                    }
                    catch (Exception)
                    {
                        // Any deserialization failure or unexpected retorno ends here in a dialog
                        // that cannot be dismissed by tapping outside; Try again repeats the fetch
                        // for the same company and Cancel closes the screen.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try again", (sender, s) =>
                            {
                                asyncGetEmpresaPublicidadesAssistente(id_empresa);
                            });
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Services must already be loaded, because the sum walks services and tests each id
        /// against the selection. Example: A costs 100 and B 250 with selectedServices {B} gives
        /// 250; an id listed twice still counts once because the check is Any. Each selected
        /// service needs vr_sinal set, since .Value is read.
        /// </summary>
        public void UpdateValores()
        {
            vr_servicos = 0;
            if (selectedServices != null)
            {
                services.ForEach(y =>
                {
                    if (selectedServices.Any(x => x == y.id_servico))
                    {
                        vr_servicos += y.vr_sinal.Value;
                    }
                });
            }

            confirmBtn.Text = "Renew - "+MaskHelper.ToMoney(vr_servicos, 1000, false, "$ ");
            // With nothing selected the total is 0 and the button is disabled, so the payment
            // fragment cannot be opened for an empty selection.
            confirmBtn.Enabled = vr_servicos > 0;
        }

        /// <summary>
        /// Sends the current selectedServices for the user's company and reads back the new money
        /// and turn counts.
        /// </summary>
        public async void asyncPagarPublicidadesEmpresaAssistente()
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                string responseString = api.PagarPublicidadesEmpresaAssistente(usuario, loginHelper, usuario.empresa.id_empresa, selectedServices).Result;

                if (!this.IsFinishing)
                {
                    try
                    {
                        var defModel = new
                        {
                            retorno = "",
                            dinheiro = 0.0f,
                            turnos = 0,
                        };
                        var response = JsonConvert.DeserializeAnonymousType(responseString, defModel);

                        if (response.retorno == "unauthorized")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "dinheiro-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("You don't have enough money.");
                                builder.SetNegativeButton("Cancel", (sender, s) =>
                                {
                                    Finish();
                                });
                                builder.Show();
                            }, null);
                        }
                        else if (response.retorno == "turno-insuficiente")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("You don't have enough turns.");
                                builder.SetNegativeButton("Cancel", (sender, s) =>
                                {
                                    Finish();
                                });
                                builder.Show();
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // The turns and balance views were looked up in OnStart, which has run
                            // before any button could be pressed, so they are set by the time this
                            // reply is handled.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                // Atualizar dinheiro e turnos no usuario salvo:
                                usuario.empresa.dinheiro = response.dinheiro;
                                usuario.personagem.turnos = response.turnos;
                                loginHelper.SetUsuario(usuario, true);

                                // The header values are refreshed from the reply even though
                                // Finish follows at once.
                                turnsText.Text = usuario.personagem.turnos.ToString();
                                balanceText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");

                                Toast.MakeText(this, "Operation performed successfully!",ToastLength.Short).Show();
                                // Result.Ok tells the caller the stored user changed; the back
                                // handling reports the same result code.
                                SetResult(Result.Ok);
                                Finish();
                            }, null);
                        }
                        else throw new Exception("Invalid return: " + response.retorno);
                    }
                    catch (Exception)
                    {
                        // Try again posts the same payment again with the selection as it stands
                        // now; Cancel closes the screen.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try again", (sender, s) =>
                            {
                                asyncPagarPublicidadesEmpresaAssistente();
                            });
                            builder.SetNegativeButton("Cancel", (sender, x) =>
                            {
                                Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// The caller receives Result.Ok whether or not a payment was made, so it cannot tell a
        /// renewal from a plain close by the result code alone.
        /// </summary>
        public override void OnBackPressed()
        {
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// The user is stored as JSON under "savedUsuario", the key OnCreate reads back when the
        /// activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                //Salva os dados do usuario:
                string savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        /// <summary>
        /// Runs on every start, so the round, turns and balance header is refilled from usuario
        /// each time the screen becomes visible; it reads usuario without a null check, relying on
        /// OnCreate having found a user.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            var rodadaText = FindViewById<TextView>(Resource.Id.rodadaText);
            turnsText = FindViewById<TextView>(Resource.Id.turnsText);
            balanceText = FindViewById<TextView>(Resource.Id.balanceText);
            var industryTypeText = FindViewById<TextView>(Resource.Id.industryTypeText);

            rodadaText.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            balanceText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            industryTypeText.Text = "Business $";

        }
    }
}
