/*
 * Lists sell offers beneath a header row of filter chips. Position 0 builds a horizontal
 * FilterListAdapter from filters and selectedFilter and relays chip taps to OnFilterClick.
 * Positions 1 to n bind items[position - 1] into a RealestateSellOfferVh, whose clicks report
 * position - 1 to OnCardClick. Rows read vr_venda.Value with no null branch, so every item must
 * carry a sale price.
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
    class RealestateSellOffersAdapter : RecyclerView.Adapter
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
        public RealestateSellOffersAdapter(Context context, List<AtivoImobiliario> items, List<Filtro> filters, Filtro selectedFilter)
        {
            this.context = context;
            this.items = items;
            this.filters = filters;
            this.selectedFilter = selectedFilter;
            this.inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Replaces only the references held here; the rows reflect them when next bound.
        /// </summary>
        public void UpdateItems(List<AtivoImobiliario> items, Filtro selectedFilter)
        {
            this.items = items;
            this.selectedFilter = selectedFilter;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is RealestateSellHeaderVh)
            {
                var headerHolder = holder as RealestateSellHeaderVh;

                // Rebuilt on every header bind so it reflects the current selectedFilter. The
                // context must be an Activity, or the cast yields null.
                var adapter = new FilterListAdapter(context as Activity, filters, selectedFilter);

                adapter.ItemClick += (s, pos) =>
                {
                    OnFilterClick(pos);
                };

                headerHolder.filterList.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                headerHolder.filterList.SetAdapter(adapter);

                // A filter id of 0 or less counts as no selection, so no scroll is made.
                if(selectedFilter.id_filtro > 0)
                {
                    int selectedIndex = filters.FindIndex(x => x.id_filtro.Equals(selectedFilter.id_filtro));
                    // Scrolls to the chip before the selected one. Index 3 scrolls to 2, index 0
                    // stays at 0, and a missing id leaves -1.
                    int scrollPos = selectedIndex - 1 > -1 ? selectedIndex - 1 : selectedIndex;

                    headerHolder.filterList.ScrollToPosition(scrollPos);
                }
                
            }
            else
            {
                var bidHolder = holder as RealestateSellOfferVh;
                // Subtract one because the header occupies position 0.
                var building = items[position - 1];

                // For example, tipo 'I' with id 42 shows "Property #00042", and any other tipo
                // shows "Lot #00042".
                bidHolder.buildingNameText.Text = (building.tipo == 'I' ? "Property #" : "Lot #") + building.id_ativo.ToString().PadLeft(5, '0');
                bidHolder.regionText.Text = building.dregiao.Replace("Zone", "Zn");
                bidHolder.avalaibleAreaText.Text = building.area_util_total.ToString() + " m²";
                bidHolder.buildAreaText.Text = building.area_util_construida.ToString() + " m²";
                bidHolder.buyPriceText.Text = MaskHelper.ToMoney(building.vr_compra, 100000d, false, "$ ");
                bidHolder.sellPriceText.Text = MaskHelper.ToMoney((double)building.vr_venda.Value, 100000d, false, "$ ");
                bidHolder.sellPriceText.SetTextColor(Color.ParseColor("#02C51C"));
                // For example, bought at 100000 and offered at 130000 gives 30000 / 100000 * 100 =
                // 30.00%.
                double markup = (((double)building.vr_venda.Value - building.vr_compra) / building.vr_compra) * 100;
                bidHolder.markupText.Text = markup.ToString("N2") + "%";
                bidHolder.markupText.SetTextColor(Color.ParseColor("#0000FF"));

            }


        }


        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent,
                int viewType)
        {
            // Any view type other than HEADER_VIEW gets an offer row wired to OnCardClick, which
            // must be assigned before rows are created.
            if (viewType == HEADER_VIEW)
            {
                var view = inflater.Inflate(Resource.Layout.realestate_sell_header_vh, parent, false);
                return new RealestateSellHeaderVh(view);
            }
            else
            {
                var view = inflater.Inflate(Resource.Layout.realestate_sell_offer_vh, parent, false);
                return new RealestateSellOfferVh(view, OnCardClick);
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
                // The extra item is the header, so an empty list still shows the filter bar.
                return items.Count + 1;
            }
        }
    }
}
