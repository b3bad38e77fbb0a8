/*
 * An Android activity shown as a modal where the logged-in user picks up to three product offers
 * for one restocker and passes that choice on. OnCreate restores or loads the user, reads an
 * intent payload holding the restocker and any items already chosen, and starts a background fetch
 * of offers and product types. The fetch result is posted to the UI thread: the first success
 * builds a horizontal filter bar and a checkable offer list, and later successes only refresh the
 * list. Confirming sends the updated payload to EmployeesRestockerFunctionMaxItemsActivity with
 * request code 2, and an OK result from it is forwarded back to this activity's own caller.
 */
using System;
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Widget;
using Android.Content;
using Newtonsoft.Json;
using PriteMex.Helpers;
using PriteMex.Adapters;
using PriteMex.Api;
using System.Collections.Generic;
using System.Linq;
using PriteMex.Models;
using AndroidX.RecyclerView.Widget;

namespace PriteMex.Activities
{
	[Activity(Label = "EmployeesRestockerFunctionSelItemsActivity")]
	public class EmployeesRestockerFunctionSelItemsActivity : AppCompatActivity
	{
        private LoginHelper loginHelper;
        private Usuario usuario;
        private ProgressBar loader;
        private RecyclerView filterList;
        private ListView listView;
        private Button confirmBtn;
        private EmployeesRestockerFunctionSelItemsAdapter adapter;
        /// <summary>
        /// The same list object as the payload's itens, so items chosen earlier count toward the
        /// limit of three and are shared with the list adapter.
        /// </summary>
        private List<OfertaProduto> selectedItems;
        /// <summary>
        /// Full, unfiltered offers from the last successful fetch.
        /// </summary>
        private List<OfertaProduto> ofertas;
        /// <summary>
        /// Offers currently shown in the list; adapter positions index into this list, so it must
        /// always match what the adapter holds.
        /// </summary>
        private List<OfertaProduto> items;
        /// <summary>
        /// Current product-type filter, where id_filtro 0 stands for "All".
        /// </summary>
        private Filtro selected;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Modal);

