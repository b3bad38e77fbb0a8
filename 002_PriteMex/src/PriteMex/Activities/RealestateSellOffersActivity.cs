/*
 * Lists a company's real-estate sell offers, with a filter bar of usable areas. OnCreate restores
 * or checks the login, then starts the fetch. asyncGetImobOfertasVenda downloads on a background
 * thread and hands each result to the UI thread. The first "ok" response creates the adapter, the
 * area filters and the handlers. Refetches after a returning screen reuse those objects and only
 * rebuild the shown list from the current filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Microcharts.Droid;
using Newtonsoft.Json;
using Android.Graphics;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace PriteMex.Activities
{
    [Activity(Label = "RealestateSellOffersActivity")]
    public class RealestateSellOffersActivity : Activity
    {
        // Shared Preferences
        LoginHelper loginHelper;
        // Globals
        Usuario usuario = null;
        /// <summary>
        /// Latest offers returned by the server; filtering always starts again from this full list.
        /// </summary>
        List<AtivoImobiliario> ofertas = null;
        /// <summary>
        /// Offers currently on screen; card positions refer to this list, so it is updated together
        /// with UpdateItems.
        /// </summary>
        List<AtivoImobiliario> items = null;
        /// <summary>
        /// Active area filter, kept between refetches; id_filtro 0 is the "All" choice.
        /// </summary>
        Filtro selected = null;
        // Layout
        ProgressBar loader;
        RecyclerView recyclerView;
        /// <summary>
        /// Stays null until the first "ok" response, which is what tells the load code to build or
        /// to refresh.
        /// </summary>
        RealestateSellOffersAdapter adapter;
        // Events
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(2131558646);
            // Shared Preferences - Login Helper
            loginHelper = new LoginHelper(this);
            // Restore GlobalVars from Bundle (savedInstaceState)
            if (savedInstanceState != null)
            {
                // Only present after OnSaveInstanceState ran. The saved user goes back into
                // LoginHelper so GetUsuario below finds it.
                string jsonUsuario = savedInstanceState.GetString("savedUsuario");
                if (jsonUsuario != null)
                {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(jsonUsuario), true);
                }
            }
            // Restore GlobalVars from LoginHelper (SharedPreferences)
            usuario = loginHelper.GetUsuario();
            if (usuario == null)
            {
                // No login saved = go back to menu
                StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                // Stops before the view setup, which would otherwise use usuario.empresa on a null
                // user.
                return;
            }
            // UI
            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);
            loader = FindViewById<ProgressBar>(Resource.Id.loader);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.itemList);
            // Events
            closeBtn.Click += (object e, EventArgs i) =>
            {
                closeBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                this.Finish();
            };
            // Request data
            asyncGetImobOfertasVenda(usuario.empresa.id_empresa);
        }
        /// <summary>
        /// async void, so callers cannot await it or see its errors. Task.Run holds the blocking
        /// .Result call off the UI thread. Each outcome is then posted to
        /// Application.SynchronizationContext, since view changes must run on the UI thread.
        /// </summary>
        public async void asyncGetImobOfertasVenda(int id_empresa)
        {
            await Task.Run(() =>
            {
                ImobApi imobApi = new ImobApi(new GameApi());
                string resultString = imobApi.GetImobOfertasVenda(usuario, loginHelper, id_empresa).Result;
                // Prevent crash when the user click back button right when the task started
                if (!this.IsFinishing)
                {
                    try
                    {
                        // Expected shape: a retorno string plus an ofertas array. Malformed JSON
                        // throws into the catch and shows the retry dialog.
                        var definition = new { retorno = "", ofertas = new List<AtivoImobiliario>() };
                        var response = JsonConvert.DeserializeAnonymousType(resultString, definition);
                        if (response.retorno == "unauthorized")
                        {
                            // In case of UNAUTHORIZED, clear login and go to main activity (login)
                            Application.SynchronizationContext.Post(prop =>
                            {
                                loginHelper.ClearUsuario();
                                // OnActivityResult uses this code: Ok from MainActivity reloads
                                // the offers, anything else finishes this screen.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(prop =>
                            {
                                // Hidden after each good response; OnActivityResult makes it
                                // visible again before a refetch.
                                loader.Visibility = ViewStates.Gone;

                                ofertas = response.ofertas;
                                if (adapter == null)
                                {
                                    selected = new Filtro() { id_filtro = 0, dfiltro = "All" };

                                    List<Filtro> filters = new List<Filtro>();
                                    filters.Add(selected);

                                    // Builds the area options from the offers: distinct values,
                                    // sorted ascending, each labelled with m². For example, offers
                                    // of 50, 75 and 50 m² give All, 50m², 75m². Each option's
                                    // id_filtro is the area value it matches.
                                    response.ofertas.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x =>
                                    {
                                        filters.Add(new Filtro() { id_filtro = x, dfiltro = $"{x}m²" });
                                    });

                                    items = ofertas;
                                    adapter = new RealestateSellOffersAdapter(this, response.ofertas, filters, selected);
                                    recyclerView.SetLayoutManager(new LinearLayoutManager(this));
                                    recyclerView.SetAdapter(adapter);
                                    adapter.OnCardClick += delegate (int pos)
                                    {
                                        // The adapter reports a position in the filtered list, so
                                        // the offer is taken from items. With 75m² selected, pos 0
                                        // is the first 75 m² offer.
                                        AtivoImobiliario selectedItem = items[pos];

                                        Intent intent = new Intent(this, typeof(RealestateBuildingDetailActivity));
                                        intent.PutExtra("buildingJson", JsonConvert.SerializeObject(selectedItem));
                                        // Opens the building detail screen with the offer as JSON.
                                        // Request code 2 is not checked later, so any Ok result
                                        // from that screen refetches the offers.
                                        StartActivityForResult(intent, 2);
                                    };
                                    adapter.OnFilterClick += delegate (int pos)
                                    {
                                        // filters is captured from the first load, so a position
                                        // here matches the options handed to the adapter.
                                        selected = filters[pos];

                                        items = new List<AtivoImobiliario>();
                                        // A positive id keeps only offers of exactly that area;
                                        // the "All" choice (id 0) restores the full list.
                                        if (selected.id_filtro > 0)
                                        {
                                            items = ofertas.Where(x => x.area_util_total == selected.id_filtro).ToList();
                                        }
                                        else
                                        {
                                            items = ofertas;
                                        }
                                        adapter.UpdateItems(items, selected);

                                        adapter.NotifyDataSetChanged();
                                    };
                                } else
                                {
                                    // On a refetch, the filters and handlers are not rebuilt; only
                                    // the kept selection is reapplied. An area missing from the
                                    // new offers leaves the list empty.
                                    if (selected.id_filtro > 0)
                                    {
                                        items = ofertas.Where(x => x.area_util_total == selected.id_filtro).ToList();
                                    }
                                    else
                                    {
                                        items = ofertas;
                                    }
                                    adapter.UpdateItems(items, selected);

                                    adapter.NotifyDataSetChanged();
                                }
                            }, null);
                        }
                        else
                        {
                            // An unexpected retorno is turned into an exception so the catch below
                            // shows the same dialog.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // Non-cancelable dialog on the UI thread. "Try again" starts a new fetch
                        // for the same company; "Cancel" closes the screen.
                        Application.SynchronizationContext.Post(prop =>
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // Try again
                                asyncGetImobOfertasVenda(id_empresa);
                            });
                            builder.SetNegativeButton("Cancel", (sender, e) =>
                            {
                                // Do nothing - go back to menu
                                this.Finish();
                            });
                            builder.Show();
                        }, null);
                    }
                }
            });
        }
        /// <summary>
        /// An Ok result from any child screen shows the loader and fetches the offers again with
        /// the stored user. A non-Ok result from the relogin request closes this screen; other
        /// non-Ok results do nothing.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                loader.Visibility = ViewStates.Visible;

                // Request data
                asyncGetImobOfertasVenda(usuario.empresa.id_empresa);
            } else if (requestCode == RequestActivityResults.RESULT_RELOGIN) // Double check login status
            {
                this.Finish();
            }
        }
        /// <summary>
        /// Only the user is saved, as JSON under savedUsuario, for OnCreate to restore. The offers
        /// are fetched again after recreation.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (usuario != null)
            {
                string jsonUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", jsonUsuario);
            }
        }
    }
}
