/*
 * Shows the product offers available to the logged-in user's empresa, with a horizontal strip of
 * filters built from the product types in the same response. OnCreate restores the Usuario from
 * saved state into LoginHelper and sends the user to MainActivity if there is none; otherwise it
 * calls asyncSearchOfertasProduto. That method runs the request on a worker thread and posts all
 * view work back to the main thread. The first successful load builds both adapters and their
 * click handlers. Later loads, started from OnActivityResult after a relogin or after the confirm
 * screen returns, only re-filter the fresh offers using the filter kept in selected.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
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
    [Activity(Label = "PurchaseProductOffersActivity")]
    public class PurchaseProductOffersActivity : Activity
    {
        LoginHelper loginHelper;

        Usuario usuario;

        ProgressBar loader;
        RecyclerView filterList;
        ListView productsList;
        PurchaseProductOffersAdapter adapter;
        /// <summary>
        /// Full offer list from the latest successful fetch, replaced on every reload; filtering
        /// always starts from this list.
        /// </summary>
        List<OfertaProduto> ofertas;

        /// <summary>
        /// Offers the adapter is currently showing: either the same list as ofertas or a filtered
        /// copy. The card click handler indexes into it, so it must always match what the adapter
        /// was last given.
        /// </summary>
        List<OfertaProduto> items;
        /// <summary>
        /// Current filter, where id_filtro 0 stands for "All". It survives reloads, so a refresh
        /// keeps the user's choice.
        /// </summary>
        Filtro selected;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_purchase_product_offers);

            loginHelper = new LoginHelper(this);

            // Putting the saved user back into LoginHelper before GetUsuario lets a recreated
            // activity find it again.
            if (savedInstanceState != null)
            {
                string savedUsuarioJson = savedInstanceState.GetString("savedUsuario");

                if (savedUsuarioJson != null)
                    loginHelper.SetUsuario(JsonConvert.DeserializeObject<Usuario>(savedUsuarioJson));
            }

            usuario = loginHelper.GetUsuario();

            // With no user there is nothing to query, and returning here stops the view lookups
            // and the fetch.
            if (usuario == null)
            {
                this.StartActivity(new Intent(this, typeof(MainActivity)));

                this.Finish();
                return;
            }

            this.loader = FindViewById<ProgressBar>(Resource.Id.progress_bar);
            this.filterList = FindViewById<RecyclerView>(Resource.Id.filters_list);
            this.productsList = FindViewById<ListView>(Resource.Id.products_list);

            var tvTitle = FindViewById<TextView>(Resource.Id.title);
            var closeBtn = FindViewById<ImageView>(Resource.Id.closeBtn);

            closeBtn.Click += delegate (object e, EventArgs i)
            {
                closeBtn.StartAnimation(new AlphaAnimation(1.0f, 0.8f));

                this.Finish();
            };

            asyncSearchOfertasProduto(this.usuario.empresa.id_empresa);
        }

        /// <summary>
        /// Blocks on the API task's Result inside Task.Run, so the wait happens off the UI thread.
        /// Every view change is then sent through Application.SynchronizationContext.Post, because
        /// this code is not running on the main thread.
        /// </summary>
        public async void asyncSearchOfertasProduto(int id_empresa)
        {
            await Task.Run(() =>
            {
                var api = new GameApi();

                string result = api.SearchOfertasProduto(usuario, loginHelper, id_empresa).Result;

                // If the activity was closed while the request was in flight, the response is
                // dropped before any parsing or view work.
                if (IsFinishing)
                    return;

                try
                {
                    // The anonymous object only gives DeserializeAnonymousType the shape to fill:
                    // a retorno status plus the offers and product type lists.
                    var responseTemplate = new
                    {
                        retorno = "",
                        ofertas = new List<OfertaProduto>(),
                        tipos_produto = new List<TipoProduto>()
                    };

                    var response =
                        JsonConvert.DeserializeAnonymousType(result, responseTemplate);

                    // An "unauthorized" status clears the stored user and opens login for a
                    // result; OnActivityResult then either reloads or closes this screen.
                    if (response.retorno == "unauthorized")
                    {
                        Application.SynchronizationContext.Post(_ =>
                        {
                            loginHelper.ClearUsuario();

                            this.StartActivityForResult(new Intent(this, typeof(MainActivity)), RequestActivityResults.RESULT_RELOGIN);
                        }, null);
                        return;
                    }
                    else if (response.retorno != "ok")
                        throw new Exception("Invalid return: " + response.retorno);

                    Application.SynchronizationContext.Post(_ =>
                    {
                        this.loader.Visibility = ViewStates.Gone;

                        this.ofertas = response.ofertas;

                        // The adapter is null only on the first successful load, so filters,
                        // layout and click handlers are set up exactly once.
                        if (adapter == null)
                        {
                            var filters = new List<Filtro>();

                            // A made-up "All" filter with id 0 goes first, followed by one filter
                            // per product type in response order. A tap at position pos therefore
                            // maps straight to filters[pos].
                            selected = new Filtro()
                            {
                                id_filtro = 0,
                                dfiltro = "All"
                            };

                            filters.Add(selected);

                            response.tipos_produto.ForEach(x =>
                            {
                                filters.Add(new Filtro()
                                {
                                    id_filtro = x.id_tipo_produto,
                                    dfiltro = x.dtipo_produto
                                });
                            });

                            var filtersListAdapter = new FilterListAdapter(this, filters, selected);
                            filtersListAdapter.ItemClick += (s, pos) =>
                            {
                                selected = filters[pos];
                                filtersListAdapter.UpdateSelected(selected);
                                filtersListAdapter.NotifyDataSetChanged();

                                // Scrolls to the chip just before the tapped one so the previous
                                // filter stays in view. Tapping position 3 scrolls to 2; position
                                // 0 stays at 0.
                                int scroll = (pos - 1) > -1 ? pos - 1 : pos;
                                filterList.SmoothScrollToPosition(scroll);

                                items = new List<OfertaProduto>();

                                // Only a positive id narrows the list; "All" (0) shows ofertas
                                // unchanged.
                                if (selected.id_filtro > 0)
                                    items = ofertas.Where(x => x.id_tipo_produto == selected.id_filtro).ToList();
                                else
                                    items = ofertas;

                                adapter.UpdateItems(items);

                                adapter.NotifyDataSetChanged();
                            };

                            // Orientation 0 gives a horizontal, non-reversed strip of filters.
                            this.filterList.SetLayoutManager(new LinearLayoutManager(this, 0, false));
                            this.filterList.SetAdapter(filtersListAdapter);

                            items = ofertas;

                            adapter = new PurchaseProductOffersAdapter(this, items);

                            productsList.DividerHeight = 0;
                            productsList.Adapter = adapter;
                            adapter.OnCardClickListener += (pos) =>
                            {
                                // Reads from items, the list being shown, so pos refers to the
                                // row's position within the current filter.
                                var oferta = items[pos];

                                var intent = new Intent(this, typeof(PurchaseProductConfirmActivity));

                                intent.PutExtra("offerJson", JsonConvert.SerializeObject(oferta));

                                // The showcase extras are forwarded to the confirm screen only
                                // when this screen itself was opened in showcase mode.
                                if (this.Intent.GetBooleanExtra("isAddingToShowcase", false))
                                {
                                    intent.PutExtra("isAddingToShowcase", this.Intent.GetBooleanExtra("isAddingToShowcase", false));
                                    intent.PutExtra("showcaseAreaJson", this.Intent.GetStringExtra("showcaseAreaJson"));
                                }

                                // Request code 2 tells OnActivityResult that the confirm screen
                                // closed, so a reload can follow.
                                this.StartActivityForResult(intent, 2);
                            };
                        }
                        else
                        {
                            // On a reload the kept filter is applied to the new offers. This keeps
                            // the list consistent with the highlighted chip.
                            if (selected.id_filtro > 0)
                                items = ofertas.Where(x => x.id_tipo_produto == selected.id_filtro).ToList();
                            else
                                items = ofertas;

                            adapter.UpdateItems(items);

                            adapter.NotifyDataSetChanged();
                        }
                    }, null);

                }
                catch (Exception)
                {
                    // A malformed response or a non-ok status ends up here. The dialog cannot be
                    // dismissed, so the user must either retry with the same id_empresa or close
                    // the screen.
                    Application.SynchronizationContext.Post(_ =>
                    {
                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Warning!");
                        alert.SetCancelable(false);
                        alert.SetMessage("Unable to get data. Please check your internet connection and try again. If it persists, get in touch.");
                        alert.SetPositiveButton("Try Again", delegate (object sender, DialogClickEventArgs e)
                        {
                            asyncSearchOfertasProduto(id_empresa);
                        });
                        alert.SetNegativeButton("Cancel", delegate (object sender, DialogClickEventArgs e)
                        {
                            this.Finish();
                        });

                        alert.Show();
                    }, null);
                }

            });
        }

        /// <summary>
        /// Fills the header from the cached Usuario each time the screen becomes visible. The money
        /// value goes through MaskHelper.ToMoney with a "$ " prefix.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            var tvRodadaAtual = this.FindViewById<TextView>(Resource.Id.tvRodadaAtual);
            var tvTurnos = this.FindViewById<TextView>(Resource.Id.tvTurnos);
            var tvDinheiro = this.FindViewById<TextView>(Resource.Id.tvDinheiro);
            var tvFaturamento = this.FindViewById<TextView>(Resource.Id.tvFaturamento);

            tvRodadaAtual.Text = usuario.rodada.ToString();
            tvTurnos.Text = usuario.personagem.turnos.ToString();
            tvDinheiro.Text = MaskHelper.ToMoney(usuario.empresa.dinheiro, 99999, false, "$ ");
            tvFaturamento.Text = "Business $";
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Saves the user under the same "savedUsuario" key that OnCreate reads back.
            if (usuario != null)
            {
                string serializedUsuario = JsonConvert.SerializeObject(usuario);
                outState.PutString("savedUsuario", serializedUsuario);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // A relogin or a confirm screen (code 2) that returns Ok triggers a reload. A relogin
            // that is cancelled closes this screen, while a cancelled confirm changes nothing.
            if ((requestCode == RequestActivityResults.RESULT_RELOGIN || requestCode == 2) && resultCode == Result.Ok)
            {
                asyncSearchOfertasProduto(this.usuario.empresa.id_empresa);
            }
            else if (requestCode == RequestActivityResults.RESULT_RELOGIN)
            {
                this.Finish();
            }
        }
    }
}