            this.loginHelper = new LoginHelper(this);
            // Restores the saved user into the login helper before GetUsuario is read, so a
            // recreated activity keeps the same session.
            if (savedInstanceState != null)
            {
                string savedUsuario = savedInstanceState.GetString("savedUsuario");
                if (savedUsuario != null)
                    this.loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuario), true);
            }
            this.usuario = this.loginHelper.GetUsuario();
            // Without a user the activity goes to MainActivity and finishes; the return keeps the
            // view setup below from running.
            if (this.usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));
                this.Finish();
                return;
            }
            ImageView closeBtn = FindViewById<ImageView>(Resource.Id.close);
            TextView title = FindViewById<TextView>(Resource.Id.title);
            this.loader = FindViewById<ProgressBar>(Resource.Id.loader);
            this.filterList = FindViewById<RecyclerView>(Resource.Id.filterList);
            this.listView = FindViewById<ListView>(Resource.Id.listview);
            this.confirmBtn = FindViewById<Button>(Resource.Id.confirmBtn);

            closeBtn.Click += delegate
            {
                closeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                this.Finish();
            };

            // The "json" extra carries the restocker and the items selected so far; title,
            // selection and confirm all depend on it.
            FuncaoRepositorItens json = JsonConvert.DeserializeObject<FuncaoRepositorItens>(this.Intent.GetStringExtra("json"));
            title.Text = "Products - " + json.repositor.dfuncionario;
            this.selectedItems = json.itens;
            this.confirmBtn.Click += delegate
            {
                // Writes the current selection back into the payload before it is serialized for
                // the next screen.
                json.itens = this.selectedItems;
                Intent intent = new Intent(this, typeof(EmployeesRestockerFunctionMaxItemsActivity));
                intent.PutExtra("drepositor", json.repositor.dfuncionario);
                intent.PutExtra("json", JsonConvert.SerializeObject(json));
                this.StartActivityForResult(intent, 2);
            };

            asyncSearchOfertasProduto(this.usuario.empresa.id_empresa);
        }

        /// <summary>
        /// The request and parsing run on a worker thread, blocking on the API task's Result there,
        /// while every view change is posted to the application's synchronization context so it
        /// runs on the UI thread.
        /// </summary>
        public async void asyncSearchOfertasProduto(int id_empresa)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                GameApi api = new GameApi();
                string response = api.SearchOfertasProduto(this.usuario, this.loginHelper, id_empresa).Result;
                // If the activity is already finishing, the response is dropped so no views or
                // dialogs are touched.
                if (!this.IsFinishing)
                {
                    try
                    {
                        var definition = new
                        {
                            retorno = "",
                            ofertas = new List<OfertaProduto>(),
                            tipos_produto = new List<TipoProduto>()
                        };
                        var deserializedAnonymousType = JsonConvert.DeserializeAnonymousType(response, definition);
                        // An "unauthorized" reply clears the stored user and opens login with
                        // RESULT_RELOGIN; OnActivityResult then either fetches again or finishes.
                        if (deserializedAnonymousType.retorno == "unauthorized")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                this.loginHelper.ClearUsuario();
                                this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                            }, null);
                        }
                        else if (deserializedAnonymousType.retorno == "ok")
                        {
                            Android.App.Application.SynchronizationContext.Post(_ =>
                            {
                                loader.Visibility = Android.Views.ViewStates.Gone;
                                this.ofertas = deserializedAnonymousType.ofertas;
                                // A null adapter marks the first successful load, when the filter
                                // bar and list are built once; later loads, such as after re-login
                                // or a retry, only reapply the current filter.
                                if (adapter == null)
                                {
                                    List<Filtro> filters = new List<Filtro>();
                                    // The "All" entry is always first, at position 0, and starts
                                    // as the selected filter.
                                    selected = new Filtro { id_filtro = 0, dfiltro = "All" };
                                    filters.Add(selected);

                                    deserializedAnonymousType.tipos_produto.ForEach(x =>
                                    {
                                        filters.Add(new Filtro { id_filtro = x.id_tipo_produto, dfiltro = x.dtipo_produto });
                                    });

                                    FilterListAdapter filtersListAdapter = new FilterListAdapter(this, filters, selected);
                                    filtersListAdapter.ItemClick += (s, pos) =>
                                    {
                                        selected = filters[pos];
                                        filtersListAdapter.UpdateSelected(selected);
                                        filtersListAdapter.NotifyDataSetChanged();

                                        // Scrolls to the entry before the tapped one so its left
                                        // neighbour stays visible, e.g. a tap at position 3
                                        // scrolls to 2, while position 0 stays at 0.
                                        int scrollPos = pos - 1 > -1 ? pos - 1 : pos;
                                        filterList.SmoothScrollToPosition(scrollPos);

                                        items = new List<OfertaProduto>();
                                        if (selected.id_filtro > 0)
                                        {
                                            items = this.ofertas.Where(x => x.id_tipo_produto == selected.id_filtro).ToList();
                                        }
                                        else
                                        {
                                            // "All" shows the fetched list itself rather than a
                                            // filtered copy.
                                            items = this.ofertas;
                                        }
                                        adapter.UpdateItems(items);
                                        adapter.NotifyDataSetChanged();
                                    };
                                    filterList.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
                                    filterList.SetAdapter(filtersListAdapter);

                                    items = ofertas;
                                    adapter = new EmployeesRestockerFunctionSelItemsAdapter(this, items, selectedItems);
                                    // pos refers to the list currently shown, so the offer is
                                    // looked up in items, not in ofertas.
                                    adapter.OnItemChecked += (pos, sender, IsChecked) =>
                                    {
                                        OfertaProduto item = items[pos];
                                        if (IsChecked)
                                        {
                                            // With three items already chosen, checking a fourth
                                            // shows a toast and unchecks the box instead of adding
                                            // it.
                                            if (selectedItems.Count + 1 > 3)
                                            {
                                                Toast.MakeText(this, "Maximum of 3 products reached.", ToastLength.Short).Show();
                                                ((CheckBox)sender).Checked = false;
                                                return;
                                            }
                                            selectedItems.Add(item);
                                        }
                                        else
                                        {
                                            // Matches by id_produto rather than by reference,
                                            // because preselected items come from the intent
                                            // payload and are separate objects from the fetched
                                            // offers.
                                            selectedItems.RemoveAt(selectedItems.FindIndex(x => x.id_produto == item.id_produto));
                                        }
                                    };
                                    listView.Adapter = adapter;
                                    // Confirm becomes usable only once the list and selection
                                    // handling exist.
                                    confirmBtn.Enabled = true;
                                }
                                else
                                {
                                    // Refresh path: reapplies the filter that is already selected
                                    // to the newly fetched offers.
                                    if (selected.id_filtro > 0)
                                    {
                                        items = this.ofertas.Where(x => x.id_tipo_produto == selected.id_filtro).ToList();
                                    }
                                    else
                                    {
                                        items = this.ofertas;
                                    }
                                    adapter.UpdateItems(items);
                                    adapter.NotifyDataSetChanged();
                                }
                            }, null);
                        }
                        else
                        {
                            // Any other retorno value is thrown so that it ends in the same
                            // warning dialog as a parse failure.
                            throw new System.Exception("Invalid return: " + deserializedAnonymousType.retorno);
                        }
                    }
                    catch (System.Exception)
                    {
                        // A non-cancelable dialog whose "Try again" reruns the same fetch and
                        // whose "Cancel" closes the activity.
                        Android.App.Application.SynchronizationContext.Post(_ =>
                        {
                            AndroidX.AppCompat.App.AlertDialog.Builder alertDialog = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            alertDialog.SetTitle("Warning!");
                            alertDialog.SetCancelable(false);
                            alertDialog.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                            alertDialog.SetPositiveButton("Try again", delegate (object sender, DialogClickEventArgs e)
                            {
                                this.asyncSearchOfertasProduto(id_empresa);
                            });
                            alertDialog.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs e)
                            {
                                this.Finish();
                            });
                            alertDialog.Show();
                        }, null);
                    }
                }
            });
        }

        /// <summary>
        /// Saves the user as JSON under "savedUsuario", which OnCreate reads back when the activity
        /// is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (this.usuario != null)
            {
                string json = JsonConvert.SerializeObject(this.usuario);
                outState.PutString("savedUsuario", json);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Successful re-login repeats the fetch for the same company; any other result from
            // login closes this screen.
            if (requestCode == RequestActivityResults.RESULT_RELOGIN && resultCode == Result.Ok)
            {
                this.asyncSearchOfertasProduto(this.usuario.empresa.id_empresa);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                this.Finish();
            }

            // Request code 2 is the confirm step; its returned payload is passed straight back to
            // this activity's caller before finishing.
            if (requestCode == 2 && resultCode == Result.Ok)
            {
                Intent intent = new Intent();
                intent.PutExtra("json", data.GetStringExtra("json"));
                SetResult(Result.Ok, intent);
                this.Finish();
            }
        }
    }
}
