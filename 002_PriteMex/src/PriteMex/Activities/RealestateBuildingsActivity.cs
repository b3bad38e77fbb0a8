/*
 * Shows a company's real-estate buildings as a list that can be filtered by usable area. OnCreate
 * restores the logged-in user, sends the user to MainActivity if there is none, and starts the
 * first load. asyncGetImobImoveis fetches JSON on a worker thread and posts every view change back
 * to the UI thread. The first successful load builds the adapter, the filter options and the click
 * handlers. Later loads, started from OnActivityResult, reuse them and only reapply the current
 * filter.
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
    [Activity(Label = "RealestateBuildingsActivity")]
    public class RealestateBuildingsActivity : Activity
    {
        // Shared Preferences
        LoginHelper loginHelper;
        // Globals
        Usuario usuario = null;
        /// <summary>
        /// Full list from the last successful response; every filter starts from this list.
        /// </summary>
        List<AtivoImobiliario> imoveis = null;
        /// <summary>
        /// List the adapter currently shows, either all of imoveis or a filtered copy. Card clicks
        /// index into it, so it must match what was last passed to the adapter.
        /// </summary>
        List<AtivoImobiliario> items = null;
        /// <summary>
        /// Current filter option, kept across reloads so a refresh reapplies it; id_filtro 0 is the
        /// "All" option.
        /// </summary>
        Filtro selected = null;
        // Layout
        ProgressBar loader;
        RecyclerView recyclerView;
        /// <summary>
        /// Null until the first "ok" response. This null check decides whether to build the filters
        /// and handlers or only refresh the list.
        /// </summary>
        RealestateBuildingsAdapter adapter;
        // Events
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(2131558627);
            // Shared Preferences - Login Helper
            loginHelper = new LoginHelper(this);
            // Restore GlobalVars from Bundle (savedInstaceState)
            if (savedInstanceState != null)
            {
                // Written by OnSaveInstanceState. When present, it is pushed into LoginHelper
                // before GetUsuario below reads it back.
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
                // Returning here keeps the code below from reading usuario.empresa on a null user.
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
            asyncGetImobImoveis(usuario.empresa.id_empresa);
        }
        /// <summary>
        /// Declared async void, so callers cannot await it or catch its exceptions. The request
        /// runs inside Task.Run and blocks there on .Result. One outcome (relogin, show data or
        /// error dialog) is then posted through Application.SynchronizationContext, because views
        /// may only be touched on the UI thread.
        /// </summary>
        public async void asyncGetImobImoveis(int id_empresa)
        {
            await Task.Run(() =>
            {
                ImobApi imobApi = new ImobApi(new GameApi());
                string resultString = imobApi.GetImobImoveis(usuario, loginHelper, id_empresa).Result;
                // Prevent crash when the user click back button right when the task started
                if (!this.IsFinishing)
                {
                    try
                    {
                        // Template for DeserializeAnonymousType: the JSON must have a retorno
                        // string and an imoveis array. A parse failure lands in the catch below
                        // and shows the retry dialog.
                        var definition = new { retorno = "", imoveis = new List<AtivoImobiliario>() };
                        var response = JsonConvert.DeserializeAnonymousType(resultString, definition);
                        if (response.retorno == "unauthorized")
                        {
                            // In case of UNAUTHORIZED, clear login and go to main activity (login)
                            Application.SynchronizationContext.Post(prop =>
                            {
                                loginHelper.ClearUsuario();
                                // OnActivityResult checks this request code. An Ok result from
                                // MainActivity reloads the list; any other result closes this
                                // screen.
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (response.retorno == "ok")
                        {
                            Application.SynchronizationContext.Post(prop =>
                            {
                                // Hidden on each successful load; OnActivityResult shows it again
                                // before refetching.
                                loader.Visibility = ViewStates.Gone;

                                imoveis = response.imoveis;
                                if (adapter == null)
                                {
                                    selected = new Filtro() { id_filtro = 0, dfiltro = "All" };

                                    List<Filtro> filters = new List<Filtro>();
                                    filters.Add(selected);

                                    // Adds one option per distinct area_util_total in ascending
                                    // order after "All". For example, areas 120, 80, 120 give All,
                                    // 80m², 120m². The area itself becomes id_filtro, which the
                                    // filter handler compares against.
                                    response.imoveis.Select(x => x.area_util_total).Distinct().OrderBy(x => x).ToList().ForEach(x =>
                                    {
                                        filters.Add(new Filtro() { id_filtro = x, dfiltro = $"{x}m²" });
                                    });

                                    items = imoveis;
                                    adapter = new RealestateBuildingsAdapter(this, response.imoveis, filters, selected);
                                    recyclerView.SetLayoutManager(new LinearLayoutManager(this));
                                    recyclerView.SetAdapter(adapter);
                                    adapter.OnCardClick += delegate (int pos)
                                    {
                                        // pos is a position in the list on screen, so it is read
                                        // from items, not imoveis. With 80m² selected, pos 0 is
                                        // the first 80 m² building.
                                        AtivoImobiliario selectedItem = items[pos];

                                        Intent intent = new Intent(this, typeof(RealestateBuildingDetailActivity));
                                        intent.PutExtra("buildingJson", JsonConvert.SerializeObject(selectedItem));
                                        // Request code 2 is not tested in OnActivityResult, so any
                                        // Ok result from the detail screen triggers a reload.
                                        StartActivityForResult(intent, 2);
                                    };
                                    adapter.OnFilterClick += delegate (int pos)
                                    {
                                        // filters is the list captured on the first load, so its
                                        // positions match the options the adapter was given.
                                        selected = filters[pos];

                                        items = new List<AtivoImobiliario>();
                                        // Only a positive id filters by area. The "All" option (id
                                        // 0) resets items to the full list.
                                        if (selected.id_filtro > 0)
                                        {
                                            items = imoveis.Where(x => x.area_util_total == selected.id_filtro).ToList();
                                        }
                                        else
                                        {
                                            items = imoveis;
                                        }
                                        adapter.UpdateItems(items, selected);

                                        adapter.NotifyDataSetChanged();
                                    };
                                }
                                else
                                {
                                    // Reload path: the filter options and handlers stay as first
                                    // built, and the kept selection is applied to the new data. If
                                    // the selected area is absent from the new data, the list
                                    // shows empty.
                                    if (selected.id_filtro > 0)
                                    {
                                        items = imoveis.Where(x => x.area_util_total == selected.id_filtro).ToList();
                                    }
                                    else
                                    {
                                        items = imoveis;
                                    }
                                    adapter.UpdateItems(items, selected);

                                    adapter.NotifyDataSetChanged();
                                }

                            }, null);
                        }
                        else
                        {
                            // Any retorno other than "ok" or "unauthorized" goes to the error
                            // dialog through the catch below.
                            throw new Exception("Invalid return: " + response.retorno);
                        }
                    }
                    catch (Exception)
                    {
                        // The dialog cannot be dismissed by tapping outside it. "Try again" calls
                        // this method again with the same company id; "Cancel" closes the screen.
                        Application.SynchronizationContext.Post(prop =>
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Warning!");
                            builder.SetCancelable(false);
                            builder.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            builder.SetPositiveButton("Try again", (sender, e) =>
                            {
                                // Try again
                                asyncGetImobImoveis(id_empresa);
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
        /// An Ok result from the detail screen or the relogin flow shows the loader and refetches
        /// with the stored user. A non-Ok result from the relogin request closes this screen; other
        /// non-Ok results are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                loader.Visibility = ViewStates.Visible;

                // Request data
                asyncGetImobImoveis(usuario.empresa.id_empresa);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN) // Double check login status
            {
                this.Finish();
            }
        }
        /// <summary>
        /// Saves only the user, as JSON under savedUsuario, so OnCreate can put it back into
        /// LoginHelper on recreation. The list itself is fetched again.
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
