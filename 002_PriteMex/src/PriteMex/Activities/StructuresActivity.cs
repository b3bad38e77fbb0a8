/*
 * Shows the company's structures in a list and lets the player upgrade one structure, change
 * building, restructure the property or view the region, all through calls to GameApi. Each
 * network call runs on a worker thread, reads the JSON "retorno" status and posts every view
 * change back to the UI thread through Application.SynchronizationContext. The logged-in Usuario
 * is held in a field and written back through LoginHelper after each change. Child screens report
 * back through OnActivityResult: request code 3 reloads the list, 2 repeats an upgrade after
 * re-login, and 4 restructures the property using the list the child returns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Fragments;
using PriteMex.Helpers;
using PriteMex.Models;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities {
    [Activity(Label = "StructuresActivity")]
    public class StructuresActivity : AppCompatActivity {
        // Variaveis
        LoginHelper loginHelper;
        /// <summary>
        /// In-memory copy of the logged-in user; every change to it is followed by
        /// loginHelper.SetUsuario so the stored copy matches.
        /// </summary>
        Usuario usuario;
        ProgressBar loader;
        RecyclerView structuresList;
        StructuresListAdapter adapter;
        /// <summary>
        /// Last list received from the server; the upgrade click uses it to map an adapter position
        /// to a structure.
        /// </summary>
        List<Estrutura> estruturas;

        /// <summary>
        /// Structure whose upgrade was stopped by an "unauthorized" reply, kept so request code 2
        /// can retry it after re-login.
        /// </summary>
        Estrutura mEstrutura;
        /// <summary>
        /// Built from the last successful load and serialized as JSON when the region screen is
        /// opened.
        /// </summary>
        Regiao regiao;
        /// <summary>
        /// Asset id from the last load; the restructure click reads this field when it fires, so it
        /// always sends the latest value.
        /// </summary>
        int id_ativo;
        /// <summary>
        /// Reads the user from saved state or LoginHelper, sends the user to MainActivity if none
        /// exists, and otherwise wires the close button and starts the first load.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.fragment_structure_list);

            // Variaveis
            loginHelper = new LoginHelper(this);
            // A saved user is put back into LoginHelper before it is read, so a recreated activity
            // uses the state saved by OnSaveInstanceState.
            if(savedInstanceState != null && savedInstanceState.GetString("savedUsuario") != null)
                loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedInstanceState.GetString("savedUsuario")));
            usuario = loginHelper.GetUsuario();

            // With no user there is no company id to load; return stops the rest of OnCreate from
            // reading usuario.empresa.
            if (usuario == null) {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            // View
            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            structuresList = FindViewById<RecyclerView>(Resource.Id.stuctursList);

            // Eventos
            closeBtn.Click += (e, i) => {
                // Fades the button from full to 80% opacity as touch feedback before leaving the
                // screen.
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                OnBackPressed();
            };

            // Actions
            asyncGetEmpresaEstruturas(usuario.empresa.id_empresa);
        }

        /// <summary>
        /// Loads the company's structures and builds the adapter or refreshes it. Success and an
        /// unknown status both lead to UI work posted to the main thread. An exception from parsing
        /// or from an unknown status shows a retry dialog instead.
        /// </summary>
        public async void asyncGetEmpresaEstruturas(Int32 id_empresa) {
            await Task.Run(() => {
                GameApi gameApi = new GameApi();

                // .Result waits for the request while still on the worker thread, so the UI thread
                // is not blocked.
                string rawResponse = gameApi.GetEmpresaEstruturas(usuario, loginHelper, id_empresa).Result;

                // Skips all handling when the activity is already closing, so no dialog or view
                // update is posted to a screen that is going away.
                if (!this.IsFinishing) {
                    try {
                        // The anonymous template only sets the property names and types that
                        // DeserializeAnonymousType should read from the JSON.
                        var anonType = new {retorno = "", estruturas = new List<Estrutura>(), area_util_total = 0, area_util_construida = 0, id_regiao = 0, dregiao = "", id_ativo = 0};
                        var response = JsonConvert.DeserializeAnonymousType(rawResponse, anonType);

                        if (response.retorno == "unauthorized") {
                            // Views and activity calls must run on the UI thread, so each branch
                            // posts its work there.
                            Application.SynchronizationContext.Post((x) => {
                                loginHelper.ClearUsuario();
                                // The re-login result comes back with RESULT_RELOGIN, and a
                                // successful result triggers a reload in OnActivityResult.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        } else if (response.retorno == "ok") {
                            Application.SynchronizationContext.Post((x) => {
                                loader.Visibility = ViewStates.Gone;
                                structuresList.Visibility = ViewStates.Visible;
                            
                                // Stores the new areas on the user so the change-building screen
                                // gets current values when it is opened.
                                usuario.empresa.area_util_total = response.area_util_total;
                                usuario.empresa.area_util_construida = response.area_util_construida;
                                loginHelper.SetUsuario(usuario);

                                // Kept in step with the adapter's list so a click at position pos
                                // finds the same structure the adapter shows at that row.
                                estruturas = response.estruturas;
                                id_ativo = response.id_ativo;
                                regiao = new Regiao {
                                    id_regiao = response.id_regiao,
                                    dregiao = response.dregiao
                                };

                                // The adapter and its click handlers are created only once; later
                                // loads just replace its data, so the handlers are not attached
                                // twice.
                                if (adapter == null) {
                                    this.adapter = new StructuresListAdapter(this, response.estruturas, response.area_util_total, response.area_util_construida, response.dregiao);
                                    adapter.OnRestructureBuildingBtnClick += () => {
                                        Intent detailIntent = new Intent(this, typeof(RestructureBuildingActivity));
                                        detailIntent.PutExtra("isPropriedadePersonagem", true);
                                        detailIntent.PutExtra("json", JsonConvert.SerializeObject(new AtivoImobiliario{id_ativo = id_ativo}));
                                        // Request code 4 returns the chosen restructuring as
                                        // "restructureJson", which OnActivityResult passes to
                                        // asyncReestruturarImovelEmpresa.
                                        StartActivityForResult(detailIntent, 4);
                                    };
                                    adapter.OnChangeBuildingBtnClick += () => {
                                        Intent detailIntent = new Intent(this, typeof(StructuresSelBuildingActivity));
                                        detailIntent.PutExtra("id_ramo_atividade", usuario.empresa.id_ramo_atividade);
                                        detailIntent.PutExtra("area_util_atual", usuario.empresa.area_util_total);
                                        detailIntent.PutExtra("area_util_construida", usuario.empresa.area_util_construida);
                                        // Request code 3 reloads the list whatever result the
                                        // child screen returns.
                                        StartActivityForResult(detailIntent, 3);
                                    };
                                    adapter.OnRegionBtnClick += () => {
                                        Intent detailIntent = new Intent(this, typeof(RegionDetailActivity));
                                        detailIntent.PutExtra("json", JsonConvert.SerializeObject(regiao));
                                        // The region screen is opened without a request code, so
                                        // closing it causes no reload.
                                        StartActivity(detailIntent);
                                    };
                                    adapter.OnUpgradeBtnClick += (pos) => {
                                        // pos must index the list from the last load; a position
                                        // past its end would throw.
                                        Estrutura estrutura = estruturas[pos];
                                        this.UpgradeStructure(estrutura);
                                    };

                                    structuresList.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                    structuresList.SetAdapter(adapter);

                                } else {
                                    adapter.UpdateItems(response.estruturas, response.area_util_total, response.area_util_construida, response.dregiao);
                                    adapter.NotifyDataSetChanged();
                                }
                            }, null);
                        } else {
                            // Sends an unknown status into the catch below, so it gets the same
                            // retry dialog as a failed parse.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    } catch (Exception error) {
                        // The dialog cannot be dismissed without a choice: "Try again" repeats the
                        // load with the same company id, and "Cancel" closes the activity.
                        Application.SynchronizationContext.Post((x) => {
                            AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", (sender, e) => {
                                asyncGetEmpresaEstruturas(id_empresa);
                            });
                            dialog.SetNegativeButton("Cancel", (sender, e) => {
                                this.Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Checks the cached cash before asking for confirmation. For example, with dinheiro 500
        /// and custo 800 only a warning is shown and no request is sent. With equal values the
        /// upgrade goes ahead. The server checks again and can still answer
        /// "dinheiro-insuficiente".
        /// </summary>
        private void UpgradeStructure(Estrutura estrutura) {

            if(usuario.empresa.dinheiro < estrutura.custo) {
                AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                dialog.SetTitle("Warning!");
                dialog.SetMessage("Your business does not have enough cash balance.");
                dialog.SetPositiveButton("OK", (object s, DialogClickEventArgs e) => {});
                dialog.Show();
                return;
            }

            // Confirmation sheet for a single unit; the cost is cast to float and shown next to
            // the current business cash.
            PerformOperationFragment fragment = new PerformOperationFragment(this, usuario, "Upgrade structure", 1, (float)estrutura.custo, usuario.empresa.dinheiro, accountType: "Business Balance", holderType: "Legal Person", paymentType: "Cash");
            fragment.Show(this.SupportFragmentManager, "performOperation");
            fragment.OnConfirm += () => {
                fragment.Dismiss();
                // Hides the list and shows the loader until the upgrade reply or an error dialog
                // swaps them back.
                structuresList.Visibility = ViewStates.Gone;
                loader.Visibility = ViewStates.Visible;
                asyncUpgradeEstruturaEmpresa(usuario.empresa.id_empresa, estrutura);
            };
        }

        /// <summary>
        /// Refreshes the top bar from the usuario field each time the screen becomes visible.
        /// </summary>
        protected override void OnStart() {
            base.OnStart();
            UpdateFloatingBar();
        }

        /// <summary>
        /// Fills the top bar with round, turns and business cash from the usuario field, with cash
        /// formatted by MaskHelper.ToMoney.
        /// </summary>
        public void UpdateFloatingBar() {
            TextView rodada = FindViewById<TextView>(Resource.Id.usuarioRodada);
            TextView turnos = FindViewById<TextView>(Resource.Id.usuarioTurnos);
            TextView dinheiro = FindViewById<TextView>(Resource.Id.usuarioDinheiro);
            TextView label = FindViewById<TextView>(Resource.Id.usuarioDinheiroLabel);
            rodada.Text = usuario.rodada.ToString();
            turnos.Text = usuario.personagem.turnos.ToString();
            dinheiro.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro);
            label.Text = "Business $";
        }

        /// <summary>
        /// Sends one upgrade request. On "ok" the server's new turns and cash replace the user's
        /// values and the list is reloaded. The three shortage replies show a dialog that restores
        /// the list, and "unauthorized" stores the structure for a retry after re-login.
        /// </summary>
        private async void asyncUpgradeEstruturaEmpresa(int id_empresa, Estrutura estrutura) {
            await Task.Run(() => {
                GameApi gameApi = new GameApi();

                string rawResponse = gameApi.UpgradeEstruturaEmpresa(usuario, loginHelper, id_empresa, estrutura).Result;

                if (!this.IsFinishing) {
                    try {
                        var anonType = new {retorno = "", turnos = 0, dinheiro = (double)0};
                        var response = JsonConvert.DeserializeAnonymousType(rawResponse, anonType);

                        switch (response.retorno) {
                            case "unauthorized": 
                                Application.SynchronizationContext.Post((x) => {
                                    // Saved before re-login because the only way back is
                                    // OnActivityResult with request code 2, which reads
                                    // mEstrutura.
                                    mEstrutura = estrutura;
                                    loginHelper.ClearUsuario();
                                    StartActivityForResult(new Intent(this, typeof(MainActivity)), 2);
                                }, null);
                                break;
                            // Shortage replies keep the activity open; "Cancel" only swaps the
                            // loader back to the list, since the list itself has not changed.
                            case "area-insuficiente":
                                Application.SynchronizationContext.Post((x) => {
                                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                                    dialog.SetTitle("Warning!");
                                    dialog.SetCancelable(false);
                                    dialog.SetMessage("Your business does not have a avalaible area for this expansion.");
                                    dialog.SetNegativeButton("Cancel", (sender, e) => {
                                        loader.Visibility = ViewStates.Gone;
                                        structuresList.Visibility = ViewStates.Visible;
                                    });
                                    dialog.Show();
                                }, null);
                                break;
                            case "dinheiro-insuficiente":
                                Application.SynchronizationContext.Post((x) => {
                                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                                    dialog.SetTitle("Warning!");
                                    dialog.SetCancelable(false);
                                    dialog.SetMessage("Your business does not have enough cash balance.");
                                    dialog.SetNegativeButton("Cancel", (sender, e) => {
                                        loader.Visibility = ViewStates.Gone;
                                        structuresList.Visibility = ViewStates.Visible;
                                    });
                                    dialog.Show();
                                }, null);
                                break;
                            case "turno-insuficiente":
                                Application.SynchronizationContext.Post((x) => {
                                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                                    dialog.SetTitle("Warning!");
                                    dialog.SetCancelable(false);
                                    dialog.SetMessage("You don't have enough turns.");
                                    dialog.SetNegativeButton("Cancel", (sender, e) => {
                                        loader.Visibility = ViewStates.Gone;
                                        structuresList.Visibility = ViewStates.Visible;
                                    });
                                    dialog.Show();
                                }, null);
                                break;
                            // The server's turns and cash are copied onto the user and stored,
                            // then the bar and list are refreshed. The reload is what hides the
                            // loader again.
                            case "ok":
                                Application.SynchronizationContext.Post((x) => {

                                    usuario.personagem.turnos = response.turnos;
                                    usuario.empresa.dinheiro = response.dinheiro;
                                    loginHelper.SetUsuario(usuario);

                                    Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                    this.UpdateFloatingBar();
                                    asyncGetEmpresaEstruturas(id_empresa);
                                }, null);
                                break;
                            default:
                                // An unknown status falls to the catch and gets the generic retry
                                // dialog.
                                throw new Exception("Invalid return: " + response.retorno);
                        }

                    } catch (Exception error) {
                        Application.SynchronizationContext.Post((x) => {
                            AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", (sender, e) => {
                                // Retrying resends the same structure and company id that were
                                // captured when the method was first called.
                                asyncUpgradeEstruturaEmpresa(id_empresa, estrutura);
                            });
                            dialog.SetNegativeButton("Cancel", (sender, e) => {
                                this.Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Sends the restructuring list returned by the restructure screen and handles the reply.
        /// It handles the same "ok" and "unauthorized" replies as the upgrade flow, plus two
        /// property-specific errors.
        /// </summary>
        public async void asyncReestruturarImovelEmpresa(int id_empresa, List<Estrutura> reestruturacao) {
            await Task.Run(() => {
                GameApi gameApi = new GameApi();

                string rawResponse = gameApi.ReestruturarImovelEmpresa(usuario, loginHelper, id_empresa, reestruturacao).Result;

                if (!this.IsFinishing) {
                    try {
                        var anonType = new {retorno = "", turnos = 0, dinheiro = (double)0};
                        var response = JsonConvert.DeserializeAnonymousType(rawResponse, anonType);

                        switch (response.retorno) {
                            case "unauthorized": 
                                // Re-login uses RESULT_RELOGIN, so a successful return just
                                // reloads the list and does not resend the restructuring.
                                Application.SynchronizationContext.Post((x) => {
                                    loginHelper.ClearUsuario();
                                    StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                                }, null);
                                break;
                            // Property errors only hide the loader and leave the activity open so
                            // another building can be chosen.
                            case "imovel-invalido":
                                Application.SynchronizationContext.Post((x) => {
                                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                                    dialog.SetTitle("Warning!");
                                    dialog.SetCancelable(false);
                                    dialog.SetMessage("The selected building is no longer available. Choose another property for your company.");
                                    dialog.SetNegativeButton("Cancel", (sender, e) => {
                                        loader.Visibility = ViewStates.Gone;
                                    });
                                    dialog.Show();
                                }, null);
                                break;
                            case "cap-incompativel":
                                Application.SynchronizationContext.Post((x) => {
                                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                                    dialog.SetTitle("Warning!");
                                    dialog.SetCancelable(false);
                                    dialog.SetMessage("The selected property has one or more areas that are incompatible with the current needs of your company (Eg. Fewer employees than necessary).");
                                    dialog.SetNegativeButton("Cancel", (sender, e) => {
                                        loader.Visibility = ViewStates.Gone;
                                    });
                                    dialog.Show();
                                }, null);
                                break;
                            // Unlike the upgrade flow, these shortages set Result.Canceled and
                            // close this activity.
                            case "dinheiro-insuficiente":
                                Application.SynchronizationContext.Post((x) => {
                                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                                    dialog.SetTitle("Warning!");
                                    dialog.SetCancelable(false);
                                    dialog.SetMessage("Your company don't have enough money.");
                                    dialog.SetNegativeButton("Cancel", (sender, e) => {
                                        SetResult(Result.Canceled);
                                        this.Finish();
                                    });
                                    dialog.Show();
                                }, null);
                                break;
                            case "turno-insuficiente":
                                Application.SynchronizationContext.Post((x) => {
                                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                                    dialog.SetTitle("Warning!");
                                    dialog.SetCancelable(false);
                                    dialog.SetMessage("You don't have enough turns.");
                                    dialog.SetNegativeButton("Cancel", (sender, e) => {
                                        SetResult(Result.Canceled);
                                        this.Finish();
                                    });
                                    dialog.Show();
                                }, null);
                                break;
                            // Same success handling as the upgrade: the user's turns and cash are
                            // updated and stored, then the bar and the list are refreshed.
                            case "ok":
                                Application.SynchronizationContext.Post((x) => {

                                    usuario.personagem.turnos = response.turnos;
                                    usuario.empresa.dinheiro = response.dinheiro;
                                    loginHelper.SetUsuario(usuario);

                                    Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                    this.UpdateFloatingBar();
                                    asyncGetEmpresaEstruturas(id_empresa);
                                }, null);
                                break;
                            default:
                                throw new Exception("Invalid return: " + response.retorno);
                        }

                    } catch (Exception error) {
                        Application.SynchronizationContext.Post((x) => {
                            AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            dialog.SetPositiveButton("Try again", (sender, e) => {
                                // Retrying resends the same restructuring list.
                                asyncReestruturarImovelEmpresa(id_empresa, reestruturacao);
                            });
                            dialog.SetNegativeButton("Cancel", (sender, e) => {
                                this.Finish();
                            });
                            dialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Saves the user as JSON under "savedUsuario", the key OnCreate reads back when the
        /// activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);
            if(usuario != null) {
                var serializedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", serializedUsuario);
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so request code 3 reloads with any result code, while
        /// RESULT_RELOGIN reloads only on Result.Ok. Every case not matched, such as a cancelled
        /// re-login or a cancelled restructure, closes this activity.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) {
            // Ao retornar da MainActivity em um slide de Token Invalido
            // ou da escolha de um novo prédio, atualizamos a requisição
            if(requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok || requestCode == 3) {
                asyncGetEmpresaEstruturas(usuario.empresa.id_empresa);
            }
            // Ao retornar da MainActivity em um slide de Token Invalido durante o upgrade
            // Nós refazemos o upgrade
            else if(requestCode == 2 && resultCode == Result.Ok) {
                // Repeats the upgrade that got "unauthorized", using the structure saved in
                // mEstrutura before re-login.
                asyncUpgradeEstruturaEmpresa(usuario.empresa.id_empresa, mEstrutura);
            }
            // Quando o usuario escolheu um prédio novo para realizar a restruturação
            else if(requestCode == 4 && resultCode == Result.Ok) {
                loader.Visibility = ViewStates.Gone;
                // The restructure screen returns its choice as a JSON list of Estrutura under
                // "restructureJson".
                List<Estrutura> reestruturacao = JsonConvert.DeserializeObject<List<Estrutura>>(data.GetStringExtra("restructureJson"));
                asyncReestruturarImovelEmpresa(usuario.empresa.id_empresa, reestruturacao);
            } else {
                this.Finish();
            }
        }
    }
}
