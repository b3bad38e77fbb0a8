/*
 * Lets a signed-in user pick up to three product offers for a buyer's function, starting from the
 * items already in the function passed in as JSON. OnCreate restores or checks the user, wires the
 * close and confirm buttons, then starts asyncSearchOfertasProduto, which fetches offers and
 * product types on a worker thread and posts every UI change back through
 * Application.SynchronizationContext. The first successful load builds a horizontal type-filter
 * strip and a checkbox list that share selectedItems, while later loads only refilter. Confirm
 * forwards the function with request code 2, and an OK result from that screen is passed back to
 * this activity's caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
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

namespace PriteMex.Activities {

    [Activity(Label = "EmployeesBuyerFunctionSelItemsActivity")]
    public class EmployeesBuyerFunctionSelItemsActivity : AppCompatActivity {

        LoginHelper loginHelper;
        Usuario usuario;
        ProgressBar loader;
        RecyclerView filterList;
        ListView listView;
        Button confirmBtn;

        EmployeesBuyerFunctionSelItemsAdapter adapter;

        /// <summary>
        /// Holds the same list object as funcao.itens and is handed to the adapter, so checking and
        /// unchecking rows changes the list that the confirm button serializes.
        /// </summary>
        List<OfertaProduto> selectedItems;
        List<OfertaProduto> ofertas;

        /// <summary>
        /// The offers the list adapter currently shows; OnItemChecked looks rows up here by
        /// position, so it must be reassigned whenever the adapter gets new items.
        /// </summary>
        List<OfertaProduto> items;
        /// <summary>
        /// Current filter chip; an id_filtro of 0 stands for "All" and means no type filtering.
        /// </summary>
        Filtro selected;

        protected override void OnCreate(Bundle savedInstanceState) {

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.employees_buyer_function_select_items);

            loginHelper = new LoginHelper(this);

            // The user is restored into loginHelper before it is read below, so a recreated
            // activity keeps its session.
            if(savedInstanceState != null) {

                string savedUsuario = savedInstanceState.GetString("savedUsuario");

                if(savedUsuario != null) {
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
                }
            }

            usuario = loginHelper.GetUsuario();

            // Without a user the screen goes to MainActivity and returns before any view is looked
            // up or any request is sent.
            if(usuario == null) {
                StartActivity(new Intent(this, typeof(MainActivity)));
                Finish();
                return;
            }

            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.CloseImageViewEmployeesBuyerFunctionSelectItems);
            TextView tvTitle = FindViewById<TextView>(Resource.Id.TextViewEmployeesBuyerFunctionSelectItemsTitle);
            loader = FindViewById<ProgressBar>(Resource.Id.ProgressBarEmployeesBuyerFunctionSelectItems);
            filterList = FindViewById<RecyclerView>(Resource.Id.RecyclerViewEmployeesBuyerFunctionSelectItems);
            listView = FindViewById<ListView>(Resource.Id.LisViewEmployeesBuyerFunctionSelectItems);
            confirmBtn = FindViewById<Button>(Resource.Id.ButtonEmployeesBuyerFunctionSelectItems);

            closeBtn.Click += delegate {
                closeBtn.StartAnimation(new AlphaAnimation(1F, 0.8F));
                Finish();
            };

            // The caller must supply the function as JSON under "json"; its comprador and itens
            // are used right away.
            string json = Intent.GetStringExtra("json");

            FuncaoCompradorItens funcao = JsonConvert.DeserializeObject<FuncaoCompradorItens>(json);

            tvTitle.Text = "Products - " + funcao.comprador.dfuncionario;

            selectedItems = funcao.itens;

            confirmBtn.Click += delegate {

                // selectedItems already is funcao.itens, so this only makes sure the serialized
                // function carries the current checks.
                funcao.itens = selectedItems;

                Intent intent = new Intent(this, typeof(EmployeesBuyerFunctionMaxItemsActivity));
                intent.PutExtra("dcomprador", funcao.comprador.dfuncionario);
                intent.PutExtra("json", JsonConvert.SerializeObject(funcao));

                // Request code 2 is matched in OnActivityResult to relay the next screen's result.
                StartActivityForResult(intent, 2);
            };

            asyncSearchOfertasProduto(usuario.empresa.id_empresa);
        }

        /// <summary>
        /// The HTTP call blocks on .Result inside Task.Run, so the wait happens on a pool thread
        /// rather than the UI thread.
        /// </summary>
        public async void asyncSearchOfertasProduto(int id_empresa) {

            await Task.Run(() => {

                GameApi api = new GameApi();
                string responseStr = api.SearchOfertasProduto(usuario, loginHelper, id_empresa).Result;

                // Nothing is posted to the UI once the activity is finishing.
                if(IsFinishing == false) {

                    try {

                        // Template whose shape DeserializeAnonymousType fills from the response.
                        var typeAnonymous = new {
                            retorno = "",
                            ofertas = new List<OfertaProduto>(),
                            tipos_produto = new List<TipoProduto>()
                        };

                        var response = JsonConvert.DeserializeAnonymousType(responseStr, typeAnonymous);

                        // On "unauthorized" the stored user is cleared and MainActivity is started
                        // for relogin; OnActivityResult reloads on success or finishes otherwise.
                        if(response.retorno == "unauthorized") {

                            Application.SynchronizationContext.Post(_ => {

                                loginHelper.ClearUsuario();
                                StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);

                            }, null);

                        } else if(response.retorno == "ok") {

                            Application.SynchronizationContext.Post(_ => {

                                loader.Visibility = ViewStates.Gone;

                                ofertas = response.ofertas;

                                // A null adapter marks the first successful load; retries and
                                // post-relogin reloads take the else branch and keep the existing
                                // views.
                                if(adapter == null) {

                                    List<Filtro> filters = new List<Filtro>();

                                    selected = new Filtro {
                                        id_filtro = 0,
                                        dfiltro = "All"
                                    };

                                    filters.Add(selected);

                                    response.tipos_produto.ForEach(x => filters.Add(new Filtro {
                                        id_filtro = x.id_tipo_produto,
                                        dfiltro = x.dtipo_produto
                                    }));

                                    FilterListAdapter filtersListAdapter = new FilterListAdapter(this, filters, selected);

                                    filtersListAdapter.ItemClick += (s, pos) => {

                                        selected = filters[pos];

                                        filtersListAdapter.UpdateSelected(selected);
                                        filtersListAdapter.NotifyDataSetChanged();

                                        // Scrolls to the chip before the tapped one so the
                                        // previous choice stays in view: tapping position 3
                                        // scrolls to 2, while position 0 stays at 0.
                                        int previusPos = pos - 1 > -1 ? (pos - 1) : pos;

                                        filterList.SmoothScrollToPosition(previusPos);

                                        items = new List<OfertaProduto>();

                                        if(selected.id_filtro > 0) {
                                            items = ofertas.Where(x => x.id_tipo_produto == selected.id_filtro).ToList();
                                        } else {
                                            items = ofertas;
                                        }

                                        adapter.UpdateItems(items);
                                        adapter.NotifyDataSetChanged();
                                    };

                                    filterList.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
                                    filterList.SetAdapter(filtersListAdapter);

                                    // The list starts unfiltered because the initial filter is
                                    // "All".
                                    items = ofertas;

                                    adapter = new EmployeesBuyerFunctionSelItemsAdapter(this, items, selectedItems);
                                    adapter.OnItemChecked += (int pos, object sender, bool IsChecked) => {

                                        // Position refers to the filtered list being shown, not to
                                        // all offers.
                                        OfertaProduto item = items[pos];

                                        if(IsChecked) {

                                            // The limit is three: with three already selected, 3 +
                                            // 1 > 3, so a toast is shown and the box is unchecked
                                            // instead of adding.
                                            if(selectedItems.Count + 1 > 3) {
                                                Toast.MakeText(this, "Maximum of 3 products reached.", ToastLength.Short).Show();
                                                ((CheckBox)sender).Checked = false;
                                            } else {
                                                selectedItems.Add(item);
                                            }
                                        } else {

                                            // Removal matches by id_produto rather than by
                                            // reference, because preselected items come from the
                                            // deserialized intent and are different objects from
                                            // the loaded offers.
                                            selectedItems.RemoveAt(selectedItems.FindIndex(x => x.id_produto == item.id_produto));
                                        }
                                    };

                                    listView.Adapter = adapter;

                                    // Confirm is enabled only once the list exists.
                                    confirmBtn.Enabled = true;
                                } else {

                                    // A reload keeps the filter chosen earlier and reapplies it to
                                    // the fresh offers.
                                    if(selected.id_filtro > 0) {
                                        items = ofertas.Where(x => x.id_tipo_produto == selected.id_filtro).ToList();
                                    } else {
                                        items = ofertas;
                                    }

                                    adapter.UpdateItems(items);
                                    adapter.NotifyDataSetChanged();
                                }
                            }, null);

                        } else {
                            // Any other retorno goes to the catch below and shows the same error
                            // dialog.
                            throw new Exception("Invalid return: " + response.retorno);
                        }

                    } catch(Exception) {

                        // The dialog cannot be dismissed by tapping outside; "Try Again" reruns
                        // the search for the same company and "Cancel" closes the screen.
                        Application.SynchronizationContext.Post(_ => {

                            AndroidX.AppCompat.App.AlertDialog.Builder message = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

                            message.SetTitle("Warning!");
                            message.SetCancelable(false);
                            message.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            message.SetPositiveButton("Try Again", delegate {
                                asyncSearchOfertasProduto(id_empresa);
                            });
                            message.SetNegativeButton("Cancel", delegate {

                                Finish();
                            });

                            message.Show();

                        }, null);
                    }
                }
            });
        }

        protected override void OnSaveInstanceState(Bundle outState) {

            base.OnSaveInstanceState(outState);

            if(usuario != null) {
                // Saved under the key that OnCreate reads back when the activity is recreated.
                outState.PutString("savedUsuario", JsonConvert.SerializeObject(usuario));
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {

            // A successful relogin repeats the search, which then takes the first-load or refilter
            // branch depending on whether the adapter exists.
            if(requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok) {

                asyncSearchOfertasProduto(usuario.empresa.id_empresa);

            } else if(requestCode == RequestActivityResults.RESULT_RELOGIN) {

                // Any relogin result other than OK closes the screen.
                Finish();
                return;

            } else if(requestCode == 2 && resultCode == Result.Ok) {

                // The next screen's JSON is passed back unchanged; a non-OK result from request 2
                // leaves this screen open.
                Intent resultIntent = new Intent();
                resultIntent.PutExtra("json", data.GetStringExtra("json"));

                SetResult(Result.Ok, resultIntent);
                Finish();
            }
        }
    }
}
