/*
 * Shows the real-estate offers list for the logged-in user's company and keeps it current by
 * polling the server. OnCreate restores or loads the user, wires the close and pull-to-refresh
 * handlers and requests data. OnResume creates the cancellation source that every fetch checks;
 * OnPause cancels it and clears it, which stops polling. Each successful fetch builds the adapter
 * once, or re-applies the current area and region filters to the new data, then schedules the next
 * fetch three seconds later. The Market and Properties buttons and returning child activities
 * clear the adapter so the list is rebuilt from scratch.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PriteMex.Activities
{
    [Activity(Label = "RealestateBuyOffersActivity")]
    public class RealestateBuyOffersActivity : Activity
    {
        LoginHelper loginHelper;
        Usuario usuario;
        ProgressBar loader;
        SwipeRefreshLayout refresher;
        RecyclerView recyclerView;
        RealestateBuyOffersAdapter adapter;
        /// <summary>
        /// Token source for the current polling loop. A fetch only continues while this field still
        /// holds the same instance it started with, so replacing or clearing it ends that loop.
        /// </summary>
        CancellationTokenSource cts;
        /// <summary>
        /// Full offer list from the most recent successful response, before any filtering.
        /// </summary>
        List<AtivoImobiliarioLeilao> leiloes;
        /// <summary>
        /// Filtered view of leiloes that the adapter shows. Card click positions index into this
        /// list.
        /// </summary>
        List<AtivoImobiliarioLeilao> items;

        /// <summary>
        /// Current filter choices. An id_filtro of 0 means "All" and turns that filter off.
        /// </summary>
        Filtro selectedArea;
        Filtro selectedRegion;
        /// <summary>
        /// Options offered in the filter pickers. Index 0 is always the "All" entry and the rest
        /// are rebuilt from the filtered items.
        /// </summary>
        List<Filtro> areaFilters;
        List<Filtro> regionFilters;
        /// <summary>
        /// List mode sent to the API and the adapter: the Market button sets 0 and the Properties
        /// button sets 1. It also picks which activity a card opens.
        /// </summary>
        int propriedadesPersonagem = 0;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_realestatebuyoffers);

            loginHelper = new LoginHelper(this);

            // Instance state was saved
            if (savedInstanceState != null)
            {
                // Restores the user written by OnSaveInstanceState when the process was recreated,
                // so GetUsuario below can still find it.
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    Usuario usuario = JsonConvert.DeserializeObject<Usuario>(savedUsuario);
                    loginHelper.SetUsuario(usuario, true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // With no logged-in user, the activity sends control to MainActivity and closes before
            // any view that depends on usuario is touched.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            var closeBtn = FindViewById<ImageView>(Resource.Id.close_btn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            // FlataTopBar -> Close button handler.
            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));

                Finish();
            };

            // Pull to Refresh handler
            refresher.Refresh += delegate
            {
                asyncGetImobOfertasCompra(usuario.empresa.id_empresa);
            };

            asyncGetImobOfertasCompra(usuario.empresa.id_empresa);
        }

        /// <summary>
        /// A fresh token source is created on every resume, because OnPause cancels and nulls the
        /// previous one.
        /// </summary>
        protected override void OnResume()
        {
            cts = new CancellationTokenSource();
            asyncGetImobOfertasCompra(usuario.empresa.id_empresa);
            base.OnResume();
        }

        protected override void OnPause()
        {
            // Cancelling ends a pending three-second poll delay. Nulling the field makes any fetch
            // still in flight fail its identity check, so it posts nothing to the UI.
            cts.Cancel();
            cts = null;
            base.OnPause();
        }

        protected override void OnStart()
        {
            base.OnStart();

            var turnText = FindViewById<TextView>(Resource.Id.turn);
            var turnsText = FindViewById<TextView>(Resource.Id.turns);
            var moneyText = FindViewById<TextView>(Resource.Id.money);
            var moneyTitleText = FindViewById<TextView>(Resource.Id.moneyTitle);

            // Fills the top bar from the cached user object, so the values stay as they were when
            // the activity started, even across data refreshes.
            turnText.Text = usuario.rodada.ToString();
            turnsText.Text = usuario.personagem.turnos.ToString();
            moneyText.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            moneyTitleText.Text = "Business $";
        }

        /// <summary>
        /// Rebuilds both option lists with only the "All" entry. With keepSelected true, the
        /// current selections are kept even though they are not instances from the new lists.
        /// Filtering compares only their id and name, so this still works.
        /// </summary>
        public void ResetFilters(bool keepSelected = false)
        {
            areaFilters = new List<Filtro>();
            areaFilters.Add(new Filtro
            {
                id_filtro = 0,
                dfiltro = "All"
            });
            regionFilters = new List<Filtro>();
            regionFilters.Add(new Filtro
            {
                id_filtro = 0,
                dfiltro = "All"
            });

            if (!keepSelected)
            {
                selectedArea = areaFilters[0];
                selectedRegion = regionFilters[0];
            }
        }

        /// <summary>
        /// Fetches offers in the background, then updates the list on the UI thread. On success it
        /// calls itself with delay true, which forms a polling loop that repeats every three
        /// seconds for as long as cts stays the same instance.
        /// </summary>
        public async void asyncGetImobOfertasCompra(int id_empresa, bool delay = false)
        {
            // Captures the loop's token source before waiting. A Market or Properties click, or
            // OnPause, replaces or clears cts, and the checks below then stop this loop.
            var localCts = cts;
            if (delay && cts != null)
            {
                // The empty continuation absorbs the cancellation that OnPause causes, so the
                // identity check below decides whether to continue instead of an exception.
                await Task.Delay(3000, cts.Token)
                    .ContinueWith(tsk => {
                    });

            }

            if (localCts != null && cts == localCts && !IsFinishing)
            {
                await Task.Run(() =>
                {
                    var api = new ImobApi(new GameApi());
                    // Blocks the worker thread until the API call completes. The raw JSON is
                    // expected to carry a status string and an offer list.
                    var raw = api.GetImobOfertasCompra(cts, usuario, loginHelper, id_empresa, propriedadesPersonagem).Result;

                    // Checked again after the network call, because the activity may have paused,
                    // switched mode or finished while the call was running.
                    if (localCts != null && cts == localCts && !IsFinishing)
                    {
                        try
                        {
                            var definition = new { retorno = "", leiloes = new List<AtivoImobiliarioLeilao>() };
                            var response = JsonConvert.DeserializeAnonymousType(raw, definition);

                            // An unauthorized status clears the stored user and opens login for a
                            // result. OnActivityResult then refetches on success or closes this
                            // activity otherwise.
                            if (response.retorno == "unauthorized")
                            {
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    loginHelper.ClearUsuario();
                                    StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                                }, null);
                                return;
                            }
                            else if (response.retorno == "canceled")
                            {
                                // A canceled status returns without touching the UI and without
                                // scheduling another poll.
                                return;
                            }
                            else if (response.retorno != "ok")
                            {
                                // Any other status except "ok" goes to the catch below and shows
                                // the retry dialog.
                                throw new Exception("Invalid return: " + response.retorno);
                            }

                            Application.SynchronizationContext.Post(_ => {
                                refresher.Refreshing = false;
                                leiloes = response.leiloes;

                                // No adapter means a first load or a forced rebuild. Both filters
                                // go back to "All" and all offers are shown.
                                if (adapter == null)
                                {
                                    loader.Visibility = ViewStates.Gone;
                                    recyclerView.Visibility = ViewStates.Visible;

                                    ResetFilters();

                                    items = leiloes;

                                    // Area filters
                                    var areas = (from x in items select x.area_util_total).Distinct().OrderBy(x => x);
                                    areas.ToList().ForEach(x => areaFilters.Add(new Filtro() { id_filtro = x, dfiltro = x + "m²" }));

                                    // Region filters
                                    var regioes = (from x in items where x.id_regiao > 1 select x.dregiao).Distinct().OrderBy(x => x);
                                    int i = 1;
                                    regioes.ToList().ForEach(x => regionFilters.Add(new Filtro() { id_filtro = i++, dfiltro = x }));

                                    adapter = new RealestateBuyOffersAdapter(this, response.leiloes, areaFilters, selectedArea, regionFilters, selectedRegion, propriedadesPersonagem);
                                    adapter.OnCardClick += delegate (int pos)
                                    {
                                        // Looks up the filtered list, so the position must match
                                        // the adapter's current items.
                                        AtivoImobiliarioLeilao leilao = items[pos];

                                        Intent intent = propriedadesPersonagem == 0 ? new Intent(this, typeof(RealestateAuctionActivity))
                                                        : new Intent(this, typeof(RealestateBuyPropertyActivity));

                                        intent.PutExtra("json", JsonConvert.SerializeObject(leilao));
                                        // RESULT_REFRESH makes OnActivityResult rebuild the list
                                        // when the child activity returns Ok.
                                        StartActivityForResult(intent, RequestActivityResults.RESULT_REFRESH);
                                    };

                                    adapter.OnMarketBtnClick += delegate { // Click "Market" button
                                        // Switching mode swaps in a new token source so the
                                        // running poll stops. Clearing the adapter makes the next
                                        // fetch take the full rebuild branch with the filters
                                        // reset.
                                        propriedadesPersonagem = 0;
                                        cts.Cancel();
                                        cts = new CancellationTokenSource();
                                        adapter = null;
                                        loader.Visibility = ViewStates.Visible;
                                        recyclerView.Visibility = ViewStates.Gone;
                                        asyncGetImobOfertasCompra(id_empresa);
                                    };

                                    adapter.OnPropertiesBtnClick += delegate { // Click "Properties" button
                                        propriedadesPersonagem = 1;
                                        cts.Cancel();
                                        cts = new CancellationTokenSource();
                                        adapter = null;
                                        loader.Visibility = ViewStates.Visible;
                                        recyclerView.Visibility = ViewStates.Gone;
                                        asyncGetImobOfertasCompra(id_empresa);
                                    };

                                    // Area picker handler. Both filters always apply together, and
                                    // each "All" choice (id 0) turns its filter off. The option
                                    // lists are then rebuilt from the filtered items, so each
                                    // picker offers only values that exist alongside the other
                                    // choice.
                                    adapter.OnFilterClick += delegate (int pos) {
                                        selectedArea = areaFilters[pos];

                                        items = leiloes;
                                        // For example, selecting area 80 with region "Norte" keeps
                                        // only 80m² offers whose region name is "Norte".
                                        if (selectedArea.id_filtro > 0 && selectedRegion.id_filtro > 0)
                                        {
                                            items = leiloes.Where(x => x.area_util_total == selectedArea.id_filtro && x.dregiao == selectedRegion.dfiltro).ToList();
                                        }
                                        else if (selectedArea.id_filtro > 0)
                                        {
                                            items = leiloes.Where(x => x.area_util_total == selectedArea.id_filtro).ToList();
                                        }
                                        else if (selectedRegion.id_filtro > 0)
                                        {
                                            items = leiloes.Where(x => x.dregiao == selectedRegion.dfiltro).ToList();
                                        }

                                        // Setup filters
                                        ResetFilters(true);

                                        // Area filters
                                        var areas = (from x in items select x.area_util_total).Distinct().OrderBy(x => x);
                                        areas.ToList().ForEach(x => areaFilters.Add(new Filtro() { id_filtro = x, dfiltro = x + "m²" }));

                                        // Region filters
                                        var regioes = (from x in items where x.id_regiao > 1 select x.dregiao).Distinct().OrderBy(x => x);
                                        int i = 1;
                                        regioes.ToList().ForEach(x => regionFilters.Add(new Filtro() { id_filtro = i++, dfiltro = x }));

                                        adapter.UpdateItems(items, selectedArea, selectedRegion, areaFilters, regionFilters, propriedadesPersonagem);
                                        adapter.NotifyDataSetChanged();
                                    };

                                    // Region picker handler. It uses the same steps as the area
                                    // handler, except that it updates selectedRegion.
                                    adapter.OnFilter2Click += delegate (int pos) {
                                        selectedRegion = regionFilters[pos];

                                        items = leiloes;
                                        if (selectedArea.id_filtro > 0 && selectedRegion.id_filtro > 0)
                                        {
                                            items = leiloes.Where(x => x.area_util_total == selectedArea.id_filtro && x.dregiao == selectedRegion.dfiltro).ToList();
                                        }
                                        else if (selectedArea.id_filtro > 0)
                                        {
                                            items = leiloes.Where(x => x.area_util_total == selectedArea.id_filtro).ToList();
                                        }
                                        else if (selectedRegion.id_filtro > 0)
                                        {
                                            items = leiloes.Where(x => x.dregiao == selectedRegion.dfiltro).ToList();
                                        }

                                        // Setup filters
                                        ResetFilters(true);

                                        // Area filters
                                        var areas = (from x in items select x.area_util_total).Distinct().OrderBy(x => x);
                                        areas.ToList().ForEach(x => areaFilters.Add(new Filtro() { id_filtro = x, dfiltro = x + "m²" }));

                                        // Region filters
                                        var regioes = (from x in items where x.id_regiao > 1 select x.dregiao).Distinct().OrderBy(x => x);
                                        int i = 1;
                                        regioes.ToList().ForEach(x => regionFilters.Add(new Filtro() { id_filtro = i++, dfiltro = x }));

                                        adapter.UpdateItems(items, selectedArea, selectedRegion, areaFilters, regionFilters, propriedadesPersonagem);
                                        adapter.NotifyDataSetChanged();
                                    };

                                    recyclerView.SetLayoutManager(new LinearLayoutManagerWrapper(this, LinearLayoutManager.Vertical, false));
                                    recyclerView.SetAdapter(adapter);
                                }
                                else
                                {
                                    // Save the size for the later (optimized) NotifyItemRangeChanged
                                    int itemCount = items.Count;

                                    items = leiloes;

                                    if (selectedArea.id_filtro > 0 && selectedRegion.id_filtro > 0)
                                    {
                                        items = leiloes.Where(x => x.area_util_total == selectedArea.id_filtro && x.dregiao == selectedRegion.dfiltro).ToList();
                                    }
                                    else if (selectedArea.id_filtro > 0)
                                    {
                                        items = leiloes.Where(x => x.area_util_total == selectedArea.id_filtro).ToList();
                                    }
                                    else if (selectedRegion.id_filtro > 0)
                                    {
                                        items = leiloes.Where(x => x.dregiao == selectedRegion.dfiltro).ToList();
                                    }

                                    // Setup filters
                                    ResetFilters(true);

                                    // Area filters
                                    var areas = (from x in items select x.area_util_total).Distinct().OrderBy(x => x);
                                    areas.ToList().ForEach(x => areaFilters.Add(new Filtro() { id_filtro = x, dfiltro = x + "m²" }));

                                    // Region filters
                                    var regioes = (from x in items where x.id_regiao > 1 select x.dregiao).Distinct().OrderBy(x => x);
                                    int i = 1;
                                    regioes.ToList().ForEach(x => regionFilters.Add(new Filtro() { id_filtro = i++, dfiltro = x }));

                                    int sizeAfter = items.Count;

                                    adapter.UpdateItems(items, selectedArea, selectedRegion, areaFilters, regionFilters, propriedadesPersonagem);

                                    // When the filtered count is unchanged, only a range is
                                    // redrawn, starting at adapter position 1 and covering
                                    // sizeAfter items. Any change in size redraws the whole list.
                                    if (sizeAfter == itemCount) {
                                        adapter.NotifyItemRangeChanged(1, sizeAfter);
                                    } else {
                                        // When the filters now match nothing, the selection goes
                                        // back to "All" for the next poll. The adapter has already
                                        // received the empty result and the old selection.
                                        if (sizeAfter == 0) {
                                            ResetFilters();
                                        }
                                        adapter.NotifyDataSetChanged();
                                    }
                                }

                                // Schedules the next poll. The delay and identity checks at the
                                // top of the method decide whether it actually runs.
                                asyncGetImobOfertasCompra(id_empresa, true);

                            }, null);
                        }
                        catch (Exception e)
                        {
                            // Parsing failures and unexpected statuses stop polling and show a
                            // blocking dialog. "Try again" restarts the loop with the current cts,
                            // and "Cancel" closes the activity.
                            Application.SynchronizationContext.Post(_ => {
                                var builder = new AlertDialog.Builder(this);
                                builder.SetTitle("Warning!");
                                builder.SetCancelable(false);
                                builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                                builder.SetPositiveButton("Try again", delegate (object sender, DialogClickEventArgs e)
                                {
                                    asyncGetImobOfertasCompra(id_empresa);
                                });
                                builder.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs e)
                                {
                                    Finish();
                                });
                                builder.Show();
                            }, null);
                        }
                    }
                }, cts.Token).ContinueWith(tsk => {
                });
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            // After a successful re-login, the activity fetches again and keeps the existing
            // adapter and filters.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncGetImobOfertasCompra(usuario.empresa.id_empresa);
                return;
            }

            // A child activity that returned Ok forces a full rebuild, with the loader shown and
            // the filters reset to "All".
            if (requestCode == RequestActivityResults.RESULT_REFRESH && resultCode == Result.Ok)
            {
                adapter = null;
                loader.Visibility = ViewStates.Visible;
                recyclerView.Visibility = ViewStates.Gone;
                asyncGetImobOfertasCompra(usuario.empresa.id_empresa);
                return;
            }

            // If login was not completed, this activity closes because it has no valid user.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
                return;
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Saves the user as JSON so OnCreate can restore the login after the activity is
            // recreated.
            if (usuario != null)
            {
                // Serialize the User instance with JsonConvert
                string jsonUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", jsonUsuario);
            }
        }
    }
}
