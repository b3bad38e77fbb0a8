/*
 * Loads the game's property offers from GameApi, shows them in a RecyclerView with two cascading
 * filter lists (area and region), and lets the player buy one offer with personal cash. OnCreate
 * restores or checks the logged-in user and starts the search. Both network methods run on a
 * background thread and post every UI and field change back through
 * Application.SynchronizationContext. The first successful load builds the adapter and wires its
 * events; later loads reuse it and reapply the current filters. A card click opens
 * PerformOperationFragment, whose confirmation starts the purchase; an "unauthorized" reply clears
 * the user and starts MainActivity for RESULT_RELOGIN, handled in OnActivityResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Adapters;
using PriteMex.Fragments;
using PriteMex.Models;
using Newtonsoft.Json;
using AndroidX.Fragment.App;
using Android.Content.PM;

namespace PriteMex.Activities
{
    [Activity(Label = "PropertiesSelBuildingActivity")]
    public class PropertiesSelBuildingActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;
        LinearLayout loaderLayout;
        RecyclerView recyclerView;
        CreateBusinessSelBuildingAdapter adapter;

        /// <summary>
        /// ofertas holds the full list from the last search, while items holds the currently
        /// filtered subset; card and region clicks index into items by adapter position, so items
        /// must be the same list, in the same order, that the adapter was last given.
        /// </summary>
        List<AtivoImobiliario> ofertas;
        List<AtivoImobiliario> items;

        /// <summary>
        /// The current filter choices. An id_filtro of 0 means "All"; for area entries id_filtro is
        /// the area value itself, while for region entries it is only a running number and matching
        /// is done on the dfiltro text.
        /// </summary>
        Filtro selectedArea;
        Filtro selectedRegion;

        /// <summary>
        /// Rebuilt by ResetFilters on every load or filter change; index 0 is always the "All"
        /// entry, and the adapter reports filter clicks as positions in these lists.
        /// </summary>
        List<Filtro> areaFilters;
        List<Filtro> regionFilters;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_SelProperties);
            loginHelper = new LoginHelper(this);
            // Restores the user saved by OnSaveInstanceState into loginHelper before reading it
            // back, so a recreated activity keeps the same user and state as before.
            if (savedInstanceState != null && savedInstanceState.GetString("savedUsuario") is string savedUsuario && savedUsuario != null)
            {
                loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario));
            }
            usuario = loginHelper.GetUsuario();
            // Without a user nothing below can work, so the activity hands over to MainActivity
            // and returns before any views are looked up or the search starts; Android then skips
            // OnStart for an activity finished inside OnCreate.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }
            loaderLayout = FindViewById<LinearLayout>(Resource.Id.loaderLayout);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            // Returns at once because the method is async void; the loader layout stays visible
            // until the posted result hides it.
            asyncSearchOfertasImoveis();

        }
        protected override void OnStart()
        {
            base.OnStart();
            // Fills the header from the user as it was when the activity started; purchases finish
            // the activity, so these values are not refreshed here after a buy.
            TextView rodadaTextView = FindViewById<TextView>(Resource.Id.rodadaTextView);
            TextView turnosTextView = FindViewById<TextView>(Resource.Id.turnosTextView);
            TextView dinheiroTextView = FindViewById<TextView>(Resource.Id.dinheiroTextView);
            TextView tituloTextView = FindViewById<TextView>(Resource.Id.tituloTextView);

            rodadaTextView.Text = usuario.rodada.ToString();
            turnosTextView.Text = usuario.personagem.turnos.ToString();
            dinheiroTextView.Text = MaskHelper.ToMoney(usuario.personagem.dinheiro, 99999, false, "$ ");
            tituloTextView.Text = "Personal $";
        }
        /// <summary>
        /// Replaces both filter lists with fresh lists holding only "All". With keepSelected true
        /// the current selections are kept as they are, even though they are no longer elements of
        /// the new lists; with false both point to the new "All" entries, which is the state used
        /// on first load.
        /// </summary>
        public void ResetFilters(bool keepSelected = false)
        {
            areaFilters = new List<Filtro>() {
               new Filtro() { id_filtro = 0, dfiltro = "All" }
            };
            regionFilters = new List<Filtro>() {
               new Filtro() { id_filtro = 0, dfiltro = "All" }
            };
            if (!keepSelected)
            {
                selectedArea = areaFilters[0];
                selectedRegion = regionFilters[0];
            }
        }
        /// <summary>
        /// Fetches offers and either builds the list UI (first call) or refreshes it. The blocking
        /// .Result waits on the background thread started by Task.Run, not on the UI thread.
        /// </summary>
        public async void asyncSearchOfertasImoveis()
        {
            await Task.Run(() =>
            {
                var api = new GameApi();
                string json = api.SearchOfertasImoveis(usuario, 0, 0, loginHelper, 1).Result;
                // Skips all parsing and UI work when the activity is already closing, so nothing
                // is posted to a finishing activity.
                if (IsFinishing)
                {
                    return;
                }
                try
                {
                    // The anonymous object only gives the shape for deserialization; fields absent
                    // from the JSON keep their defaults.
                    var response = JsonConvert.DeserializeAnonymousType(json, new { retorno = "", ofertas = new List<AtivoImobiliario>() });

                    if (response.retorno == "unauthorized")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            loginHelper.ClearUsuario();
                            StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                        return;
                    }
                    // Any reply other than "ok" or "unauthorized" is thrown into the catch below,
                    // the same path as malformed JSON, so the user gets the retry dialog.
                    if (response.retorno != "ok")
                    {
                        throw new Exception("Invalid return: " + response.retorno);
                    }

                    // All view and field updates happen inside this posted callback, on the UI
                    // thread, which keeps the click handlers and this code from touching ofertas,
                    // items or the filters concurrently.
                    Application.SynchronizationContext.Post(e =>
                    {
                        loaderLayout.Visibility = ViewStates.Gone;
                        ofertas = response.ofertas;
                        // A null adapter marks the first successful load; only then are the
                        // filters reset to "All" and the adapter events wired, so handlers are
                        // attached once.
                        if (adapter == null)
                        {
                            ResetFilters();
                            items = ofertas;
                            // Builds the area options from the distinct areas, sorted ascending,
                            // using the area as id_filtro. Example: areas 120, 80, 120 give All,
                            // 80m², 120m², with ids 0, 80 and 120.
                            items.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x => areaFilters.Add(new Filtro() { id_filtro = x, dfiltro = x + "m²" }));
                            int i = 1;
                            // Region options take only offers with id_regiao above 1, sorted by
                            // name and numbered from 1. Example: regions "North" and "East" give
                            // All(0), East(1), North(2); the numbers only mark "not All", and
                            // matching uses the name.
                            items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().OrderBy(x => x).ToList().ForEach(x => regionFilters.Add(new Filtro() { id_filtro = i++, dfiltro = x }));

                            // response.ofertas is the same list as ofertas and items at this
                            // point, so adapter positions line up with items.
                            adapter = new CreateBusinessSelBuildingAdapter(this, response.ofertas, areaFilters, selectedArea, regionFilters, selectedRegion);
                            adapter.OnBackBtnClick += () =>
                            {
                                Finish();
                            };
                            // The position refers to the filtered items list, so a card is mapped
                            // to the offer currently shown at that row. The offer's sale price and
                            // the player's current money are passed to the fragment.
                            adapter.OnCardClick += (postion) =>
                            {
                                var oferta = items[postion];
                                var fragment = new PerformOperationFragment(this, usuario, "Buy property", 1, oferta.vr_venda.Value, usuario.personagem.dinheiro, "Safe Box", "Personal", "Cash");
                                fragment.Show(SupportFragmentManager, "performOperation");
                                // Confirming closes the fragment, shows the loader again and
                                // starts the purchase for this offer's id.
                                fragment.OnConfirm += () =>
                                {
                                    fragment.Dismiss();
                                    loaderLayout.Visibility = ViewStates.Visible;
                                    asyncComprarPropriedadePersonagem(oferta.id_ativo);
                                };
                            };
                            // Opens the region detail screen, passing a Regiao built from the
                            // offer's region id and name as JSON under the "json" extra.
                            adapter.OnRegionClick += (pos) =>
                            {
                                var oferta = items[pos];
                                Intent intent = new Intent(this, typeof(RegionDetailActivity));
                                intent.PutExtra("json", JsonConvert.SerializeObject(new Regiao() { id_regiao = oferta.id_regiao, dregiao = oferta.dregiao }));
                                StartActivity(intent);
                            };
                            // Area filter click: starts again from the full ofertas and applies
                            // the area and region selections together. It then rebuilds both
                            // option lists from the filtered items, so each list offers only
                            // values that still have matches. Example: choosing 80m² with region
                            // All leaves only 80 m² offers, and the region list shrinks to the
                            // regions holding them.
                            adapter.OnFilterClick += (pos) =>
                            {
                                selectedArea = areaFilters[pos];
                                items = ofertas;
                                if (selectedArea.id_filtro > 0 && selectedRegion.id_filtro > 0)
                                {
                                    items = items.Where(x => x.area_util_total == selectedArea.id_filtro && x.dregiao == selectedRegion.dfiltro).ToList();
                                }
                                else if (selectedArea.id_filtro > 0)
                                {
                                    items = items.Where(x => x.area_util_total == selectedArea.id_filtro).ToList();
                                }
                                else if (selectedRegion.id_filtro > 0)
                                {
                                    items = items.Where(x => x.dregiao == selectedRegion.dfiltro).ToList();
                                }
                                // keepSelected keeps the just-chosen selections while the lists
                                // are rebuilt, so the adapter receives the selections together
                                // with lists that were derived from the filtered result.
                                ResetFilters(true);
                                items.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x => areaFilters.Add(new Filtro() { id_filtro = x, dfiltro = x + "m²" }));
                                int i = 1;
                                items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().OrderBy(x => x).ToList().ForEach(x => regionFilters.Add(new Filtro() { id_filtro = i++, dfiltro = x }));
                                adapter.UpdateItems(items, selectedArea, selectedRegion, areaFilters, regionFilters);
                                adapter.NotifyDataSetChanged();
                            };
                            // Region filter click: same steps as the area handler, with the
                            // position read from the current region list, whose numbering changes
                            // every time that list is rebuilt.
                            adapter.OnFilter2Click += (pos) =>
                            {
                                selectedRegion = regionFilters[pos];
                                items = ofertas;
                                if (selectedArea.id_filtro > 0 && selectedRegion.id_filtro > 0)
                                {
                                    items = items.Where(x => x.area_util_total == selectedArea.id_filtro && x.dregiao == selectedRegion.dfiltro).ToList();
                                }
                                else if (selectedArea.id_filtro > 0)
                                {
                                    items = items.Where(x => x.area_util_total == selectedArea.id_filtro).ToList();
                                }
                                else if (selectedRegion.id_filtro > 0)
                                {
                                    items = items.Where(x => x.dregiao == selectedRegion.dfiltro).ToList();
                                }
                                ResetFilters(true);
                                items.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x => areaFilters.Add(new Filtro() { id_filtro = x, dfiltro = x + "m²" }));
                                int i = 1;
                                items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().OrderBy(x => x).ToList().ForEach(x => regionFilters.Add(new Filtro() { id_filtro = i++, dfiltro = x }));
                                adapter.UpdateItems(items, selectedArea, selectedRegion, areaFilters, regionFilters);
                                adapter.NotifyDataSetChanged();
                            };

                            // Layout manager and adapter are attached once, on the first load.
                            recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                            recyclerView.SetAdapter(adapter);
                        }
                        else
                        {
                            // A later load, after a relogin or a retry, keeps the existing adapter
                            // and handlers and reapplies the current selections to the freshly
                            // fetched offers before rebuilding the option lists.
                            items = ofertas;
                            if (selectedArea.id_filtro > 0 && selectedRegion.id_filtro > 0)
                            {
                                items = items.Where(x => x.area_util_total == selectedArea.id_filtro && x.dregiao == selectedRegion.dfiltro).ToList();
                            }
                            else if (selectedArea.id_filtro > 0)
                            {
                                items = items.Where(x => x.area_util_total == selectedArea.id_filtro).ToList();
                            }
                            else if (selectedRegion.id_filtro > 0)
                            {
                                items = items.Where(x => x.dregiao == selectedRegion.dfiltro).ToList();
                            }
                            ResetFilters(true);
                            items.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x => areaFilters.Add(new Filtro() { id_filtro = x, dfiltro = x + "m²" }));
                            int i = 1;
                            items.Where(x => x.id_regiao > 1).Select(x => x.dregiao).Distinct().OrderBy(x => x).ToList().ForEach(x => regionFilters.Add(new Filtro() { id_filtro = i++, dfiltro = x }));
                            adapter.UpdateItems(items, selectedArea, selectedRegion, areaFilters, regionFilters);
                            adapter.NotifyDataSetChanged();
                        }
                    }, null);
                }
                catch (System.Exception e)
                {
                    // Network, parse and unexpected-reply failures all end here; "Try again"
                    // reruns the whole search and "Cancel" closes the activity.
                    Application.SynchronizationContext.Post(_ =>
                    {
                        Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
                        builder.SetTitle("Warning!");
                        builder.SetCancelable(false);
                        builder.SetMessage("Could not get data. Please check your Internet connection and try again. If it persists, get in touch.");
                        builder.SetPositiveButton("Try again", (sender, z) =>
                        {
                            asyncSearchOfertasImoveis();
                        });
                        builder.SetNegativeButton("Cancel", (sender, z) =>
                        {
                            Finish();
                        });
                        builder.Show();
                    }, null);
                }
            });
        }
        /// <summary>
        /// Buys the given offer. A successful reply carries the player's new turns and money, which
        /// replace the local values.
        /// </summary>
        public async void asyncComprarPropriedadePersonagem(int id_ativo)
        {
            await Task.Run(() =>
            {
                var api = new GameApi();
                string json = api.ComprarPropriedadePersonagem(usuario, loginHelper, id_ativo).Result;
                if (IsFinishing)
                {
                    return;
                }
                try
                {
                    // turnos and dinheiro default to 0 when the reply lacks them, which is the
                    // case for every reply other than "ok".
                    var response = JsonConvert.DeserializeAnonymousType(json, new { retorno = "", turnos = 0, dinheiro = 0.0 });

                    if (response.retorno == "unauthorized")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            loginHelper.ClearUsuario();
                            StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                        return;
                    }
                    // Each known refusal ("imovel-invalido", "dinheiro-insuficiente",
                    // "turno-insuficiente") shows a dialog whose only button ends the activity
                    // with Result.Canceled; there is no retry on these paths.
                    if (response.retorno == "imovel-invalido")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("The selected property is no longer available. Choose another property.");
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                SetResult(Result.Canceled);
                                Finish();
                            });
                            builder.Show();
                        }, null);
                        return;
                    }
                    if (response.retorno == "dinheiro-insuficiente")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("You don't have enough money.");
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                SetResult(Result.Canceled);
                                Finish();
                            });
                            builder.Show();
                        }, null);
                        return;
                    }
                    if (response.retorno == "turno-insuficiente")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("You don't have enough turns.");
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                SetResult(Result.Canceled);
                                Finish();
                            });
                            builder.Show();
                        }, null);
                        return;
                    }
                    // Any other reply goes to the catch, whose "Try again" repeats the purchase
                    // with the same id_ativo.
                    if (response.retorno != "ok")
                    {
                        throw new Exception("Invalid return: " + response.retorno);
                    }

                    Application.SynchronizationContext.Post(e =>
                    {
                        // Writes the server's turns and money into the user and stores it through
                        // loginHelper, so later reads of the user see the post-purchase state.
                        usuario.personagem.turnos = response.turnos;
                        usuario.personagem.dinheiro = response.dinheiro;
                        loginHelper.SetUsuario(usuario);
                        Toast.MakeText(this, "Operation performed successfully!", ToastLength.Short).Show();
                        // Result.Ok tells the calling activity that a purchase went through before
                        // this screen closes.
                        SetResult(Result.Ok);
                        Finish();
                    }, null);
                }
                catch (System.Exception e)
                {
                    Application.SynchronizationContext.Post(_ =>
                    {
                        AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                        builder.SetTitle("Warning!");
                        builder.SetCancelable(false);
                        builder.SetMessage("Could not get data. Please check your Internet connection and try again. If it persists, get in touch.");
                        builder.SetPositiveButton("Try again", (sender, z) =>
                        {
                            asyncComprarPropriedadePersonagem(id_ativo);
                        });
                        builder.SetNegativeButton("Cancel", (sender, z) =>
                        {
                            Finish();
                        });
                        builder.Show();
                    }, null);
                }
            });
        }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // A successful relogin reloads the offers, taking the refresh branch if the adapter
            // already exists; a relogin that fails or is cancelled closes this screen. Other
            // request codes are ignored.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncSearchOfertasImoveis();
                return;
            }
            if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
            return;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Save the current state of variables to the outState bundle
            base.OnSaveInstanceState(outState);
            // The user is written as JSON under "savedUsuario", the key OnCreate reads back when
            // the activity is recreated.
            if (usuario != null)
            {
                outState.PutString("savedUsuario", JsonConvert.SerializeObject(usuario));
            }
        }
    }
}
