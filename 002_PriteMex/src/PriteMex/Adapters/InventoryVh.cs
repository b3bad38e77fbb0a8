/*
 * Holds the views of one inventory row and makes the whole row clickable. A click fades the row
 * with a short alpha animation and passes the row's current layout position to the callback given
 * at construction; the adapter decides what that position means.
 */
using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using AndroidX.Core.Content;
using Android.Views.Animations;
using Android.Content;

namespace PriteMex.Adapters
{
    class InventoryVh : RecyclerView.ViewHolder
    {
        public View itemEquippedStatusView { get; set; }
        public TextView itemIdText { get; set; }
        public TextView itemNameText { get; set; }
        public ImageView itemImg { get; set; }
        public LinearLayout itemCard { get; set; }

        public InventoryVh(View itemView, Action<int> OnRowClickListener) : base(itemView)
        {
            itemEquippedStatusView = itemView.FindViewById<View>(Resource.Id.itemEquippedStatusView);
            itemIdText = itemView.FindViewById<TextView>(Resource.Id.itemIdText);
            itemNameText = itemView.FindViewById<TextView>(Resource.Id.itemNameText);
            itemImg = itemView.FindViewById<ImageView>(Resource.Id.itemImg);
            itemCard = itemView.FindViewById<LinearLayout>(Resource.Id.itemCard);

            // The listener is captured once here, so it must be non-null when the holder is built.
            itemView.Click += delegate
            {
                itemView.StartAnimation(new AlphaAnimation(1f, 0.8f));
                OnRowClickListener(LayoutPosition);
            };
        }
    }
}
