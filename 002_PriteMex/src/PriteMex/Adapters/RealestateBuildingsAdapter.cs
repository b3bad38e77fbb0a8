/*
 * Lists real estate assets beneath a header row of filter chips. Position 0 is the header: it
 * builds a horizontal FilterListAdapter from filters and selectedFilter and relays chip taps to
 * OnFilterClick. Positions 1 to n bind items[position - 1] into a RealestateBuildingsRowVh, which
 * reports position - 1 to OnCardClick so the caller gets an index into items. UpdateItems swaps
 * the list and the selected filter, and both are read again on the next bind.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class RealestateBuildingsAdapter : RecyclerView.Adapter
    {
        public Action<int> OnCardClick;
        public Action<int> OnFilterClick;

        /// <summary>
        /// The header's type is 0 and every other row's is 1; GetItemViewType and
        /// OnCreateViewHolder must agree on these values.
        /// </summary>
        private static readonly int HEADER_VIEW = 0;
        private static readonly int ROW_VIEW = 1;

        protected LayoutInflater inflater;
        private Context context;

        List<AtivoImobiliario> items;
        List<Filtro> filters;
        Filtro selectedFilter;
        public RealestateBuildingsAdapter(Context context, List<AtivoImobiliario> items, List<Filtro> filters, Filtro selectedFilter)
        {
            this.context = context;
            this.items = items;
            this.filters = filters;
            this.selectedFilter = selectedFilter;
            this.inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Replaces only the references held here. The header and rows reflect them when next
        /// bound.
        /// </summary>
        public void UpdateItems(List<AtivoImobiliario> items, Filtro selectedFilter)
        {
            this.items = items;
            this.selectedFilter = selectedFilter;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is RealestateBuildingsHeaderVh)
            {
                var headerHolder = holder as RealestateBuildingsHeaderVh;

                // A fresh filter adapter is built on each header bind so it picks up the current
                // selectedFilter. The context must be an Activity, or the cast yields null.
                var adapter = new FilterListAdapter(context as Activity, filters, selectedFilter);

                // The handler is attached to the new adapter, so rebinding the header does not
                // stack handlers on one adapter.
                adapter.ItemClick += (s, pos) =>
                {
                    OnFilterClick(pos);
                };

                headerHolder.filterList.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                headerHolder.filterList.SetAdapter(adapter);

                // A filter id of 0 or less counts as no selection, so the chip list keeps its own
                // scroll position.
                if(selectedFilter.id_filtro > 0)
                {
                    int selectedIndex = filters.FindIndex(x => x.id_filtro.Equals(selectedFilter.id_filtro));
                    // Scrolls to the chip before the selected one so its neighbour stays visible.
                    // Index 3 scrolls to 2, and index 0 stays at 0. If the id is not in filters,
                    // FindIndex gives -1 and scrollPos stays -1.
                    int scrollPos = selectedIndex - 1 > -1 ? selectedIndex - 1 : selectedIndex;

                    headerHolder.filterList.ScrollToPosition(scrollPos);
                }
            }
            else
            {
                var rowHolder = holder as RealestateBuildingsRowVh;
                // Subtract one because the header occupies position 0.
                var building = items[position - 1];

                // For example, id 42 shows "Property #00042"; PadLeft never shortens ids longer
                // than five digits.
                rowHolder.buildingNameText.Text = "Property #" + building.id_ativo.ToString().PadLeft(5, '0');
                // Abbreviates every "Zone" in the region name to "Zn".
                rowHolder.regionText.Text = building.dregiao.Replace("Zone", "Zn");
                rowHolder.avalaibleAreaText.Text = building.area_util_total.ToString() + " m²";
                rowHolder.buildAreaText.Text = building.area_util_construida.ToString() + " m²";
                rowHolder.buyPriceText.Text = MaskHelper.ToMoney(building.vr_compra, 100000d, false, "$ ");
                // A new structures adapter is built on each bind, laid out as a two-column grid.
                BuildingsStructuresListAdapter structureList = new BuildingsStructuresListAdapter(context, building.estruturas);
                rowHolder.structuresList.SetLayoutManager(new GridLayoutManager(context, 2));
                rowHolder.structuresList.SetAdapter(structureList);
                // Without a sale price, both the sale price and the markup show a grey dash.
                if (building.vr_venda == null)
                {
                    rowHolder.sellPriceText.Text = "-";
                    rowHolder.sellPriceText.SetTextColor(Color.Rgb(204, 204, 204));
                    rowHolder.markupText.Text = "-";
                    rowHolder.markupText.SetTextColor(Color.Rgb(204, 204, 204));
                }
                else
                {
                    rowHolder.sellPriceText.Text = MaskHelper.ToMoney((double)building.vr_venda.Value, 100000d, false, "$ ");
                    rowHolder.sellPriceText.SetTextColor(Color.ParseColor("#02C51C"));
                    // Markup is the percentage gain over the buy price. For example, bought at
                    // 200000 and sold at 250000 gives 50000 / 200000 * 100 = 25.00%.
                    double markup = (((double)building.vr_venda.Value - building.vr_compra) / building.vr_compra) * 100;
                    rowHolder.markupText.Text = markup.ToString("N2") + "%";
                    rowHolder.markupText.SetTextColor(Color.ParseColor("#0000FF"));
                }
            }
        }


        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent,
                int viewType)
        {
            // Any view type other than HEADER_VIEW gets a row holder wired to OnCardClick, which
            // must be assigned before rows are created.
            if (viewType == HEADER_VIEW)
            {
                var view = inflater.Inflate(Resource.Layout.realestate_buildings_header_vh, parent, false);
                return new RealestateBuildingsHeaderVh(view);
            }
            else
            {
                var view = inflater.Inflate(Resource.Layout.realestate_buildings_row_vh, parent, false);
                return new RealestateBuildingsRowVh(view, OnCardClick);
            }

        }

        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return HEADER_VIEW;
            }

            return ROW_VIEW;
        }

        public override int ItemCount
        {
            get
            {
                // The extra item is the header, so an empty list still shows one row, the filter
                // bar.
                return items.Count + 1;
            }
        }
    }
}
