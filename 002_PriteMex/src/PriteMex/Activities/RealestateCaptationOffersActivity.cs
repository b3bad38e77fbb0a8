/*
 * Lists captation real-estate offers for the company of the signed-in user, with a row of filter
 * buttons by residence type. OnCreate gets the user, restoring it from saved state when present.
 * If there is no user it opens MainActivity; otherwise it requests the offers.
 * asyncGetImobOfertasCaptacao does the request and JSON parsing on a background thread and posts
 * every view update to the main thread. The first good response builds the adapter and filters,
 * and each later one refreshes the list under the current filter. Returning from login or from the
 * detail screen triggers a fresh request.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PriteMex.Adapters;
using PriteMex.Api;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriteMex.Activities
{
    [Activity(Label = "RealestateCaptationOffersActivity")]
    public class RealestateCaptationOffersActivity : Activity
    {
        LoginHelper loginHelper;
        Usuario usuario;

        ProgressBar loader;
        RecyclerView recyclerView;
        RealestateCaptationOffersAdapter adapter;
        /// <summary>
        /// Offers from the most recent successful response, replaced on each reload.
        /// </summary>
        List<ResidenciaImobiliaria> ofertas;
        /// <summary>
        /// List currently shown by the adapter, either ofertas itself or a filtered copy. Tapped
        /// card positions are looked up here.
        /// </summary>
        List<ResidenciaImobiliaria> items;
        /// <summary>
        /// Current filter, where id_filtro 0 stands for all types. Kept across reloads so the
        /// refresh reapplies it.
        /// </summary>
        Filtro selected;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_realestate_captation_offers);



            //Get Usuario
            loginHelper = new LoginHelper(this);
            // On recreation, the user written by OnSaveInstanceState is handed back to loginHelper
            // so GetUsuario below finds it.
            if (savedInstanceState != null)
            {
                //Load Usuario
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }

            }

            //Get Usuario
            usuario = loginHelper.GetUsuario();
            // No user means no request can be made. The return prevents the dereference of
            // usuario.empresa further down.
            if (usuario == null)
            {
                StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }



            var closeBtn = FindViewById<ImageView>(Resource.Id.imgClose);
            loader = this.FindViewById<ProgressBar>(Resource.Id.loader);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            closeBtn.Click += delegate (object e, EventArgs i)
            {
                closeBtn.StartAnimation(new AlphaAnimation(1, (float)0.8));
                Finish();
            };

            //Request Offers
            this.asyncGetImobOfertasCaptacao(usuario.empresa.id_empresa);

        }

        /// <summary>
        /// Not awaited by its callers. The request runs inside Task.Run, so .Result blocks a pool
        /// thread rather than the UI thread. Every view touch goes through
        /// Application.SynchronizationContext.Post to reach the main thread.
        /// </summary>
        public async void asyncGetImobOfertasCaptacao(int id_empresa)
        {
            await Task.Run(() =>
            {
                ImobApi imobApi = new ImobApi(new GameApi());
                string result = imobApi.GetImobOfertasCaptacao(usuario, loginHelper, id_empresa).Result;

                // A response arriving after the activity began finishing is ignored.
                if (!IsFinishing)
                {
                    try
                    {
                        // Shape passed to DeserializeAnonymousType: only retorno and ofertas are
                        // taken from the JSON, and retorno selects the branch.
                        var definition = new { retorno = "", ofertas = new List<ResidenciaImobiliaria>() };
                        var response = JsonConvert.DeserializeAnonymousType(result, definition);

                        // Clears the user and opens login for a result. OnActivityResult reloads
                        // if login succeeded and finishes if it did not.
                        if (response.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post((e) =>
                            {
                                loginHelper.ClearUsuario();
                                this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post((e) =>
                            {
                                loader.Visibility = ViewStates.Gone;

                                //Populate remote data
                                this.ofertas = response.ofertas;

                                // First successful load creates the adapter, filters and click
                                // handlers. Reloads skip to the else branch and reuse them.
                                if (this.adapter == null)
                                {
                                    this.selected = new Filtro()
                                    {
                                        id_filtro = 0,
                                        dfiltro = "All"
                                    };

                                    var filters = new List<Filtro>();
                                    filters.Add(this.selected);
                                    // Builds one filter per distinct "id-description" key, sorted
                                    // as strings, then split back into id and label after the All
                                    // entry. Example: offers of types 3 Land, 1 Flat and 3 Land
                                    // give keys "1-Flat" and "3-Land", so the filters are All(0),
                                    // Flat(1) and Land(3).
                                    response.ofertas.Select(x => x.id_tipo_residencia.ToString() + "-" + x.dtipo_residencia)
                                                    .Distinct()
                                                    .OrderBy(x => x)
                                                    .ToList()
                                                    .ForEach(x => {
                                                        var y = x.Split("-");
                                                        filters.Add(new Filtro() { id_filtro = int.Parse(y[0]), dfiltro = y[1] });
                                                    });


                                    // Unfiltered at start, matching the initial All selection.
                                    this.items = this.ofertas;

                                    this.adapter = new RealestateCaptationOffersAdapter(this, response.ofertas, filters, this.selected);
                                    recyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
                                    recyclerView.SetAdapter(this.adapter);

                                    // pos is looked up in items, the list last given to the
                                    // adapter. The chosen offer is serialized into "buildingJson"
                                    // and the detail screen starts with request code 2, which
                                    // makes OnActivityResult reload on return.
                                    this.adapter.OnCardClick += pos =>
                                    {

                                        var item = this.items[pos];
                                        var intent = new Intent(this, typeof(RealestateCaptationDetailActivity));
                                        
                                        intent.PutExtra("buildingJson", JsonConvert.SerializeObject(item));
                                        this.StartActivityForResult(intent, 2);
                                    };

                                    // pos indexes filters, where position 0 is All. A positive id
                                    // keeps offers with that id_tipo_residencia, and 0 shows
                                    // ofertas unfiltered.
                                    this.adapter.OnFilterClick += pos =>
                                    {

                                        this.selected = filters[pos];
                                        this.items = new List<ResidenciaImobiliaria>();

                                        if (this.selected.id_filtro > 0)
                                        {
                                            this.items = this.ofertas.Where(x => x.id_tipo_residencia == this.selected.id_filtro).ToList();
                                        }
                                        else
                                        {
                                            this.items = this.ofertas;
                                        }

                                        // The adapter takes the list and selection, and
                                        // NotifyDataSetChanged rebinds all rows.
                                        adapter.UpdateItems(this.items, this.selected);
                                        adapter.NotifyDataSetChanged();
                                    };



                                }
                                else
                                {
                                    // Reload path: the filter buttons stay as first built, and the
                                    // kept selection is applied to the new offers.
                                    if (this.selected.id_filtro > 0)
                                    {
                                        this.items = this.ofertas.Where(x => x.id_tipo_residencia == this.selected.id_filtro).ToList();
                                    }
                                    else
                                    {
                                        this.items = this.ofertas;
                                    }

                                    adapter.UpdateItems(this.items, this.selected);
                                    adapter.NotifyDataSetChanged();
                                }

                            }, null);
                        }
                        else
                        {
                            // Unknown retorno values are thrown into the catch below, so they get
                            // the same retry dialog as a parse error.
                            throw new Exception("Retorno inválido: " + response.retorno);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Not cancelable: the user must choose Try Again, which repeats the
                        // request for the same company, or Cancel, which finishes the activity.
                        Android.App.Application.SynchronizationContext.Post((e) =>
                        {
                            AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                            dialog.SetTitle("Warning!");
                            dialog.SetCancelable(false);
                            dialog.SetMessage("Unable to get data. Please, verify your connection and try again. If persists, contact us.");
                            dialog.SetPositiveButton("Try Again", (sender, e) =>
                            {
                                this.asyncGetImobOfertasCaptacao(id_empresa);
                            });
                            dialog.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                this.Finish();
                            });
                            dialog.Show();

                        }, null);

                    }
                }
            });
        }

        /// <summary>
        /// A login result of RESULT_OK (-1) or any return from request code 2 shows the loader and
        /// reloads. An unsuccessful login ends this activity.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if ((requestCode == RequestActivityResults.RESULT_RELOGIN && (int)resultCode == -1) || requestCode == 2)
            {
                loader.Visibility = ViewStates.Visible;
                this.asyncGetImobOfertasCaptacao(usuario.empresa.id_empresa);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                Finish();
            }
        }

        /// <summary>
        /// Persists the user as JSON under "savedUsuario" so OnCreate can restore it.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            //Save Usuario
            if (this.usuario != null)
            {
                string savedUsuario = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", savedUsuario);
            }

        }

    }
}
