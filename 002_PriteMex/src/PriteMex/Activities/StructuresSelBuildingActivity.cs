/*
 * Lets a logged-in player browse building offers for a business, narrow them by area and region,
 * open one to restructure, and then submit the switch of the company's property. OnCreate restores
 * or loads the user, sends them to MainActivity when there is none, and starts the offer search
 * with values from the launching Intent. Both server calls run on a worker thread and post every
 * UI change back through Application.SynchronizationContext. The first successful search builds
 * the adapter and wires its events, and later searches reuse it while reapplying the selected
 * filters. A card click opens RestructureBuildingActivity with request code 2, and its OK result
 * reaches OnActivityResult, which calls asyncTrocarImovelEmpresa to commit the change and close
 * with Result.Ok.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content.Res;
using Newtonsoft.Json;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

namespace PriteMex.Activities {
    [Activity(Label = "StructuresSelBuildingActivity")]
    public class StructuresSelBuildingActivity : AppCompatActivity {
        /// <summary>
        /// Reads, stores and clears the logged-in user. Every API call takes it along with the
        /// user.
        /// </summary>
        LoginHelper loginHelper;
        /// <summary>
        /// Cached copy of the user. The header in OnStart and the company id sent in
        /// OnActivityResult both come from it, and a successful property switch replaces its turns
        /// and company.
        /// </summary>
        Usuario usuario;

        /// <summary>
        /// Loading overlay. It is hidden when offers arrive, before a switch request is sent, and
        /// when the capacity warning is dismissed.
        /// </summary>
        private LinearLayout loaderLayout;

        private RecyclerView recyclerView;
        /// <summary>
        /// Stays null until the first "ok" search response. That null check decides between
        /// first-time setup and a refresh of the existing list.
        /// </summary>
        private CreateBusinessSelBuildingAdapter adapter;

        /// <summary>
        /// Complete offer list from the latest "ok" response. Every filter pass starts from this
        /// list, so picking a new option never filters an already filtered list.
        /// </summary>
        private List<AtivoImobiliario> ofertas;
        /// <summary>
        /// Subset of ofertas currently handed to the adapter. Card and region clicks look up the
        /// offer by the position the adapter reports, using this list.
        /// </summary>
        private List<AtivoImobiliario> items;

        /// <summary>
        /// Currently chosen filter options. An id_filtro of 0 means "All" and matches every offer.
        /// </summary>
        private Filtro selectedArea;
        private Filtro selectedRegion;
        /// <summary>
        /// Option lists offered by the adapter, always with "All" at index 0. For area options the
        /// id_filtro is the area value itself. Region ids are sequence numbers assigned on each
        /// rebuild, so regions are matched by their dfiltro text instead.
        /// </summary>
        private List<Filtro> areaFilters;
        private List<Filtro> regionFilters;

        /// <summary>
        /// Search mode sent to the server and the adapter: 0 after the market button, 1 after the
        /// properties button.
        /// </summary>
        private int propriedadesPersonagem = 0;

        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_structures_sel_building);
            loginHelper = new LoginHelper(this);

            // Restores the user saved by OnSaveInstanceState before reading it. This lets a
            // recreated activity keep the user even if the helper has lost it.
            if (savedInstanceState != null) {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null) {
                    loginHelper.SetUsuario(Newtonsoft.Json.JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // Without a user the activity opens the login flow and stops. The return skips the
            // view lookups and the search, which all need usuario.
            if(usuario == null) {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            this.loaderLayout = FindViewById<LinearLayout>(Resource.Id.loaderLayout);

            this.recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            // Missing extras default to 0. OnActivityResult reads the same three extras again when
            // it repeats the search after a new login.
            int id_ramo_atividade = Intent.GetIntExtra("id_ramo_atividade", 0);
            int area_util_atual = Intent.GetIntExtra("area_util_atual", 0);
            int area_util_construida = Intent.GetIntExtra("area_util_construida", 0);

            // The async void call returns at once, so OnCreate finishes while the request is still
            // running.
            asyncSearchOfertasImoveis(id_ramo_atividade, area_util_atual, area_util_construida);
        }

        /// <summary>
        /// Fills the header from the cached user. It reads personagem and empresa directly, so it
        /// expects both to be set on usuario.
        /// </summary>
        protected override void OnStart() {
            base.OnStart();
            TextView rodada = FindViewById<TextView>(Resource.Id.rodada);
            TextView turnos = FindViewById<TextView>(Resource.Id.turnos);
            TextView capital = FindViewById<TextView>(Resource.Id.capital);
            TextView companyCapital = FindViewById<TextView>(Resource.Id.companyCapital);

            rodada.Text = this.usuario.rodada.ToString();
            turnos.Text = this.usuario.personagem.turnos.ToString();

            capital.Text = MaskHelper.ToMoney(this.usuario.empresa.dinheiro, 99999, false, "$ ");

            companyCapital.Text = "Business $";
        }

        /// <summary>
        /// Rebuilds both option lists containing only "All". With keepSelected true, the earlier
        /// selected Filtro objects are kept even though they are no longer items of the new lists.
        /// Matching uses their id and text, so they still work: a kept 120m² selection still
        /// filters on area 120.
        /// </summary>
        public void ResetFilters(bool keepSelected = false) {
            this.areaFilters = new List<Filtro>();
            this.areaFilters.Add(new Filtro { id_filtro = 0, dfiltro = "All" });

            this.regionFilters = new List<Filtro>();
            this.regionFilters.Add(new Filtro { id_filtro = 0, dfiltro = "All" });

            if (!keepSelected) {
                this.selectedArea = this.areaFilters[0];
                this.selectedRegion = this.regionFilters[0];
            }
        }

        /// <summary>
        /// Loads offers for the given business branch, current area and built area, using the
        /// current propriedadesPersonagem. The blocking .Result waits on the worker thread started
        /// by Task.Run, not on the UI thread.
        /// </summary>
        public async void asyncSearchOfertasImoveis(int id_ramo_atividade, int area_util_atual, int area_util_construida) {
            await Task.Run(() => {
                GameApi gameApi = new GameApi();
                string stringResponse = gameApi.SearchOfertasImoveis(this.usuario, id_ramo_atividade, this.propriedadesPersonagem, this.loginHelper, area_util_atual).Result;

                // The response is processed only if the activity is not finishing. Otherwise it is
                // dropped without touching any views.
                if (this.IsFinishing == false) {
                    try {
                        // Template for DeserializeAnonymousType. Only retorno and ofertas are read
                        // from the response JSON.
                        var definition = new { retorno = "", ofertas = new List<AtivoImobiliario>() };
                        var response = JsonConvert.DeserializeAnonymousType(stringResponse, definition);

                        // Clears the stored user and asks for a new login. OnActivityResult
                        // repeats the search when that login returns OK, and finishes otherwise.
                        if (response.retorno == "unauthorized") {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                loginHelper.ClearUsuario();
                                this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        } else if (response.retorno == "ok") {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                this.loaderLayout.Visibility = ViewStates.Gone;

                                this.ofertas = response.ofertas;

                                // First successful load: build the filter options, create the
                                // adapter and attach all its handlers once.
                                if (this.adapter == null) {
                                    this.ResetFilters();
                                    this.items = this.ofertas;

                                    // One area option for each distinct area, in ascending order.
                                    // For example, offers with areas 200, 120 and 200 give All,
                                    // 120m² and 200m², with ids 0, 120 and 200.
                                    this.ofertas.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x => this.areaFilters.Add(new Filtro { id_filtro = x, dfiltro = x.ToString() + "m²" }));

                                    // Region ids count from 1 so that no region ever has id 0,
                                    // which stands for "All". Offers with id_regiao of 1 or less
                                    // add no region option.
                                    int i = 1;
                                    this.items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().OrderBy(x => x).ToList().ForEach(x => this.regionFilters.Add(new Filtro { id_filtro = i++, dfiltro = x }));

                                    // The adapter receives the same list object as this.ofertas.
                                    this.adapter = new CreateBusinessSelBuildingAdapter(this, response.ofertas, this.areaFilters, this.selectedArea, this.regionFilters, this.selectedRegion, null, this.propriedadesPersonagem, area_util_construida);
                                    // Both mode buttons clear the selection and search again.
                                    // Because the adapter already exists, the new response goes
                                    // through the refresh branch with "All" selected, so the whole
                                    // list is shown.
                                    adapter.OnMarketBtnClick += () => {
                                        this.ResetFilters();
                                        this.propriedadesPersonagem = 0;
                                        asyncSearchOfertasImoveis(id_ramo_atividade, area_util_atual, area_util_construida);
                                    };
                                    adapter.OnPropertiesBtnClick += () => {
                                        this.ResetFilters();
                                        this.propriedadesPersonagem = 1;
                                        asyncSearchOfertasImoveis(id_ramo_atividade, area_util_atual, area_util_construida);
                                    };
                                    adapter.OnBackBtnClick += () => this.Finish();
                                    // Sends the chosen offer as JSON to the restructuring screen.
                                    // Request code 2 routes its result into
                                    // asyncTrocarImovelEmpresa through OnActivityResult.
                                    adapter.OnCardClick += (postion) => {
                                        var imovel = this.items[postion];

                                        Intent activity = new Intent(this, typeof(RestructureBuildingActivity));

                                        activity.PutExtra("json", JsonConvert.SerializeObject(imovel));

                                        this.StartActivityForResult(activity, 2);
                                    };
                                    // Opens region details for the clicked offer. No result is
                                    // expected back.
                                    adapter.OnRegionClick += (int pos) => {
                                        var ativoImobiliario = this.items[pos];

                                        var region = new Regiao { id_regiao = ativoImobiliario.id_regiao, dregiao = ativoImobiliario.dregiao };

                                        Intent intent = new Intent(this, typeof(RegionDetailActivity));
                                        intent.PutExtra("json", JsonConvert.SerializeObject(region));
                                        this.StartActivity(intent);
                                    };

                                    // Area chosen: filter the full offer list by the new area
                                    // together with the current region. The area must match
                                    // exactly and the region must match by name, and an "All" side
                                    // is ignored.
                                    adapter.OnFilterClick += (pos) => {
                                        this.selectedArea = this.areaFilters[pos];
                                        this.items = this.ofertas;
                                        if (this.selectedArea.id_filtro > 0 && this.selectedRegion.id_filtro > 0) {
                                            this.items = this.ofertas.Where(x => x.area_util_total == this.selectedArea.id_filtro && x.dregiao == this.selectedRegion.dfiltro).ToList();

                                        } else if (this.selectedArea.id_filtro > 0) {
                                            this.items = this.ofertas.Where(x => x.area_util_total == this.selectedArea.id_filtro).ToList();

                                        } else if (this.selectedRegion.id_filtro > 0) {
                                            this.items = this.ofertas.Where(x => x.dregiao == this.selectedRegion.dfiltro).ToList();

                                        }

                                        // Rebuilds the options from the filtered items, so each
                                        // list shrinks to the values still present. For example,
                                        // after choosing 120m² the region list shows only regions
                                        // that have a 120m² offer. The next pos then refers to
                                        // these rebuilt lists.
                                        this.ResetFilters(true);

                                        this.items.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x => this.areaFilters.Add(new Filtro { id_filtro = x, dfiltro = x.ToString() + "m²" }));


                                        int i = 1;
                                        this.items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().OrderBy(x => x).ToList().ForEach(x => this.regionFilters.Add(new Filtro { id_filtro = i++, dfiltro = x }));

                                        // The adapter gets the new items, selections and options
                                        // and redraws everything.
                                        this.adapter.UpdateItems(this.items, this.selectedArea, this.selectedRegion, this.areaFilters, this.regionFilters, null, this.propriedadesPersonagem);
                                        this.adapter.NotifyDataSetChanged();
                                    };

                                    // Region chosen: same steps as the area handler, with the
                                    // region selection changed instead of the area.
                                    adapter.OnFilter2Click += (pos) => {
                                        this.selectedRegion = this.regionFilters[pos];
                                        this.items = this.ofertas;
                                        if (this.selectedArea.id_filtro > 0 && this.selectedRegion.id_filtro > 0) {
                                            this.items = this.ofertas.Where(x => x.area_util_total == this.selectedArea.id_filtro && x.dregiao == this.selectedRegion.dfiltro).ToList();

                                        } else if (this.selectedArea.id_filtro > 0) {
                                            this.items = this.ofertas.Where(x => x.area_util_total == this.selectedArea.id_filtro).ToList();

                                        } else if (this.selectedRegion.id_filtro > 0) {
                                            this.items = this.ofertas.Where(x => x.dregiao == this.selectedRegion.dfiltro).ToList();

                                        }

                                        this.ResetFilters(true);

                                        this.items.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x => this.areaFilters.Add(new Filtro { id_filtro = x, dfiltro = x.ToString() + "m²" }));

                                        int i = 1;
                                        this.items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().OrderBy(x => x).ToList().ForEach(x => this.regionFilters.Add(new Filtro { id_filtro = i++, dfiltro = x }));

                                        this.adapter.UpdateItems(this.items, this.selectedArea, this.selectedRegion, this.areaFilters, this.regionFilters, null, this.propriedadesPersonagem);
                                        this.adapter.NotifyDataSetChanged();
                                    };

                                    // Vertical list. The layout manager and adapter are set only
                                    // on the first load.
                                    this.recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                    this.recyclerView.SetAdapter(adapter);
                                } else {
                                    // Later loads (mode switch, retry, re-login) keep the current
                                    // selections and apply them to the new offers. The option
                                    // lists are then rebuilt from the result in the same way as
                                    // the filter handlers do.
                                    this.items = this.ofertas;
                                    if (this.selectedArea.id_filtro > 0 && this.selectedRegion.id_filtro > 0) {
                                        this.items = this.ofertas.Where(x => x.area_util_total == this.selectedArea.id_filtro && x.dregiao == this.selectedRegion.dfiltro).ToList();
                                    } else if (this.selectedArea.id_filtro > 0) {
                                        this.items = this.ofertas.Where(x => x.area_util_total == this.selectedArea.id_filtro).ToList();
                                    } else if (this.selectedRegion.id_filtro > 0) {
                                        this.items = this.ofertas.Where(x => x.dregiao == this.selectedRegion.dfiltro).ToList();
                                    }

                                    this.ResetFilters(true);

                                    this.items.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x => this.areaFilters.Add(new Filtro { id_filtro = x, dfiltro = x.ToString() + "m²" }));

                                    int i = 1;
                                    this.items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().OrderBy(x => x).ToList().ForEach(x => this.regionFilters.Add(new Filtro { id_filtro = i++, dfiltro = x }));
                                }

                                // Runs on both paths. On the first load it pushes to the new
                                // adapter the same data it was just built with.
                                this.adapter.UpdateItems(this.items, this.selectedArea, this.selectedRegion, this.areaFilters, this.regionFilters, null, this.propriedadesPersonagem);
                                this.adapter.NotifyDataSetChanged();
                            }, null);
                        } else {
                            // Unknown return values are thrown so they reach the catch and show
                            // the same dialog as a failed parse.
                            throw new Exception("Invalid return: " + response.retorno);
                        }

                    } catch (Exception) {
                        // Non-cancelable dialog. "Try again" repeats the search with the same
                        // arguments, and "Cancel" closes the activity.
                        Android.App.Application.SynchronizationContext.Post(_ => {
                            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", new EventHandler<DialogClickEventArgs>((object sender, DialogClickEventArgs e) => {
                                asyncSearchOfertasImoveis(id_ramo_atividade, area_util_atual, area_util_construida);
                            }));
                            alert.SetNegativeButton("Cancel", new EventHandler<DialogClickEventArgs>((object sender, DialogClickEventArgs e) => {
                                this.Finish();
                            }));
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Asks the server to move the company to property id_ativo with the given restructuring.
        /// Every outcome except the capacity warning ends up closing the activity.
        /// </summary>
        public async void asyncTrocarImovelEmpresa(int id_ativo, int id_empresa, List<Estrutura> reestruturacao) {
            await Task.Run(() => {
                GameApi gameApi = new GameApi();
                string stringResponse = gameApi.TrocarImovelEmpresa(this.usuario, this.loginHelper, id_ativo, id_empresa, reestruturacao).Result;

                if (this.IsFinishing == false) {
                    try {
                        // Template for the response. On "ok" the server returns the updated
                        // company and the player's remaining turns.
                        var definition = new { retorno = "", empresa = new Empresa(), turnos = 0 };
                        var response = JsonConvert.DeserializeAnonymousType(stringResponse, definition);

                        // Same re-login path as the search, so an OK login repeats the offer
                        // search rather than this request.
                        if (response.retorno == "unauthorized") {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                loginHelper.ClearUsuario();
                                this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        } else if (response.retorno == "imovel-invalido") {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("The selected property is no longer available. Choose another property for your business.");
                                alert.SetNegativeButton("Cancel", new EventHandler<DialogClickEventArgs>((object sender, DialogClickEventArgs e) => {
                                    this.SetResult(Result.Canceled);
                                    this.Finish();
                                }));
                                alert.Show();
                            }, null);
                        } else if (response.retorno == "cap-incompativel") {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("The selected property has one or more areas that are incompatible with the current needs of your company (Eg. Fewer employees than necessary).");
                                alert.SetNegativeButton("Cancel", new EventHandler<DialogClickEventArgs>((object sender, DialogClickEventArgs e) => {
                                    this.loaderLayout.Visibility = ViewStates.Gone;
                                }));
                                alert.Show();
                            }, null);
                        } else if (response.retorno == "dinheiro-insuficiente") {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("Your company don't have enough money.");
                                alert.SetNegativeButton("Cancel", new EventHandler<DialogClickEventArgs>((object sender, DialogClickEventArgs e) => {
                                    this.SetResult(Result.Canceled);
                                    this.Finish();
                                }));
                                alert.Show();
                            }, null);
                        } else if (response.retorno == "turno-insuficiente") {
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                                alert.SetTitle("Warning!");
                                alert.SetCancelable(false);
                                alert.SetMessage("You don't have enough turns.");
                                alert.SetNegativeButton("Cancel", new EventHandler<DialogClickEventArgs>((object sender, DialogClickEventArgs e) => {
                                    this.SetResult(Result.Canceled);
                                    this.Finish();
                                }));
                                alert.Show();
                            }, null);
                        } else if (response.retorno == "ok") {
                            // Copies the new turns and company into the cached user and stores it
                            // before returning Result.Ok. The caller can then read the updated
                            // state.
                            Android.App.Application.SynchronizationContext.Post(_ => {
                                this.usuario.personagem.turnos = response.turnos;
                                this.usuario.empresa = response.empresa;
                                this.loginHelper.SetUsuario(this.usuario, true);

                                Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                                this.SetResult(Result.Ok);
                                this.Finish();
                            }, null);
                        } else {
                            // Unknown return values fall through to the generic retry dialog.
                            throw new Exception("Invalid return: " + response.retorno);
                        }

                    } catch (Exception) {
                        // "Try again" resends the same property, company and restructuring.
                        // "Cancel" closes without setting a result.
                        Android.App.Application.SynchronizationContext.Post(_ => {
                            AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", new EventHandler<DialogClickEventArgs>((object sender, DialogClickEventArgs e) => {
                                asyncTrocarImovelEmpresa(id_ativo, id_empresa, reestruturacao);
                            }));
                            alert.SetNegativeButton("Cancel", new EventHandler<DialogClickEventArgs>((object sender, DialogClickEventArgs e) => {
                                this.Finish();
                            }));
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Handles results from the login screen (RESULT_RELOGIN) and from the restructuring screen
        /// (request code 2).
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
            // After a successful re-login, the search is repeated with the extras from this
            // activity's own launching Intent.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && (int)resultCode == (int)Result.Ok) {
                int id_ramo_atividade = Intent.GetIntExtra("id_ramo_atividade", 0);
                int area_util_atual = Intent.GetIntExtra("area_util_atual", 0);
                int area_util_construida = Intent.GetIntExtra("area_util_construida", 0);

                asyncSearchOfertasImoveis(id_ramo_atividade, area_util_atual, area_util_construida);
            } else if (requestCode == RequestActivityResults.RESULT_RELOGIN) {
                this.Finish();
            } else if (requestCode == 2 && (int)resultCode == (int)Result.Ok) {
                this.loaderLayout.Visibility = ViewStates.Gone;

                var reestruturacaoJson = data.GetStringExtra("restructureJson");

                var reestruturacaoObj = JsonConvert.DeserializeObject<List<Estrutura>>(reestruturacaoJson);

                // The company id comes from the cached user, which a successful switch later
                // replaces.
                asyncTrocarImovelEmpresa(data.GetIntExtra("id_ativo", 0), this.usuario.empresa.id_empresa, reestruturacaoObj);
            }
        }

        /// <summary>
        /// Saves the user as JSON under "savedUsuario" so OnCreate can restore it when the activity
        /// is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);

            if (usuario != null) {
                string usuarioJson = Newtonsoft.Json.JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }
    }
}
