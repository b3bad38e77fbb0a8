/*
 * Shows inventory items as rows with an id, the cosmetic name and a circle-cropped preview image
 * loaded by Glide. The active item and any equipped item are flagged through the Activated state
 * of views in each row. SetActiveItem only records which item is active, so the marking appears
 * when rows are bound again. OnRowClick is handed to each holder at creation.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide.Load.Resource.Bitmap;
using Bumptech.Glide.Load;
using PriteMex.Models;
using Bumptech.Glide;
using AndroidX.CardView.Widget;

namespace PriteMex.Adapters
{
    class InventoryAdapter : RecyclerView.Adapter
    {
        public Action<int> OnRowClick;

        protected LayoutInflater inflater;

        private Context context;
        private List<InventarioItem> items;

        /// <summary>
        /// The active item; OnBindViewHolder compares it with == against each bound item.
        /// </summary>
        private InventarioItem item;

        public InventoryAdapter(Context context, List<InventarioItem> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.From(context);
        }

        public void UpdateItems(List<InventarioItem> items)
        {
            this.items = items;
        }

        /// <summary>
        /// Define o item que terá a borda de fundo na View
        /// </summary>
        public void SetActiveItem(InventarioItem item)
        {
            this.item = item;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as InventoryVh;

            // This local shadows the active-item field, hence this.item below.
            var item = items[position];

            vh.itemIdText.Text = "#" + item.id_inventario_item;
            vh.itemNameText.Text = item.item.dcosmetico;

            // Activated is set to true or false on every bind, so recycled rows drop an earlier
            // highlight or equipped mark.
            vh.itemCard.Activated = item == this.item;
            vh.itemEquippedStatusView.Activated = item.equipped == 1;

            Glide.With(context).Load("https://cdn.assets.example/cosmeticos/" + item.item.dfoto_preview).CircleCrop().Into(vh.itemImg);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new InventoryVh(inflater.Inflate(Resource.Layout.view_inventory_item_row, parent, false), OnRowClick);
        }

        public override int ItemCount => items.Count;
    }
}
