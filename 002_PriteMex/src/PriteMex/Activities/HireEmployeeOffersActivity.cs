/*
 * Fetches the employee offers open to the player's company and shows them in a vertical list, with
 * a horizontal row of filters built from the offers' distinct cargo values. The fetch runs on a
 * worker thread and posts its results to the main thread. The first success builds both adapters
 * and their click handlers, and later successes only reapply the current filter. Picking a filter
 * rewrites items, the list the offers adapter shows, and tapping a card passes that offer as JSON
 * to HireEmployeeConfirmActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "HireEmployeeOffersActivity")]
    public class HireEmployeeOffersActivity : Activity
    {
        private LoginHelper loginHelper;
        private Usuario usuario;
        private ProgressBar loader;
        private RecyclerView filterList;
        private RecyclerView recyclerView;
        private EmployeesOffersAdapter adapter;
        /// <summary>
        /// funcionarios holds every offer from the last fetch, while items is the subset currently
        /// displayed; card positions index into items.
        /// </summary>
        private List<OfertaFuncionario> funcionarios;
        private List<OfertaFuncionario> items;
        /// <summary>
        /// The active filter: id_filtro 0 means "All", and any other value is a cargo id.
        /// </summary>
        private Filtro selected;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_hire_employee_offers);

            this.loginHelper = new LoginHelper(this);

            if (savedInstanceState != null)
            {
                var savedUsuarioJson = savedInstanceState.GetString("savedUsuario");

                if (savedUsuarioJson != null)
                {
                    this.loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson), save: true);
                }
            }

            this.usuario = this.loginHelper.GetUsuario();

            // The fetch below reads usuario.empresa, so without a user the screen hands over to
            // MainActivity instead.
            if (this.usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            this.loader = FindViewById<ProgressBar>(Resource.Id.loader);
            this.filterList = FindViewById<RecyclerView>(Resource.Id.filterList);
            this.recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            closeBtn.Click += (e, i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                this.Finish();
            };

            this.asyncSearchOfertasFuncionarios();
        }

        /// <summary>
        /// Loads offers for the user's company. The API result is awaited by blocking inside
        /// Task.Run so the main thread stays free. The method is async void, so its outcome is only
        /// visible through the UI actions it posts.
        /// </summary>
        public async void asyncSearchOfertasFuncionarios()
        {
            await Task.Run(() =>
            {
                GameApi api = new GameApi();
                string response = api.SearchOfertasFuncionarios(this.usuario, this.loginHelper, this.usuario.empresa.id_empresa).Result;

                // A reply that arrives after the screen began finishing is ignored.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // The response is read as a retorno code and a list of offers.
                        var definition = new { retorno = "", ofertas = new List<OfertaFuncionario>() };
                        var ofertaResponse = JsonConvert.DeserializeAnonymousType(response, definition);

                        switch (ofertaResponse.retorno)
                        {
                            case "unauthorized":
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    this.loginHelper.ClearUsuario();
                                    this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                                }, null);
                                break;
                            case "ok":
                                Application.SynchronizationContext.Post(_ =>
                                {
                                    this.loader.Visibility = ViewStates.Gone;
                                    this.funcionarios = ofertaResponse.ofertas;

                                    // The adapter is null only before the first successful fetch,
                                    // so filters, layout managers and handlers are set up once,
                                    // and any later success only refreshes the data.
                                    if (this.adapter == null)
                                    {
                                        var filters = new List<Filtro>();
                                        this.selected = new Filtro() { id_filtro = 0, dfiltro = "All" };
                                        filters.Add(this.selected);

                                        // Adds one filter per distinct cargo id after "All", in
                                        // order of first appearance. For example, offers with
                                        // cargo ids 3, 5, 3 give All, 3, 5.
                                        ofertaResponse.ofertas.ForEach(x =>
                                        {
                                            if (!filters.Any(y => x.cargo.id_cargo == y.id_filtro))
                                            {
                                                filters.Add(new Filtro() { id_filtro = x.cargo.id_cargo, dfiltro = x.cargo.dcargo });
                                            }
                                        });

                                        var filtersListAdapter = new FilterListAdapter(this, filters, this.selected);
                                        filtersListAdapter.ItemClick += (object s, int pos) =>
                                        {
                                            this.selected = filters[pos];
                                            filtersListAdapter.UpdateSelected(this.selected);
                                            filtersListAdapter.NotifyDataSetChanged();

                                            // Scrolls to the chip before the picked one so its
                                            // left neighbour stays visible. Position 0 has no
                                            // neighbour and stays at 0.
                                            var scrollPos = pos - 1 > -1 ? pos - 1 : pos;
                                            this.filterList.SmoothScrollToPosition(scrollPos);

                                            this.items = new List<OfertaFuncionario>();
                                            // A positive id keeps only offers of that cargo; "All"
                                            // shows the whole list from the last fetch.
                                            if (this.selected.id_filtro > 0)
                                            {
                                                this.items = this.funcionarios.Where(x => x.cargo.id_cargo == this.selected.id_filtro).ToList();
                                            }
                                            else
                                            {
                                                this.items = this.funcionarios;
                                            }

                                            this.adapter.UpdateItems(this.items);
                                            this.adapter.NotifyDataSetChanged();
                                        };

                                        this.filterList.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
                                        this.filterList.SetAdapter(filtersListAdapter);

                                        this.items = this.funcionarios;
                                        this.adapter = new EmployeesOffersAdapter(this, this.items);

                                        this.adapter.OnBackBtnClick += () =>
                                        {
                                            this.Finish();
                                        };

                                        this.adapter.OnCardClick += (int postion) =>
                                        {
                                            // Reads the items field at click time, so the position
                                            // matches the filtered list the adapter shows rather
                                            // than the full list.
                                            OfertaFuncionario oferta = items[postion];
                                            Intent intent = new Intent(this, typeof(HireEmployeeConfirmActivity));
                                            intent.PutExtra("offerJson", JsonConvert.SerializeObject(oferta));
                                            this.StartActivity(intent);
                                        };


                                        this.recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                        this.recyclerView.SetAdapter(this.adapter);
                                    }
                                    else
                                    {
                                        // Later successes reuse the existing filter chips, so a
                                        // cargo missing from the first result gets no chip. The
                                        // selected filter is still applied to the new offers.
                                        if (this.selected.id_filtro > 0)
                                        {
                                            this.items = this.funcionarios.Where(x => x.cargo.id_cargo == this.selected.id_filtro).ToList();
                                        }
                                        else
                                        {
                                            this.items = this.funcionarios;
                                        }

                                        this.adapter.UpdateItems(this.items);
                                        this.adapter.NotifyDataSetChanged();
                                    }
                                }, null);
                                break;
                            default:
                                throw new Exception($"Invalid return: {ofertaResponse.retorno}");
                        }
                    }
                    catch (Exception)
                    {
                        // Parse errors and unknown codes show a non-cancelable dialog. Try Again
                        // reruns the whole fetch, and Cancel finishes the screen.
                        Application.SynchronizationContext.Post(_ =>
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try Again", delegate (object sender, DialogClickEventArgs a)
                            {
                                asyncSearchOfertasFuncionarios();
                            });
                            builder.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs a)
                            {
                                this.Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Keeps the user as JSON under "savedUsuario" for OnCreate to restore.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (this.usuario != null)
            {
                var usuarioJson = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", usuarioJson);
            }
        }
    }
}
