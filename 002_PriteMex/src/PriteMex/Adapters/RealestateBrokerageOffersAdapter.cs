/*
 * Fills the real-estate brokerage list: position 0 is a header holding one horizontal filter
 * strip, and each later position shows one ResidenciaImobiliaria offer card. Clicks leave through
 * OnCardClick, which is captured when each card holder is built, and OnFilterClick, which is read
 * only when a chip is tapped. UpdateItems replaces the offers and selected filter but keeps the
 * filter list, and the owner must notify the adapter afterwards.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using PriteMex.Models;
using PriteMex.Helpers;
using Android.Views.Animations;
using Android.Content;

namespace PriteMex.Adapters
{
    class RealestateBrokerageOffersAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// There are only two view types, so a list with no items still shows the header.
        /// </summary>
        static readonly int HEADER_VIEW = 0;
        static readonly int ROW_VIEW = 1;

        public Action<int> OnCardClick;
        public Action<int> OnFilterClick;
        protected LayoutInflater inflater;

        Context context;
        List<ResidenciaImobiliaria> items;
        List<Filtro> filters;
        Filtro selectedFilter;

        public RealestateBrokerageOffersAdapter(Context context, List<ResidenciaImobiliaria> items, List<Filtro> filters, Filtro selectedFilter)
        {
            this.context = context;
            this.items = items;
            this.filters = filters;
            this.selectedFilter = selectedFilter;
            this.inflater = LayoutInflater.FromContext(context);
        }

        public void UpdateItems(List<ResidenciaImobiliaria> items, Filtro selectedFilter)
        {
            this.items = items;
            this.selectedFilter = selectedFilter;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is RealestateBrokerageHeaderVh)
            {
                var vh = holder as RealestateBrokerageHeaderVh;
                // A new filter adapter is built every time the header is bound, and the context
                // must be an Activity for the cast to succeed.
                var adapter = new FilterListAdapter((Android.App.Activity)context, filters, selectedFilter);

                adapter.ItemClick += (s, pos) =>
                {
                    OnFilterClick(pos);
                };

                vh.filterList.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                vh.filterList.SetAdapter(adapter);

                if (selectedFilter.id_filtro > 0)
                {
                    var sector_index = filters.FindIndex(x => x.id_filtro == selectedFilter.id_filtro);
                    // The scroll target is one chip before the selection, so index 4 gives 3 and
                    // index 0 stays 0, keeping the chip to its left visible.
                    var index = sector_index - 1 > -1 ? sector_index - 1 : sector_index;

                    vh.filterList.ScrollToPosition(index);
                }
            }
            else
            {
                var vh = holder as RealestateBrokerageOfferVh;
                // The header takes position 0, so position p shows items[p - 1].
                var model = items[position - 1];

                vh.buildingNameText.Text = "Residence #" + model.id_residencia.ToString().PadLeft(5, '0');
                vh.buildingTypeText.Text = model.dtipo_residencia;
                // Every occurrence of "Zona" in the region name is shortened to "Zn".
                vh.regionText.Text = model.dregiao.Replace("Zona", "Zn");
                vh.buildAreaText.Text = model.area_util_construida.ToString() + " m²";
                // The plural is used only above 1: 1 gives "1 bed", 3 gives "3 beds", and 0 gives
                // "0 bed".
                vh.buildBedsText.Text = model.qtde_quartos.ToString() + (model.qtde_quartos > 1 ? " beds" : " bed");
                vh.buildBathsText.Text = model.qtde_banheiros.ToString() + (model.qtde_banheiros > 1 ? " baths" : " bath");
                // N1 gives one decimal, so 4.27 shows as 4.3; N2 on the next line gives two, so
                // 2.5 shows as 2.50%.
                vh.ratingText.Text = ((double)model.pontuacao).ToString("N1");
                vh.realestateComissionText.Text = ((double)model.perc_comissao_imo).ToString("N2") + "%";
                vh.sellPriceText.Text = MaskHelper.ToMoney((double)model.vr_venda, 100000, false, "$ ");
                vh.schedulesText.Text = model.qtde_agendamentos.Value.ToString();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == HEADER_VIEW)
            {
                var view = inflater.Inflate(Resource.Layout.row_realestate_brokerage_header, parent, false);

                return new RealestateBrokerageHeaderVh(view);
            }

            var view2 = inflater.Inflate(Resource.Layout.row_realestate_brokerage_offer, parent, false);

            return new RealestateBrokerageOfferVh(view2, OnCardClick);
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
            // One extra row for the header, so 0 items give 1 row and 4 items give 5.
            get { return this.items.Count + 1; }
        }
    }
}
