/*
 * Builds the property list as one RecyclerView: position 0 is a header row, and later positions
 * show the AtivoImobiliario items, or a single empty-state row when the list is empty. The first
 * property row also carries the area and region filter strips and the in-use toggle, filled from
 * the filter lists and selections held here. OnCreateViewHolder hands the button, card and region
 * callbacks to each new holder, while the filter-strip callbacks are read only when a chip is
 * tapped. UpdateItems swaps the data and selections; the owner then has to notify the adapter so
 * it redraws.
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
using Java.Lang;

namespace PriteMex.Adapters
{
    class PropertiesListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type codes returned by GetItemViewType and tested in OnCreateViewHolder.
        /// </summary>
        static readonly int EMPTY_VIEW = 0;
        static readonly int HEADER_VIEW = 1;
        static readonly int ROW_VIEW = 2;

        public Action OnBackBtnClick;
        public Action OnAddBtnClick;
        public Action OnInUseBtnClick;
        public Action OnNotInUseBtnClick;
        public Action<int> OnCardClick;
        public Action<int> OnFilterClick;
        public Action<int> OnFilter2Click;
        public Action<int> OnRegionClick;
        protected LayoutInflater inflater;

        Context context;
        List<AtivoImobiliario> items;
        List<Filtro> areaFilters;
        Filtro selectedArea;
        List<Filtro> regionFilters;
        Filtro selectedRegion;
        /// <summary>
        /// True when the in-use filter is active; it decides which of the two toggle buttons is
        /// drawn bold.
        /// </summary>
        bool propertiesInUse;

        public PropertiesListAdapter(Context context, List<AtivoImobiliario> items, List<Filtro> areaFilters, Filtro selectedArea, List<Filtro> regionFilters, Filtro selectedRegion, bool propertiesInUse)
        {
            this.context = context;
            this.items = items;
            this.areaFilters = areaFilters;
            this.selectedArea = selectedArea;
            this.regionFilters = regionFilters;
            this.selectedRegion = selectedRegion;
            this.propertiesInUse = propertiesInUse;
            this.inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Only replaces the fields; the RecyclerView keeps showing old rows until a
        /// NotifyDataSetChanged or similar call makes it rebind.
        /// </summary>
        public void UpdateItems(List<AtivoImobiliario> items, Filtro selectedArea, Filtro selectedRegion, List<Filtro> areaFilters, List<Filtro> regionFilters, bool propertiesInUse)
        {
            this.items = items;
            this.selectedArea = selectedArea;
            this.selectedRegion = selectedRegion;
            this.areaFilters = areaFilters;
            this.regionFilters = regionFilters;
            this.propertiesInUse = propertiesInUse;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The header holder matches neither branch and gets no binding here. The empty-state
            // row only needs its toggle weight refreshed.
            if (holder is PropertiesListEmptyVh)
            {
                var vh = holder as PropertiesListEmptyVh;

                if(propertiesInUse)
                {
                    vh.inUseBtn.SetTypeface(null, TypefaceStyle.Bold);
                    vh.notInUseBtn.SetTypeface(null, TypefaceStyle.Normal);
                }
                else
                {
                    vh.inUseBtn.SetTypeface(null, TypefaceStyle.Normal);
                    vh.notInUseBtn.SetTypeface(null, TypefaceStyle.Bold);
                }
            }
            else if (holder is PropertiesListVh)
            {
                var vh = holder as PropertiesListVh;
                // Rows start at position 1 because the header takes position 0, so position p
                // shows items[p - 1].
                var model = items[position - 1];

                // Only the first property row shows the filter strips and toggle. Every other row
                // hides those views, and this must be done explicitly because holders are recycled
                // between positions.
                if (position == 1)
                {
                    // A new FilterListAdapter is built on every bind of this row, and the context
                    // must be an Activity or the cast throws.
                    var adapter = new FilterListAdapter((Android.App.Activity)context, areaFilters, selectedArea);
                    adapter.ItemClick += (s, pos) =>
                    {
                        OnFilterClick(pos);
                    };

                    vh.filterList.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                    vh.filterList.SetAdapter(adapter);

                    // The strip is scrolled only when the selected area has an id_filtro above 0.
                    if (selectedArea.id_filtro > 0)
                    {
                        var sector_index = areaFilters.FindIndex(x => x.id_filtro == selectedArea.id_filtro);
                        // Scrolls to one chip before the selected one so its left neighbour stays
                        // in view: a selection at index 3 scrolls to 2, while index 0 stays 0.
                        var index = sector_index - 1 > -1 ? sector_index - 1 : sector_index;

                        vh.filterList.ScrollToPosition(index);
                    }

                    var adapter2 = new FilterListAdapter((Android.App.Activity)context, regionFilters, selectedRegion);
                    adapter2.ItemClick += (s, pos) =>
                    {
                        OnFilter2Click(pos);
                    };

                    vh.filterList2.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                    vh.filterList2.SetAdapter(adapter2);

                    // Applies the same scroll rule as the area strip to the region strip.
                    if (selectedRegion.id_filtro > 0)
                    {
                        var sector_index = regionFilters.FindIndex(x => x.id_filtro == selectedRegion.id_filtro);
                        var index = sector_index - 1 > -1 ? sector_index - 1 : sector_index;

                        vh.filterList2.ScrollToPosition(index);
                    }

                    if(propertiesInUse)
                    {
                        vh.inUseBtn.SetTypeface(null, TypefaceStyle.Bold);
                        vh.notInUseBtn.SetTypeface(null, TypefaceStyle.Normal);
                    }
                    else
                    {
                        vh.inUseBtn.SetTypeface(null, TypefaceStyle.Normal);
                        vh.notInUseBtn.SetTypeface(null, TypefaceStyle.Bold);
                    }

                    vh.headerBg.Visibility = ViewStates.Visible;
                    vh.headerButtons.Visibility = ViewStates.Visible;
                    vh.filterList.Visibility = ViewStates.Visible;
                    vh.filterList2.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.headerBg.Visibility = ViewStates.Gone;
                    vh.headerButtons.Visibility = ViewStates.Gone;
                    vh.filterList.Visibility = ViewStates.Gone;
                    vh.filterList2.Visibility = ViewStates.Gone;
                }

                // Ids are zero-padded to six digits, so id 42 shows as "Property #000042".
                vh.buildingNameText.Text = "Property #" + model.id_ativo.ToString().PadLeft(6, '0');
                vh.usefulAreaText.Text = model.area_util_total.ToString() + " m²";
                vh.buildAreaText.Text = model.area_util_construida.ToString() + " m²";
                vh.baseValueText.Text = MaskHelper.ToMoney((double)model.vr_base, 999999, false, "$ ");
                vh.valueText.Text = MaskHelper.ToMoney((double)model.vr_compra, 999999, false, "$ ");
                vh.buildingTypeText.Text = model.tipo_imovel.dtipo_imovel;
                vh.buildingTypeDescText.Text = model.tipo_imovel.descricao;

                // Each row gets its own structures adapter over model.estruturas, laid out in a
                // two-column grid.
                var structuresList = new BuildingsStructuresListAdapter(context, model.estruturas);

                vh.structuresList.SetLayoutManager(new GridLayoutManager(context, 2));
                vh.structuresList.SetAdapter(structuresList);

                vh.regionNameText.Text = model.dregiao;
                // A null company name is shown as a dash.
                vh.businessNameText.Text = model.dempresa != null ? model.dempresa : "-";

                var cardLayoutParams = (LinearLayout.LayoutParams)vh.card.LayoutParameters;
                // Rows occupy positions 1 to items.Count, so position == items.Count is the last
                // row. With 3 items, position 3 gets a bottom margin of 300 and the others 39, and
                // only position 1 gets a top margin of 15.
                cardLayoutParams.BottomMargin = position == items.Count ? 300 : 39;
                cardLayoutParams.TopMargin = position == 1 ? 15 : 0;
                vh.card.LayoutParameters = cardLayoutParams;
            }
        }

        /// <summary>
        /// Each holder captures the callback fields as they are at creation, so reassigning a field
        /// later does not reach holders already built.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == HEADER_VIEW)
            {
                var view = inflater.Inflate(Resource.Layout.row_properties_list_header, parent, false);

                return new PropertiesListHeaderVh(view, OnBackBtnClick, OnAddBtnClick);
            }
            else if(viewType == EMPTY_VIEW)
            {
                var view = inflater.Inflate(Resource.Layout.row_properties_list_empty, parent, false);

                return new PropertiesListEmptyVh(view, OnInUseBtnClick, OnNotInUseBtnClick);
            }

            var view2 = inflater.Inflate(Resource.Layout.row_properties_list, parent, false);

            return new PropertiesListVh(view2, OnInUseBtnClick, OnNotInUseBtnClick, OnCardClick, OnRegionClick);
        }

        /// <summary>
        /// Position 0 is always the header. Any other position is the empty-state row when there
        /// are no items, and a property row otherwise.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return HEADER_VIEW;
            } else if(items.Count == 0)
            {
                return EMPTY_VIEW;
            }

            return ROW_VIEW;
        }

        public override int ItemCount
        {
            get
            {
                // An empty list still gives two rows, the header and the empty-state row.
                // Otherwise there is one header plus one row per item, so 5 items give 6.
                if (items.Count == 0)
                {
                    return 2;
                }
                else
                {
                    return this.items.Count + 1;
                }
            }
        }
    }
}
