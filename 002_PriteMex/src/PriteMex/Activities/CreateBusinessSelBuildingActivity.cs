/*
 * Shows the property offers the game API returns for the business offer passed in the "offerJson"
 * extra, and lets the player narrow them by floor area and region before choosing one. OnCreate
 * restores or checks the logged-in user and then starts asyncSearchOfertasImoveis. That method
 * fetches on a worker thread and posts its view changes back to the UI thread. The full fetched
 * list is kept in ofertas and the shown, filtered list in items. Both filter option lists are
 * rebuilt from items after each load or filter change, and choosing a card opens the confirmation
 * screen, whose return triggers another fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "CreateBusinessSelBuildingActivity")]
    public class CreateBusinessSelBuildingActivity : Activity
    {
        /// <summary>
        /// Source of the logged-in user. It also restores the user from saved state, clears it on
        /// an unauthorized reply, and is passed into every API call.
        /// </summary>
        private LoginHelper loginHelper;
        /// <summary>
        /// Read once in OnCreate. The header texts, the API request and OnSaveInstanceState all use
        /// this cached object.
        /// </summary>
        private Usuario usuario;
        private LinearLayout loaderLayout;
        private RecyclerView recyclerView;
        /// <summary>
        /// Business offer read from the starting intent. Its id_ramo_atividade is the argument of
        /// every fetch, and it is forwarded unchanged to the confirmation screen.
        /// </summary>
        private OfertaEmpresa ofertaEmpresa;
        private CreateBusinessSelBuildingAdapter adapter;
        /// <summary>
        /// Full list from the latest successful fetch. Every filter pass starts again from this
        /// list, never from an already filtered one.
        /// </summary>
        private List<AtivoImobiliario> ofertas;
        /// <summary>
        /// List the adapter currently shows. Card and region click positions index into it, so it
        /// must change together with UpdateItems.
        /// </summary>
        private List<AtivoImobiliario> items;
        /// <summary>
        /// Current filter choices, where an id_filtro of 0 means "All". An area choice matches on
        /// id_filtro, which is the area itself, and a region choice matches on its dfiltro text.
        /// This is why a kept choice still works after the lists are rebuilt with new objects.
        /// </summary>
        private Filtro selectedArea;
        private Filtro selectedRegion;
        /// <summary>
        /// Option lists handed to the adapter. Each one starts with the "All" entry added by
        /// ResetFilters.
        /// </summary>
        private List<Filtro> areaFilters;
        private List<Filtro> regionFilters;
        /// <summary>
        /// Region handed to the adapter and to the confirmation screen. It starts as id 0 "Any
        /// Zone" and is replaced by the region picker's answer (request code 3).
        /// </summary>
        private Regiao regiaoPadrao;
        /// <summary>
        /// 0 lists market offers and 1 lists the player's own properties, as set by the Market and
        /// Properties buttons. The int default makes the first fetch a market fetch, and the value
        /// is sent to the API, the adapter and the confirmation screen.
        /// </summary>
        private int propriedadesPersonagem;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_create_business_sel_building);

            this.loginHelper = new LoginHelper(this);

            // When the activity is recreated, the user saved in OnSaveInstanceState is handed back
            // to the helper. This happens before GetUsuario reads it, so the restored screen still
            // has a user.
            if (savedInstanceState != null)
            {
                String savedUsuario = savedInstanceState.GetString("savedUsuario");

                if (savedUsuario != null)
                {
                    this.loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            this.usuario = this.loginHelper.GetUsuario();

            // Without a user this opens MainActivity and finishes. The return skips the view
            // lookups and the fetch, which all need usuario.
            if (this.usuario == null) {
                this.StartActivity(new Intent(this, typeof(MainActivity)));

                this.Finish();
                return;
            }

            this.loaderLayout = FindViewById<LinearLayout>(Resource.Id.loader_layout);
            this.recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            // The caller passes the business offer as JSON under "offerJson". Its
            // id_ramo_atividade drives the first fetch below.
            var offerJson = Intent.GetStringExtra("offerJson");
            this.ofertaEmpresa = JsonConvert.DeserializeObject<OfertaEmpresa>(offerJson);

            this.regiaoPadrao = new Regiao()
            {
                id_regiao = 0,
                dregiao = "Any Zone"
            };

            // The method is async void, so OnCreate returns at once while the list loads behind
            // loaderLayout.
            this.asyncSearchOfertasImoveis(this.ofertaEmpresa.id_ramo_atividade);
        }

        /// <summary>
        /// Runs on every return to the foreground. It fills the round, turns and balance header
        /// from the cached usuario, with the balance formatted by MaskHelper.ToMoney.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            TextView rodadaTxt = FindViewById<TextView>(Resource.Id.rodada_txt);
            TextView turnosTxt = FindViewById<TextView>(Resource.Id.turnos_txt);
            TextView saldoTxt = FindViewById<TextView>(Resource.Id.saldo_txt);

            rodadaTxt.Text = this.usuario.rodada.ToString();
            turnosTxt.Text = this.usuario.personagem.turnos.ToString();
            saldoTxt.Text = MaskHelper.ToMoney(this.usuario.personagem.dinheiro);
        }

        /// <summary>
        /// Builds new area and region option lists, each holding only an "All" entry with id 0.
        /// With the default false, both selections point back to those entries. With true, the
        /// previous selections are kept even though they are no longer members of the new lists.
        /// </summary>
        public void ResetFilters(bool keepSelected = false)
        {
            this.areaFilters = new List<Filtro>();
            this.areaFilters.Add(new Filtro()
            {
                id_filtro = 0,
                dfiltro = "All"
            });

            this.regionFilters = new List<Filtro>();
            this.regionFilters.Add(new Filtro()
            {
                id_filtro = 0,
                dfiltro = "All"
            });

            // Kept selections still filter correctly, because matching compares id_filtro and
            // dfiltro values, not object references.
            if (!keepSelected) {
                this.selectedArea = this.areaFilters[0];
                this.selectedRegion = this.regionFilters[0];
            }
        }

        /// <summary>
        /// Loads offers for the given activity branch and for propriedadesPersonagem, then either
        /// builds the adapter or refreshes it. An unauthorized reply sends the player to log in
        /// again. A bad status or an exception while parsing shows a blocking warning with a retry.
        /// </summary>
        public async void asyncSearchOfertasImoveis(int id_ramo_atividade) {
            // The API call and JSON parsing run on a thread-pool thread. The .Result wait blocks
            // that worker, not the UI thread.
            await Task.Run(() =>
            {
                GameApi api = new GameApi();

                String response = api.SearchOfertasImoveis(this.usuario, id_ramo_atividade, this.propriedadesPersonagem, this.loginHelper).Result;

                // Once the activity is closing, nothing is parsed and no dialog or view update is
                // posted.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType: the reply is read as a retorno
                        // status string plus an ofertas array.
                        var anonymousObject = new
                        {
                            retorno = "",
                            ofertas = new List<AtivoImobiliario>()
                        };

                        var result = JsonConvert.DeserializeAnonymousType(response, anonymousObject);

                        if (result.retorno == "unauthorized")
                        {
                            // Posted to the main thread's context, because starting activities and
                            // touching views must run on the UI thread.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                this.loginHelper.ClearUsuario();

                                // The answer from the login screen comes back through
                                // OnActivityResult.
                                this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (result.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(_ =>
                            {
                                this.loaderLayout.Visibility = ViewStates.Gone;

                                // Replaces the full list, so later filter clicks work on the
                                // newest data.
                                this.ofertas = result.ofertas;

                                // The first successful load builds the adapter and wires its
                                // events once. Later loads take the else branch and only push new
                                // data into the same adapter.
                                if (this.adapter == null)
                                {
                                    // Both selections start as "All", so items below is the whole
                                    // list.
                                    this.ResetFilters(false);

                                    // # area filters
                                    this.items = this.ofertas;

                                    // Adds one option per distinct area_util_total in ascending
                                    // order, with id_filtro set to the area and the label ending
                                    // in m². For example, areas 200, 80 and 200 give the options
                                    // All, 80m² and 200m².
                                    this.items.Select(x => x.area_util_total).Distinct().Select(x => x).OrderBy(x => x).ToList().ForEach(x =>
                                    {
                                        this.areaFilters.Add(new Filtro()
                                        {
                                            id_filtro = x,
                                            dfiltro = x + "m²"
                                        });
                                    });


                                    // # region filters
                                    this.items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().Select(x => x).OrderBy(x => x).ToList().ForEach(x =>
                                    {
                                        // Region options come only from offers whose id_regiao is
                                        // above 1, taken once per name and sorted. id_filtro is
                                        // the list position at the time of adding, so regions West
                                        // and East give All=0, East=1 and West=2. Filtering later
                                        // uses only the name.
                                        this.regionFilters.Add(new Filtro()
                                        {
                                            id_filtro = this.regionFilters.Count,
                                            dfiltro = x
                                        });
                                    });

                                    // The adapter starts with the full list and the "All"
                                    // selections. Later changes reach it only through UpdateItems.
                                    this.adapter = new CreateBusinessSelBuildingAdapter(
                                        this,
                                        result.ofertas,
                                        this.areaFilters,
                                        this.selectedArea,
                                        this.regionFilters,
                                        this.selectedRegion,
                                        this.regiaoPadrao,
                                        this.propriedadesPersonagem
                                    );

                                    this.adapter.OnBackBtnClick += () =>
                                    {
                                        this.Finish();
                                    };

                                    this.adapter.OnMarketBtnClick += () =>
                                    {
                                        // ResetFilters() puts both selections back to "All". The
                                        // refetch therefore shows every offer of the new mode.
                                        this.ResetFilters();

                                        this.propriedadesPersonagem = 0;

                                        this.asyncSearchOfertasImoveis(id_ramo_atividade);
                                    };

                                    this.adapter.OnPropertiesBtnClick += () =>
                                    {
                                        this.ResetFilters();

                                        // Switches to the player's own properties and reloads. The
                                        // adapter already exists, so the else branch applies the
                                        // reset filters.
                                        this.propriedadesPersonagem = 1;

                                        this.asyncSearchOfertasImoveis(id_ramo_atividade);
                                    };

                                    this.adapter.OnCardClick += (postion) =>
                                    {
                                        // The position refers to the filtered items list, not to
                                        // ofertas.
                                        AtivoImobiliario selectedOffer = this.items[postion];

                                        var intent = new Intent(this, typeof(CreateBusinessConfirmActivity));
                                        intent.PutExtra("offerJson", JsonConvert.SerializeObject(this.ofertaEmpresa));
                                        intent.PutExtra("buildingOfferJson", JsonConvert.SerializeObject(selectedOffer));
                                        intent.PutExtra("defaultRegion", JsonConvert.SerializeObject(this.regiaoPadrao));
                                        // Request code 2 below is refetched on any result. The
                                        // confirmation screen also receives the current region and
                                        // mode.
                                        intent.PutExtra("propriedadesPersonagem", this.propriedadesPersonagem);

                                        this.StartActivityForResult(intent, 2);
                                    };

                                    this.adapter.OnRegionClick += (pos) =>
                                    {
                                        AtivoImobiliario item = this.items[pos];

                                        // An id_ativo of 0 opens the region picker for a result,
                                        // and the answer becomes regiaoPadrao. Any other offer
                                        // opens the details of its own region without expecting a
                                        // result.
                                        if (item.id_ativo == 0)
                                        {
                                            Intent intent = new Intent(this, typeof(CreateBusinessSelRegionActivity));

                                            this.StartActivityForResult(intent, 3);
                                        }
                                        else
                                        {
                                            var intent = new Intent(this, typeof(RegionDetailActivity));

                                            Regiao region = new Regiao()
                                            {
                                                id_regiao = item.id_regiao,
                                                dregiao = item.dregiao
                                            };

                                            intent.PutExtra("json", JsonConvert.SerializeObject(region));

                                            this.StartActivity(intent);
                                        }
                                    };

                                    // Area filter handler. pos indexes the area options last given
                                    // to the adapter, and the region choice stays as it is.
                                    this.adapter.OnFilterClick += (pos) =>
                                    {
                                        this.selectedArea = this.areaFilters[pos];

                                        // Filtering restarts from the full fetched list each time.
                                        this.items = ofertas;

                                        // A filter is active when its id_filtro is above 0, and
                                        // either, both or neither may be active. For example,
                                        // 120m² plus East keeps only East offers with
                                        // area_util_total 120, while All plus East keeps every
                                        // East offer.
                                        if (this.selectedArea.id_filtro > 0 && this.selectedRegion.id_filtro > 0)
                                        {
                                            // filter region & area
                                            this.items =
                                                this.ofertas.Where(x => x.area_util_total == this.selectedArea.id_filtro && x.dregiao == this.selectedRegion.dfiltro)
                                                .ToList();
                                        }
                                        else if (this.selectedArea.id_filtro > 0)
                                        {
                                            // filter only area
                                            this.items =
                                                this.ofertas.Where(x => x.area_util_total == this.selectedArea.id_filtro)
                                                .ToList();
                                        }
                                        else if (this.selectedRegion.id_filtro > 0)
                                        {
                                            // filter only region
                                            this.items =
                                                this.ofertas.Where(x => x.dregiao == this.selectedRegion.dfiltro)
                                                .ToList();
                                        }

                                        // reset filters
                                       
                                        this.ResetFilters(true);

                                        // # area filters
                                        this.items.Select(x => x.area_util_total).Distinct().Select(x => x).OrderBy(x => x).ToList().ForEach(x =>
                                        {
                                            // Options are rebuilt from the filtered items. After
                                            // picking 120m², the area list offers only All and
                                            // 120m², and the region list offers only regions that
                                            // still have a 120m² offer.
                                            this.areaFilters.Add(new Filtro()
                                            {
                                                id_filtro = x,
                                                dfiltro = x + "m²"
                                            });
                                        });


                                        // # region filters
                                        this.items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().Select(x => x).OrderBy(x => x).ToList().ForEach(x =>
                                        {
                                            this.regionFilters.Add(new Filtro()
                                            {
                                                id_filtro = this.regionFilters.Count,
                                                dfiltro = x
                                            });
                                        });

                                        // Hands the new list, selections and options to the
                                        // adapter together. NotifyDataSetChanged then redraws
                                        // every row.
                                        this.adapter.UpdateItems(
                                            this.items,
                                            this.selectedArea,
                                            this.selectedRegion,
                                            this.areaFilters,
                                            this.regionFilters,
                                            this.regiaoPadrao,
                                            this.propriedadesPersonagem
                                        );

                                        this.adapter.NotifyDataSetChanged();
                                    };

                                    // Region filter handler. It runs the same steps as the area
                                    // handler but starts from a new region choice, so changes to
                                    // the filter rules must be made in both.
                                    this.adapter.OnFilter2Click += (pos) =>
                                    {
                                        this.selectedRegion = this.regionFilters[pos];

                                        this.items = ofertas;

                                        if (this.selectedArea.id_filtro > 0 && this.selectedRegion.id_filtro > 0)
                                        {
                                            // filter region & area
                                            this.items =
                                                this.ofertas.Where(x => x.area_util_total == this.selectedArea.id_filtro && x.dregiao == this.selectedRegion.dfiltro)
                                                .ToList();
                                        }
                                        else if (this.selectedArea.id_filtro > 0)
                                        {
                                            // filter only area
                                            this.items =
                                                this.ofertas.Where(x => x.area_util_total == this.selectedArea.id_filtro)
                                                .ToList();
                                        }
                                        else if (this.selectedRegion.id_filtro > 0)
                                        {
                                            // filter only region
                                            this.items =
                                                this.ofertas.Where(x => x.dregiao == this.selectedRegion.dfiltro)
                                                .ToList();
                                        }

                                        // reset filters
                                        this.ResetFilters(true);

                                        // # area filters
                                        this.items.Select(x => x.area_util_total).Distinct().Select(x => x).OrderBy(x => x).ToList().ForEach(x =>
                                        {
                                            this.areaFilters.Add(new Filtro()
                                            {
                                                id_filtro = x,
                                                dfiltro = x + "m²"
                                            });
                                        });


                                        // # region filters
                                        this.items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().Select(x => x).OrderBy(x => x).ToList().ForEach(x =>
                                        {
                                            this.regionFilters.Add(new Filtro()
                                            {
                                                id_filtro = this.regionFilters.Count,
                                                dfiltro = x
                                            });
                                        });

                                        this.adapter.UpdateItems(
                                            this.items,
                                            this.selectedArea,
                                            this.selectedRegion,
                                            this.areaFilters,
                                            this.regionFilters,
                                            this.regiaoPadrao,
                                            this.propriedadesPersonagem
                                        );

                                        this.adapter.NotifyDataSetChanged();
                                    };

                                    // The layout manager and adapter are attached once, on the
                                    // first load only.
                                    this.recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                    this.recyclerView.SetAdapter(this.adapter);
                                }
                                else
                                {
                                    // # reset
                                    this.items = ofertas;

                                    // # apply filters
                                    if (this.selectedArea.id_filtro > 0 && this.selectedRegion.id_filtro > 0)
                                    {
                                        // filter region & area
                                        this.items =
                                            this.ofertas.Where(x => x.area_util_total == this.selectedArea.id_filtro && x.dregiao == this.selectedRegion.dfiltro)
                                            .ToList();
                                    }
                                    else if (this.selectedArea.id_filtro > 0)
                                    {
                                        // filter only area
                                        this.items =
                                            this.ofertas.Where(x => x.area_util_total == this.selectedArea.id_filtro)
                                            .ToList();
                                    }
                                    else if (this.selectedRegion.id_filtro > 0)
                                    {
                                        // filter only region
                                        this.items =
                                            this.ofertas.Where(x => x.dregiao == this.selectedRegion.dfiltro)
                                            .ToList();
                                    }

                                    // reset filters
                                    this.ResetFilters(true);

                                    // # area filters
                                    this.items.Select(x => x.area_util_total).Distinct().Select(x => x).OrderBy(x => x).ToList().ForEach(x =>
                                    {
                                        // On later loads, the current selections are reapplied to
                                        // the fresh list and the options rebuilt from the result.
                                        // After Market or Properties both selections are "All", so
                                        // every fetched offer shows. After the confirmation
                                        // screen, the earlier filters stay applied.
                                        this.areaFilters.Add(new Filtro()
                                        {
                                            id_filtro = x,
                                            dfiltro = x + "m²"
                                        });
                                    });


                                    // # region filters
                                    this.items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().Select(x => x).OrderBy(x => x).ToList().ForEach(x =>
                                    {
                                        this.regionFilters.Add(new Filtro()
                                        {
                                            id_filtro = this.regionFilters.Count,
                                            dfiltro = x
                                        });
                                    });

                                    this.adapter.UpdateItems(
                                        this.items,
                                        this.selectedArea,
                                        this.selectedRegion,
                                        this.areaFilters,
                                        this.regionFilters,
                                        this.regiaoPadrao,
                                        this.propriedadesPersonagem
                                    );

                                    // Redraws every row after the data has been replaced.
                                    this.adapter.NotifyDataSetChanged();
                                }
                            }, null);
                        }
                        else
                        {
                            // Any other status is turned into an exception, so it reaches the same
                            // warning dialog as a parse failure.
                            throw new Exception("Invalid return: " + result.retorno);
                        }
                    }
                    catch (Exception e)
                    {
                        // The dialog cannot be dismissed by tapping outside it. "Try again"
                        // repeats the whole fetch with the same branch id, and "Cancel" closes
                        // this screen.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetTitle("Warning!");
                            alert.SetCancelable(false);
                            alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alert.SetPositiveButton("Try again", (senderAlert, args) =>
                            {
                                this.asyncSearchOfertasImoveis(id_ramo_atividade);
                            });
                            alert.SetNegativeButton("Cancel", (senderAlert, args) =>
                            {
                                this.Finish();
                            });
                            alert.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Handles the screens this activity starts for a result, using the request codes seen
        /// above.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            switch (requestCode)
            {
                // main
                case 1 when resultCode == Result.Ok:
                    // Request code 1 returning OK refetches the list. Any other result on that
                    // code closes this screen.
                    this.asyncSearchOfertasImoveis(ofertaEmpresa.id_ramo_atividade);
                    break;

                case 1:
                    Finish();
                    break;

                // confirm
                case 2:
                    // Returning from the confirmation screen refetches whatever its result, so the
                    // list and filters reflect the latest data.
                    this.asyncSearchOfertasImoveis(ofertaEmpresa.id_ramo_atividade);
                    break;

                // select region
                case 3 when resultCode == Result.Ok:
                    // The picker returns the chosen region as JSON under "regionJson", and only
                    // the adapter is updated, with no refetch. The adapter exists here because the
                    // picker is opened only from one of its clicks.
                    this.regiaoPadrao = JsonConvert.DeserializeObject<Regiao>(data.GetStringExtra("regionJson"));

                    this.adapter.UpdateItems(
                        this.items,
                        this.selectedArea,
                        this.selectedRegion,
                        this.areaFilters,
                        this.regionFilters,
                        this.regiaoPadrao,
                        this.propriedadesPersonagem
                    );

                    this.adapter.NotifyDataSetChanged();
                    break;
            }
        }

        /// <summary>
        /// Saves the cached user as JSON under "savedUsuario". OnCreate reads it back if the
        /// activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                String savedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }
        }
    }
}
