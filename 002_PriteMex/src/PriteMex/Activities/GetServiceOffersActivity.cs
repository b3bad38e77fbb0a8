/*
 * Shows the service offers available to the logged-in user's company as a list, with a horizontal
 * row of service-type filter chips above it. OnCreate restores the user from saved state if one is
 * there, sends the user to MainActivity when nobody is logged in, and then starts the fetch. The
 * fetch runs on a background thread, parses the JSON reply and posts all view work back to the
 * main thread. The first successful reply builds the filters and both adapters, and later replies
 * only reapply the current filter. An "unauthorized" reply starts a relogin whose result decides
 * between retrying and closing, and other failures open a retry dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;

namespace PriteMex.Activities
{
    [Activity(Label = "GetServiceOffersActivity")]
    public class GetServiceOffersActivity : AppCompatActivity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;

        RecyclerView filterList;
        private ListView servicesList;

        GetServiceOffersAdapter adapter;

        /// <summary>
        /// Holds the full, unfiltered list from the last successful reply, and every filter is
        /// recomputed from it.
        /// </summary>
        List<Servico> servicos;
        /// <summary>
        /// Holds the list the offers adapter currently shows. Card clicks index into it, so it must
        /// always be the same list that was last passed to the adapter, or a position would pick
        /// the wrong service.
        /// </summary>
        List<Servico> items;

        /// <summary>
        /// Holds the current filter, which is shared by the chip click handler and the refresh
        /// branch. A filter id of 0 is the "All" entry and means no filtering.
        /// </summary>
        Filtro selected;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_get_service_offers);

            loginHelper = new LoginHelper(this);

            // Check if we're recovering from a process kill
            if (savedInstanceState != null)
            {
                // Restore value of members from saved state
                string savedUsuario = savedInstanceState.GetString("savedUsuario");

                if (savedUsuario != null)
                {
                    // The restored user is handed to loginHelper before GetUsuario reads it back
                    // below, so a screen rebuilt after a process kill keeps its login.
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // With no user, the screen hands over to MainActivity and returns before any view
            // lookup or fetch, so nothing below runs against a null user.
            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.get_services_close);

            loader = FindViewById<ProgressBar>(Resource.Id.ofertas_servico_loader);

            filterList = FindViewById<RecyclerView>(Resource.Id.servicos_filter_recycler);

            servicesList = FindViewById<ListView>(Resource.Id.servicos_list);

            closeBtn.Click += (object sender, EventArgs e) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.80f));
                Finish();
            };

            asyncSearchOfertasServico(usuario.empresa.id_empresa);
        }

        public async void asyncSearchOfertasServico(int id_empresa)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                GameApi api = new GameApi();

                // Result blocks only this worker thread, not the UI thread, while the request
                // completes.
                var result = api.SearchOfertasServico(usuario, loginHelper, id_empresa).Result;

                // A reply that arrives after the screen started closing is dropped, so no list
                // update or dialog is posted to a finishing activity.
                if (!this.IsFinishing)
                {
                    try
                    {
                        // Serves only as a shape template that tells Json.NET which fields to read
                        // and their types.
                        var anonymousObject = new
                        {
                            retorno = "",
                            servicos = new List<Servico>(),
                            max_prazo = 0
                        };

                        var response = JsonConvert.DeserializeAnonymousType(result, anonymousObject);

                        if (response.retorno == "unauthorized")
                        {
                            // Clears the stored user and opens the login screen with
                            // RESULT_RELOGIN, and OnActivityResult picks up the outcome.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loginHelper.ClearUsuario();

                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            // Views may only be touched on the main thread, so all list and filter
                            // work is posted there.
                            Application.SynchronizationContext.Post(_ =>
                            {
                                loader.Visibility = ViewStates.Gone;

                                servicesList.DividerHeight = 0;

                                servicos = response.servicos;

                                // A null adapter marks the first successful load. Retries and
                                // post-relogin loads take the else branch, which keeps the chips
                                // built the first time.
                                if (adapter == null)
                                {
                                    List<Filtro> filters = new List<Filtro>();

                                    selected = new Filtro
                                    {
                                        id_filtro = 0,
                                        dfiltro = "All"
                                    };

                                    filters.Add(selected);

                                    // Adds one chip per distinct id_tipo_servico in order of first
                                    // appearance, labelled with the first service's dtipo_servico.
                                    // For example, type ids 3, 5, 3 give the chips All, 3, 5.
                                    response.servicos.ForEach(x =>
                                    {
                                        if (!filters.Any(y => x.id_tipo_servico == y.id_filtro))
                                        {
                                            filters.Add(new Filtro
                                            {
                                                id_filtro = x.id_tipo_servico,
                                                dfiltro = x.dtipo_servico
                                            });
                                        }
                                    });

                                    FilterListAdapter filtersListAdapter = new FilterListAdapter(this, filters, selected);

                                    filtersListAdapter.ItemClick += (object s, int pos) =>
                                    {
                                        selected = filters[pos];

                                        filtersListAdapter.UpdateSelected(selected);

                                        filtersListAdapter.NotifyDataSetChanged();

                                        // Scrolls to the chip just before the one tapped so the
                                        // selection isn't pinned to the edge. Position 4 scrolls
                                        // to 3, and position 0 stays at 0.
                                        int firstVisiblePosition = pos - 1 > -1 ? pos - 1 : pos;

                                        filterList.SmoothScrollToPosition(firstVisiblePosition);

                                        items = new List<Servico>();

                                        if (selected.id_filtro > 0)
                                        {
                                            items = servicos.Where(x => x.id_tipo_servico == selected.id_filtro).ToList();
                                        } else
                                        {
                                            // "All" reuses the full list itself rather than a
                                            // copy.
                                            items = servicos;
                                        }

                                        adapter.UpdateItems(items);

                                        adapter.NotifyDataSetChanged();
                                    };

                                    filterList.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));

                                    filterList.SetAdapter(filtersListAdapter);

                                    items = servicos;

                                    adapter = new GetServiceOffersAdapter(this, items, response.max_prazo);

                                    servicesList.Adapter = adapter;

                                    adapter.OnCardClickListener += (int pos) =>
                                    {
                                        // Reads the items field when the click happens, so the
                                        // position maps into whatever filtered list is showing at
                                        // that moment.
                                        Servico service = items[pos];

                                        // Service id 10 opens the loans offer screen without
                                        // extras. Every other service passes its JSON and the
                                        // reply's max_prazo to the confirm screen.
                                        if (service.id_servico == 10) // servico de emprestimo
                                        {
                                            Intent intent = new Intent(this, typeof(ServicesLoansOffersActivity));
                                            
                                            StartActivity(intent);
                                        }
                                        else
                                        {
                                            Intent intent = new Intent(this, typeof(GetServiceConfirmActivity));

                                            intent.PutExtra("serviceJson", JsonConvert.SerializeObject(service));

                                            intent.PutExtra("maxPrazo", response.max_prazo);

                                            StartActivity(intent);
                                        }
                                        
                                    };
                                }
                                else
                                {
                                    // Reapplies the current filter to the refreshed data. The
                                    // chips are not rebuilt, so a type that first appears in a
                                    // refresh gets no chip of its own and is only visible under
                                    // "All".
                                    if (selected.id_filtro > 0)
                                    {
                                        items = servicos.Where(x => x.id_tipo_servico == selected.id_filtro).ToList();
                                    }
                                    else
                                    {
                                        items = servicos;
                                    }

                                    adapter.UpdateItems(items);

                                    adapter.NotifyDataSetChanged();
                                }
                            }, null);
                        }
                        else
                        {
                            // An unexpected retorno is thrown so it reaches the same catch as
                            // parse failures and shows the retry dialog.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

                            builder.SetTitle("Warning!");

                            // Because the dialog can't be dismissed, the user must pick retry or
                            // cancel.
                            builder.SetCancelable(false);

                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");

                            builder.SetPositiveButton("Try Again", (sender, e) =>
                            {
                                // Retrying reruns the whole fetch, and on success it takes the
                                // refresh branch if the adapter already exists.
                                asyncSearchOfertasServico(id_empresa);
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

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // The user can be null when OnCreate redirected to login, and in that case nothing is
            // saved.
            if (usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(usuario);

                outState.PutString("savedUsuario", savedUsuario);
            }
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            // Only the relogin request is handled. A successful login refetches for the same
            // company, any other result closes this screen, and other request codes are ignored.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                asyncSearchOfertasServico(usuario.empresa.id_empresa);
            } else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }
    }
}
