/*
 * Shows a business's structures under one header row in a RecyclerView. Position 0 is the header,
 * with total, built and available area and the region name. Positions 1 onward map to
 * items[position - 1]. The constructor and UpdateItems store the area totals and region that the
 * header reads. The button callbacks are passed to holders when they are created, so they must be
 * set before first layout.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
using PriteMex.Helpers;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class StructuresListAdapter : RecyclerView.Adapter
    {
        public Action OnRestructureBuildingBtnClick;
        public Action OnChangeBuildingBtnClick;
        public Action<int> OnUpgradeBtnClick;
        public Action OnRegionBtnClick;
        
        protected LayoutInflater inflater;
        /// <summary>
        /// View type codes: position 0 is always HEADER_VIEW and every later position is ROW_VIEW.
        /// </summary>
        private static readonly int HEADER_VIEW = 1;
        private static readonly int ROW_VIEW = 2;

        Context context;
        List<Estrutura> items;
        int area_util_total, area_util_construida;
        string dregiao;

        public StructuresListAdapter(Context context, List<Estrutura> items, int area_util_total, int area_util_construida, string dregiao)
        {
            this.context = context;
            this.items = items;
            this.area_util_total = area_util_total;
            this.area_util_construida = area_util_construida;
            this.dregiao = dregiao;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Replaces the data and header values without notifying the RecyclerView. The caller must
        /// trigger a redraw after calling it.
        /// </summary>
        public void UpdateItems(List<Estrutura> items, int area_util_total, int area_util_construida, string dregiao)
        {
            this.items = items;
            this.area_util_total = area_util_total;
            this.area_util_construida = area_util_construida;
            this.dregiao = dregiao;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is StructuresHeaderVh)
            {
                var vh = holder as StructuresHeaderVh;
                vh.totalAreaText.Text = "Useful Area: " + area_util_total.ToString() + " m²";
                vh.buildAreaText.Text = "Built Area: " + area_util_construida.ToString() + " m²";
                // Available area is the total minus the built area, so 500 and 320 give 180. It
                // goes negative if the built area exceeds the total.
                vh.avalaibleAreaText.Text = "Available Area: " + (area_util_total - area_util_construida).ToString() + " m²";
                vh.regionNameText.Text = "Region: " + dregiao;
            }
            else
            {
                // Subtract one because the header occupies position 0. With three items, positions
                // 1 to 3 map to indexes 0 to 2.
                var rowData = items[position - 1];
                var vh = holder as StructuresRowVh;

                vh.structureNameText.Text = rowData.destrutura;
                vh.structureAreaText.Text = "Area: " + rowData.area.ToString() + "m²";
                vh.structureCapText.Text = "Capacity: " + rowData.capacidade.ToString() + " " + rowData.dcapacidade;
                vh.structureCostText.Text = MaskHelper.ToMoney(rowData.custo);
                vh.structureActualAreaText.Text = "Area: " + rowData.area.ToString() + "m²";
                // The level block shows the current area and capacity, then the next level's
                // values after an arrow.
                vh.structureActualCapText.Text = "Capacity: " + rowData.capacidade.ToString();
                vh.structureLevelText.Text = rowData.nivel.ToString();
                vh.structureNextAreaText.Text = "--> " + rowData.proxima_area.ToString() + "m²";
                vh.structureNextCapText.Text = "--> " + rowData.proxima_capacidade.ToString() + " " + rowData.dcapacidade;

                // This cast requires the card's parent in the row layout to be a LinearLayout.
                // Margins are in pixels.
                LinearLayout.LayoutParams lp = (LinearLayout.LayoutParams)vh.card.LayoutParameters;
                // The last row is at position items.Count because of the header offset. It gets a
                // 300-pixel bottom margin and every other row gets 39. Both cases are set so
                // recycled cards don't keep the wrong margin.
                lp.BottomMargin = position == items.Count ? 300 : 39;
                vh.card.LayoutParameters = lp;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == HEADER_VIEW)
            {
                // The header receives the three screen-level callbacks, and rows receive only the
                // upgrade callback.
                return new StructuresHeaderVh(inflater.Inflate(Resource.Layout.manage_business_info_layout, parent, false), OnRestructureBuildingBtnClick, OnChangeBuildingBtnClick, OnRegionBtnClick);
            }

            return new StructuresRowVh(inflater.Inflate(Resource.Layout.manage_business_structure_list_row, parent, false), OnUpgradeBtnClick);
        }

        /// <summary>
        /// One extra row for the header, so an empty list still shows the area summary.
        /// </summary>
        public override int ItemCount { get { return items.Count + 1; } }
        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return HEADER_VIEW;
            }

            return ROW_VIEW;
        }
    }
}
