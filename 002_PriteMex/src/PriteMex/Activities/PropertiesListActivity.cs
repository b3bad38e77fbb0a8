/*
 * Shows the logged-in user's game properties from the game API as a list that can be filtered by
 * area and by region. Properties are split into in-use ones (with a dempresa) and not-in-use ones.
 * OnCreate restores or loads the user and sends the app to MainActivity if there is none;
 * otherwise it starts asyncGetPersonagemPropriedades. That method fetches and parses on a
 * background task and posts every UI change back through Application.SynchronizationContext. The
 * first successful load builds the adapter and wires its events; later loads, started by the
 * in-use toggle, a retry or a returning child activity, reapply the current filters to the fresh
 * list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PriteMex.Activities
{
    [Activity(Label = "PropertiesListActivity")]
    public class PropertiesListActivity : Activity
    {
        /// <summary>
        /// Owns the stored user; usuario is read from it once in OnCreate and passed with it to
        /// every API call.
        /// </summary>
        private LoginHelper loginHelper;
        private Usuario usuario;
        private LinearLayout loaderLayout;

        private RecyclerView recyclerView;
        private PropertiesListAdapter adapter;
        /// <summary>
        /// propriedades holds the full list from the last fetch, already narrowed to in-use or
        /// not-in-use; items is the filtered subset the adapter shows, and every click position
        /// from the adapter indexes into items.
        /// </summary>
        private List<AtivoImobiliario> propriedades;
        private List<AtivoImobiliario> items;
        /// <summary>
        /// An id_filtro of 0 means "All" and applies no restriction. For area entries id_filtro is
        /// the area value itself; for region entries it is only a sequential key, so region
        /// matching uses dfiltro, the region name.
        /// </summary>
        private Filtro selectedArea;
        private Filtro selectedRegion;
        /// <summary>
        /// Both option lists are rebuilt from the currently shown items, so they only offer values
        /// that exist, and index 0 always holds an "All" entry.
        /// </summary>
        private List<Filtro> areaFilters;
        private List<Filtro> regionFilters;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_properties_list);

            loginHelper = new LoginHelper(this);
            // After a restore, the saved user JSON is written back through loginHelper with save:
            // true before being read, so GetUsuario below sees it.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), save: true);
                }
            }
            usuario = loginHelper.GetUsuario();

            // With no user there is nothing to load. The return skips the view lookups and the
            // fetch.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            loaderLayout = FindViewById<LinearLayout>(Resource.Id.loaderLayout);

            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            // asyncGetPersonagemPropriedades is async void, so OnCreate returns before any data
            // arrives. loaderLayout stays visible until the first successful response hides it.
            asyncGetPersonagemPropriedades();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The header is filled from the usuario field. Nothing in this class refreshes that
            // object after a fetch, so these values are the ones loaded or restored in OnCreate,
            // even when OnStart runs again after a child activity closes.
            TextView roundTextView = FindViewById<TextView>(Resource.Id.roundTextView);
            TextView turnsTextView = FindViewById<TextView>(Resource.Id.turnsTextView);
            TextView moneyTextView = FindViewById<TextView>(Resource.Id.moneyTextView);

            roundTextView.Text = usuario.rodada.ToString();
            turnsTextView.Text = usuario.personagem.turnos.ToString();
            moneyTextView.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, 99999d, false, "$ ");
        }

        /// <summary>
        /// The whole request, parse and branch run inside Task.Run, and the API call is waited on
        /// with .Result on that worker thread. Any view or adapter work is posted to the main
        /// thread. If the adapter is null this pass builds it; otherwise it refreshes the existing
        /// adapter with the current selections.
        /// </summary>
        public async void asyncGetPersonagemPropriedades()
        {
            await Task.Run(() =>
            {
                GameApi gameApi = new GameApi();
                string jsonString = gameApi.GetPersonagemPropriedades(usuario, loginHelper).Result;

                // If the activity is closing by the time the response arrives, the response is
                // dropped so nothing is posted to a finished activity.
                if (IsFinishing)
                    return;

                try
                {
                    // The anonymous object only serves as a shape: the response is expected to
                    // carry a retorno string and a propriedades array of AtivoImobiliario.
                    var response = JsonConvert.DeserializeAnonymousType(jsonString, new { retorno = string.Empty, propriedades = new List<AtivoImobiliario>() });

                    // On "unauthorized" the stored user is cleared and MainActivity is opened for
                    // RESULT_RELOGIN. OnActivityResult then fetches again if the relogin returns
                    // Ok, and finishes this activity otherwise.
                    if (response.retorno == "unauthorized")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            loginHelper.ClearUsuario();
                            StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                    }
                    else if (response.retorno == "ok")
                    {
                        Application.SynchronizationContext.Post(e =>
                        {
                            loaderLayout.Visibility = Android.Views.ViewStates.Gone;

                            // A non-null dempresa marks a property as in use; propertiesInUse
                            // picks which half of the response is kept.
                            propriedades = (propertiesInUse) ? response.propriedades.Where(x => x.dempresa != null).ToList() : response.propriedades.Where(x => x.dempresa == null).ToList();

                            if (adapter == null)
                            {
                                selectedArea = new Filtro { id_filtro = 0, dfiltro = "All" };
                                selectedRegion = new Filtro { id_filtro = 0, dfiltro = "All" };

                                items = propriedades;

                                areaFilters = new List<Filtro>();
                                areaFilters.Add(selectedArea);
                                // Each distinct area_util_total becomes one entry, sorted
                                // ascending, with the area as its id. For example, areas 120, 80
                                // and 120 give All(0), 80m²(80) and 120m²(120).
                                propriedades.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x => {
                                    areaFilters.Add(new Filtro { id_filtro = x, dfiltro = x.ToString() + "m²"});
                                });

                                regionFilters = new List<Filtro>();
                                regionFilters.Add(selectedRegion);
                                int key = 1;
                                // Only properties with id_regiao above 1 produce region entries.
                                // Names are deduplicated, sorted, and numbered from 1. For
                                // example, "North" and "East" give All(0), East(1) and North(2).
                                propriedades.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().OrderBy(x => x).ToList().ForEach(x => {
                                    regionFilters.Add(new Filtro { id_filtro = key++, dfiltro = x });
                                });

                                adapter = new PropertiesListAdapter(this, items, areaFilters, selectedArea, regionFilters, selectedRegion, propertiesInUse);

                                adapter.OnBackBtnClick += () => Finish();
                                // Request code 2 is shared with the building detail screen.
                                // OnActivityResult fetches again for code 2 whatever the result
                                // is.
                                adapter.OnAddBtnClick += () => {
                                    Intent intent = new Intent(this, typeof(PropertiesSelBuildingActivity));
                                    StartActivityForResult(intent, 2);
                                };
                                // Switching between in-use and not-in-use resets both selections
                                // to fresh "All" entries and fetches again. Because the adapter
                                // already exists, the refresh goes through the else branch below,
                                // which rebuilds the options for the new list.
                                adapter.OnInUseBtnClick += () => {
                                    selectedArea = new Filtro { id_filtro = 0, dfiltro = "All" };
                                    selectedRegion = new Filtro { id_filtro = 0, dfiltro = "All" };
                                    propertiesInUse = true;
                                    asyncGetPersonagemPropriedades();
                                };
                                adapter.OnNotInUseBtnClick += () => {
                                    selectedArea = new Filtro { id_filtro = 0, dfiltro = "All" };
                                    selectedRegion = new Filtro { id_filtro = 0, dfiltro = "All" };
                                    propertiesInUse = false;
                                    asyncGetPersonagemPropriedades();
                                };
                                adapter.OnCardClick += (pos) => {
                                    // pos is an index into items, the filtered list last given to
                                    // the adapter, not into propriedades.
                                    AtivoImobiliario ativoImobiliario = items[pos];
                                    Intent intent = new Intent(this, typeof(PropertiesBuildingDetailActivity));
                                    intent.PutExtra("buildingJson", JsonConvert.SerializeObject(ativoImobiliario));
                                    StartActivityForResult(intent, 2);
                                };
                                adapter.OnRegionClick += (pos) => {
                                    AtivoImobiliario ativoImobiliario = items[pos];
                                    Intent intent = new Intent(this, typeof(RegionDetailActivity));
                                    // The region screen receives only the id and the name of the
                                    // tapped property's region.
                                    intent.PutExtra("json", JsonConvert.SerializeObject(new Regiao { id_regiao = ativoImobiliario.id_regiao, dregiao = ativoImobiliario.dregiao }));
                                    StartActivity(intent);
                                };
                                // pos indexes the areaFilters list currently held by the adapter.
                                // The area selection changes while the region selection is kept,
                                // and the filter is reapplied to the full propriedades list.
                                adapter.OnFilterClick += (pos) => {
                                    selectedArea = areaFilters[pos];
                                    items = propriedades;
                                    // Each selection that is not "All" adds a condition. For
                                    // example, area 80 with region "East" keeps only 80 m²
                                    // properties in East, while area 80 with "All" keeps every 80
                                    // m² property.
                                    if (selectedArea.id_filtro > 0 && selectedRegion.id_filtro > 0)
                                    {
                                        items = propriedades.Where(x => x.area_util_total == selectedArea.id_filtro && x.dregiao == selectedRegion.dfiltro).ToList();
                                    }
                                    else if (selectedArea.id_filtro > 0)
                                    {
                                        items = propriedades.Where(x => x.area_util_total == selectedArea.id_filtro).ToList();
                                    }
                                    else if (selectedRegion.id_filtro > 0)
                                    {
                                        items = propriedades.Where(x => x.dregiao == selectedRegion.dfiltro).ToList();
                                    }

                                    // Both option lists are rebuilt from the filtered items, so
                                    // picking an area narrows the region choices and the other way
                                    // round. The region keys are renumbered from 1 on every
                                    // rebuild.
                                    areaFilters = new List<Filtro>();
                                    areaFilters.Add(new Filtro { id_filtro = 0, dfiltro = "All" });
                                    items.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x => {
                                        areaFilters.Add(new Filtro { id_filtro = x, dfiltro = x.ToString() + "m²" });
                                    });

                                    regionFilters = new List<Filtro>();
                                    regionFilters.Add(new Filtro { id_filtro = 0, dfiltro = "All" });
                                    int key = 1;
                                    items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().OrderBy(x => x).ToList().ForEach(x => {
                                        regionFilters.Add(new Filtro { id_filtro = key++, dfiltro = x });
                                    });

                                    // The adapter gets the new lists and selections, then redraws
                                    // in full.
                                    adapter.UpdateItems(items, selectedArea, selectedRegion, areaFilters, regionFilters, propertiesInUse);
                                    adapter.NotifyDataSetChanged();
                                };
                                adapter.OnFilter2Click += (pos) => {
                                    // Mirrors the area handler, but pos indexes regionFilters and
                                    // only the region selection changes.
                                    selectedRegion = regionFilters[pos];
                                    items = propriedades;
                                    if (selectedArea.id_filtro > 0 && selectedRegion.id_filtro > 0)
                                    {
                                        items = propriedades.Where(x => x.area_util_total == selectedArea.id_filtro && x.dregiao == selectedRegion.dfiltro).ToList();
                                    }
                                    else if (selectedArea.id_filtro > 0)
                                    {
                                        items = propriedades.Where(x => x.area_util_total == selectedArea.id_filtro).ToList();
                                    }
                                    else if (selectedRegion.id_filtro > 0)
                                    {
                                        items = propriedades.Where(x => x.dregiao == selectedRegion.dfiltro).ToList();
                                    }

                                    areaFilters = new List<Filtro>();
                                    areaFilters.Add(new Filtro { id_filtro = 0, dfiltro = "All" });
                                    items.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x => {
                                        areaFilters.Add(new Filtro { id_filtro = x, dfiltro = x.ToString() + "m²"});
                                    });

                                    regionFilters = new List<Filtro>();
                                    regionFilters.Add(new Filtro { id_filtro = 0, dfiltro = "All" });
                                    int key = 1;
                                    items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().OrderBy(x => x).ToList().ForEach(x => {
                                        regionFilters.Add(new Filtro { id_filtro = key++, dfiltro = x });
                                    });

                                    adapter.UpdateItems(items, selectedArea, selectedRegion, areaFilters, regionFilters, propertiesInUse);
                                    adapter.NotifyDataSetChanged();
                                };

                                // The layout manager and adapter are attached only once, on the
                                // first successful load.
                                recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                recyclerView.SetAdapter(adapter);
                            }
                            else
                            {
                                // On a later fetch the current selections are reapplied to the new
                                // list, and the options are rebuilt the same way the filter
                                // handlers do it.
                                items = propriedades;
                                if (selectedArea.id_filtro > 0 && selectedRegion.id_filtro > 0)
                                {
                                    items = propriedades.Where(x => x.area_util_total == selectedArea.id_filtro && x.dregiao == selectedRegion.dfiltro).ToList();
                                }
                                else if (selectedArea.id_filtro > 0)
                                {
                                    items = propriedades.Where(x => x.area_util_total == selectedArea.id_filtro).ToList();
                                }
                                else if (selectedRegion.id_filtro > 0)
                                {
                                    items = propriedades.Where(x => x.dregiao == selectedRegion.dfiltro).ToList();
                                }

                                areaFilters = new List<Filtro>();
                                areaFilters.Add(new Filtro { id_filtro = 0, dfiltro = "All" });
                                items.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x => {
                                    areaFilters.Add(new Filtro { id_filtro = x, dfiltro = x.ToString() + "m²" });
                                });

                                regionFilters = new List<Filtro>();
                                regionFilters.Add(new Filtro { id_filtro = 0, dfiltro = "All" });
                                int key = 1;
                                items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().OrderBy(x => x).ToList().ForEach(x => {
                                    regionFilters.Add(new Filtro { id_filtro = key++, dfiltro = x });
                                });

                                adapter.UpdateItems(items, selectedArea, selectedRegion, areaFilters, regionFilters, propertiesInUse);
                                adapter.NotifyDataSetChanged();
                            }

                        }, null);
                    }
                    else
                    {
                        // Any other retorno value is turned into an exception so the handler below
                        // shows the same dialog as for a parse failure.
                        throw new Exception("Invalid return: " + response.retorno);
                    }
                }
                catch (Exception e)
                {
                    // Any exception thrown inside the try, from bad JSON or an unexpected retorno,
                    // leads to a modal dialog. "Try again" runs the whole fetch again, and
                    // "Cancel" closes the activity.
                    Application.SynchronizationContext.Post(_ =>
                    {
                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        builder.SetTitle("Warning!");
                        builder.SetCancelable(false);
                        builder.SetMessage("Could not get data. Please check your Internet connection and try again. If it persists, get in touch.");
                        builder.SetPositiveButton("Try again", (sender, s) =>
                        {
                            asyncGetPersonagemPropriedades();
                        });
                        builder.SetNegativeButton("Cancel", (sender, x) =>
                        {
                            Finish();
                        });
                        Dialog dialog = builder.Show();
                    }, null);
                }
            });
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // A successful relogin, or any return from a screen opened with code 2, starts a new
            // fetch. A relogin that did not end Ok closes this screen, and other request codes are
            // ignored.
            if ((requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) || requestCode == 2)
            {
                asyncGetPersonagemPropriedades();
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // The user is stored as JSON under "savedUsuario", the key OnCreate reads back when
            // the activity is recreated.
            if (usuario != null)
            {
                string usuarioJson = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }

        /// <summary>
        /// Starts as true, so the first load shows in-use properties. The in-use and not-in-use
        /// handlers flip it before fetching again.
        /// </summary>
        private bool propertiesInUse = true;
    }
}
